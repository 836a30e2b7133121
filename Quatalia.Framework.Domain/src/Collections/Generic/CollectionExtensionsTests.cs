using System.Collections.Generic;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Collections.Generic
{
	/// <summary>
	/// Summary description for CollectionExtensionsTests.
	/// </summary>
	[TestFixture]
	public class CollectionExtensionsTests
	{
		#region Data Members
		private List<int> i_Integers;
		#endregion Data Members


		#region Test Setup and Teardown
		/// <summary>
		/// This runs before every test, so each test starts with a fresh list holding 1 to 10.
		/// </summary>
		[SetUp]
		public void SetUpTest()
		{
			// Setup List
			Integers = new List<int>(new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10});
		}

		[TearDown]
		public void TearDownTest()
		{}
		#endregion Test Setup and Teardown

		#region Tests
		/// <summary>
		/// Tests the Do method.
		/// </summary>
		[Test]
		public void TestDo()
		{
			// Sum int elements of the list
			int sum = 0;
			// The lambda captures sum and adds each element to it: 1+2+…+10 = 55.
			Integers.Do(i => sum += i);

			// Assert
			Assert.AreEqual(sum, 55);
		}
		#endregion Tests

		#region Properties
		/// <summary>
		/// Gets/sets Integers
		/// </summary>
		public List<int> Integers
		{
			set { i_Integers = value; }
			get { return i_Integers; }
		}
		#endregion Properties
	}
}
