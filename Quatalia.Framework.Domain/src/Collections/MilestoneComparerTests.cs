/*
 * Checks that MilestoneComparer orders milestones by their date. An earlier date compares as -1, a
 * later one as 1, and an equal date as 0 whatever the value string. A null milestone ranks below
 * any milestone, and two nulls are equal.
 */
namespace Quatalia.Framework.Domain.Collections
{
	using System;

	using NUnit.Framework;

	/// <summary>
	/// Summary description for MilestoneComparerTests.
	/// </summary>
	[TestFixture]
	public class MilestoneComparerTests
	{
		/// <summary>
		/// Setup the test.
		/// </summary>
		[SetUp]
		public void SetUpMilestoneComparerTests()
		{
		}

		/// <summary>
		/// Reset after the test.
		/// </summary>
		[TearDown]
		public void TearDownMilestoneComparerTests()
		{
		}

		/// <summary>
		/// Test some comparisons.
		/// </summary>
		[Test]
		public void TestCompare()
		{
			// One captured time is reused so that milestone1 and milestone4 share exactly the same
			// timestamp; reading DateTime.Now twice could give different ticks and break the
			// equality check.
			DateTime thePast		= DateTime.Now;
			
			Milestone milestone1	= new Milestone("value1", thePast);
			Milestone milestone2	= new Milestone("value2", thePast.AddHours(-1));
			Milestone milestone3	= new Milestone("value3", thePast.AddHours(1));
			Milestone milestone4	= new Milestone("value4", thePast);
			
			MilestoneComparer msc	= new MilestoneComparer();
			
			int compareValue		= msc.Compare(milestone1, milestone2);
			Assert.AreEqual(1, compareValue);

			compareValue			= msc.Compare(milestone2, milestone1);
			Assert.AreEqual(-1, compareValue);

			compareValue			= msc.Compare(milestone1, milestone3);
			Assert.AreEqual(-1, compareValue);

			compareValue			= msc.Compare(milestone3, milestone1);
			Assert.AreEqual(1, compareValue);

			// The value strings differ ("value1" and "value4") but the result is still 0, so the
			// value does not affect ordering here.
			compareValue			= msc.Compare(milestone1, milestone4);
			Assert.AreEqual(0, compareValue);
			
			compareValue			= msc.Compare(null, null);
			Assert.AreEqual(0, compareValue);

			compareValue			= msc.Compare(milestone1, null);
			Assert.AreEqual(1, compareValue);

			compareValue			= msc.Compare(null, milestone1);
			Assert.AreEqual(-1, compareValue);
		}
	}
}
