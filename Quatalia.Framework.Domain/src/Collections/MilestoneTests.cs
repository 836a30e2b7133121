using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// <para>Title: Milestone Class Test Class </para>
	/// <para>Description: Milestone Class Test Class </para>
	/// </summary>
	/// <pattern>Holder</pattern>
	[TestFixture]
	public class MilestoneTests
	{
		#region SetUp and TearDown

		/// <summary>Sets up the test environment.</summary>
		[SetUp]
		public void SetUpMilestoneTests()
		{
			// nothing to do
		}

		/// <summary>Tears the test environment down.</summary>
		[TearDown()]
		public void TearDownMilestoneTests()
		{
			// nothing to do
		}

		#endregion Setup and TearDown

		/// <summary>
		/// Tests the Milestone class constructors.
		/// </summary>
		[Test]
		public void TestConstructors()
		{
			// Now is read once so the constructor and the assertion see the same instant. Two
			// reads could differ.
			DateTime dateTimeValue = DateTime.Now;

			Milestone ms = new Milestone("value1", dateTimeValue);

			Assert.AreEqual(ms.Value, "value1");
			Assert.AreEqual(ms.OccurredAt, dateTimeValue);
		}

		/// <summary>
		/// Tests the Equals method of the Milestone class.
		/// </summary>
		[Test]
		public void TestEquals()
		{
			DateTime dateTimeValue = DateTime.Now;

			Milestone ms1 = new Milestone("value1", dateTimeValue);

			Milestone ms2 = new Milestone("value2", dateTimeValue);

			// ms2 differs from ms1 only in value and ms3 only in time, so each assertion checks
			// one field. ms4 matches on both and must be equal.
			Milestone ms3 = new Milestone("value1", dateTimeValue.AddHours(1));

			Milestone ms4 = new Milestone("value1", dateTimeValue);

			Assert.IsFalse(ms1.Equals(ms2));
			Assert.IsFalse(ms1.Equals(ms3));
			// Equals must return false for an argument that is not a Milestone, rather than throw.
			Assert.IsFalse(ms1.Equals(new object()));
			Assert.IsTrue(ms1.Equals(ms4));
		}

		/// <summary>
		/// Tests the GetHashCode mathod of the Milestone class.
		/// </summary>
		[Test]
		public void TestGetHashCode()
		{
			Milestone ms1 = new Milestone("value1", DateTime.Now);

			// The expected hash is the XOR of the value and time hashes, so equal milestones hash
			// alike.
			Assert.AreEqual(
				ms1.Value.GetHashCode() ^ ms1.OccurredAt.GetHashCode(),
				ms1.GetHashCode()
			);
		}

		/// <summary>
		/// Tests the MergeWith method of the Milestone class.
		/// </summary>
		[Test]
		public void TestMergeWith()
		{
			DateTime dateTimeValue = DateTime.Now;

			Milestone ms1 = new Milestone("value1", dateTimeValue);

			Milestone ms2 = new Milestone("value2", dateTimeValue.AddHours(2));

			Milestone ms3 = new Milestone("value1", dateTimeValue.AddHours(1));

			Milestone newms;

			// The same value at a later time merges into a result equal to ms1, so the earlier
			// timestamp is the one kept.
			newms = ms1.MergeWith(ms3);
			Assert.AreEqual(ms1, newms);

			// A different value, or a null argument, yields null rather than an exception.
			newms = ms1.MergeWith(ms2);
			Assert.IsNull(newms);

			newms = ms1.MergeWith(null);
			Assert.IsNull(newms);
		}

		/// <summary>
		/// Tests the ToString method of the Milestone class.
		/// </summary>
		[Test]
		public void TestToString()
		{
			DateTime dateTimeValue = DateTime.Now;
			Milestone ms = new Milestone("value1", dateTimeValue);

			// The expected text is built with the default DateTime.ToString(), which depends on
			// the current culture, so it cannot be hard-coded.
			Assert.AreEqual(String.Format("Value:value1, OccurredAt:{0}",dateTimeValue.ToString()),
				            ms.ToString());
		}
	}
}
