using System;
using System.Collections;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Collections
{
	[TestFixture]
	public class SorterTests
	{
		#region Constants

		// # Property names to use for sorting

		private const string SORT_BY_NAME = "Name";
		/// <summary>
		/// A dotted path names a property of a nested object, so the sorter has to walk through
		/// Parent before reading Name.
		/// </summary>
		private const string SORT_BY_PARENT_NAME = "Parent.Name";
		private const string SORT_BY_CHILD_NAME = "Child.Name";

        // # Used with spilt method to create sort collection at runtime

		private const string DELIMITER = ",";

		// # Strings useful for matching with sort order names

		private const string ASCENDING = "Ascending";
		private const string DESCENDING = "Descending";

		// # Random number generation for test instances

		private const int RANDOM_RANGE = 999;
		/// <summary>
		/// The zero-padded format keeps every name at three digits, so ordinal string order matches
		/// numeric order, for example "007" before "042".
		/// </summary>
		private const string FORMAT_NAME = "{000}";

        #endregion

        #region Instance members

        private ArrayList i_CollectionToSort = null;
		private Random i_Randomizer = null;
		private ArrayList i_SortDescriptions = null;

		#endregion

		#region Accessors

		private ArrayList CollectionToSort
		{
			get
			{
				return i_CollectionToSort;
			}
			set
			{
				i_CollectionToSort = value;
			}
		}

		private Random Randomizer
		{
			get
			{
				return i_Randomizer;
			}
			set
			{
				i_Randomizer = value;
			}
		}

		#endregion

		#region Setup and teardown

		[SetUp]
		public void SetUpSorterTests()
		{
			i_SortDescriptions = new ArrayList();

			// The seed changes on every run, so each run sorts different data; a failure may not
			// repeat with the same values.
			Randomizer = new Random(DateTime.Now.Millisecond);
			CollectionToSort = new ArrayList();

			// Ten models give nine neighbouring pairs for the verify helpers to check.
			for (int i = 0; i < 10; i++)
			{
				CollectionToSort.Add(RandomModel());
			}
		}

		[TearDown]
		public void TearDownSorterTests()
		{
		}

		#endregion

		#region Test methods

		[Test]
		public void TestSorterProperties()
		{
			Sorter sorter = new Sorter(SortOrder.Ascending,
				SORT_BY_NAME, SORT_BY_PARENT_NAME);

			// # For this example we know that we passed 2 properties

			Assert.AreEqual(sorter.SortDescriptions.Count, 2);
		}

		[Test]
		public void TestAddSortCriteria()
		{
			// # Create a sorter instance using no arguments for the
			// # parameterized constructor

			Sorter sorter = new Sorter();

			// # Now add 2 sort descriptions manually
			
			sorter.AddSortCriteria(new SortDescription(
				SORT_BY_NAME, SortOrder.Ascending));
			sorter.AddSortCriteria(new SortDescription(
				SORT_BY_PARENT_NAME, SortOrder.Descending));

			// # Verify that the collection of sort descriptions is correct

			Assert.AreEqual(sorter.SortDescriptions.Count, 2);

			SortDescription sortDescription =
				(SortDescription) sorter.SortDescriptions[1];

			Assert.AreEqual(sortDescription.SortOrder, SortOrder.Descending);
		}

		[Test]
		public void TestSortingByPropertyAscending()
		{
			// # Sort the collection by the name of each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_NAME);
			CollectionToSort.Sort(sorter);

			// -1 means each name must be less than or equal to the next one.
			VerifySortingByName(-1);
		}

		[Test]
		public void TestSortingByPropertyDescending()
		{
			// # Sort the collection by the name of each instance in descending order

			Sorter sorter = new Sorter(SortOrder.Descending, SORT_BY_NAME);
			CollectionToSort.Sort(sorter);

			// 1 means each name must be greater than or equal to the next one.
			VerifySortingByName(1);
		}

		[Test]
		public void TestSortingByInnerObjectPropertyAscending()
		{
			// # Sort the collection by the Parent.Name of each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_PARENT_NAME);
			CollectionToSort.Sort(sorter);

			VerifySortingByParentName(-1);
		}

		[Test]
		public void TestSortingByInnerObjectPropertyDescending()
		{
			// # Sort the collection by the Parent.Name of each instance in descending order

			Sorter sorter = new Sorter(SortOrder.Descending, SORT_BY_PARENT_NAME);
			CollectionToSort.Sort(sorter);

			VerifySortingByParentName(1);
		}

		[Test]
		public void TestSortingWithNullPropertyValues()
		{
			// The last item is changed before sorting, so its final position shows where the
			// sorter puts a null name.
			TestModel model = CollectionToSort[CollectionToSort.Count - 1] as TestModel;
			model.Name = null;

			// # Sort the collection by the name of each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_NAME);			
			CollectionToSort.Sort(sorter);

			// # In this case the test model that was modified ended up at the beginning of the collection

			Assert.IsNotNull((CollectionToSort[CollectionToSort.Count - 1] as TestModel).Name);
			// A null name sorts first when ascending; string.Compare also puts null first, so the
			// verify helper agrees.
			Assert.IsNull((CollectionToSort[0] as TestModel).Name);

			VerifySortingByName(-1);

			// # Sort the collection by the name of each instance in descending order

			sorter = new Sorter(SortOrder.Descending, SORT_BY_NAME);			
			CollectionToSort.Sort(sorter);

			// # In this case the test model that was modified should have ended up at the end of the collection

			Assert.IsNotNull((CollectionToSort[0] as TestModel).Name);
			// When descending, the null name moves to the end, so nulls follow the direction of
			// the sort.
			Assert.IsNull((CollectionToSort[CollectionToSort.Count - 1] as TestModel).Name);

			VerifySortingByName(1);
		}

		[Test]
		public void TestSortingWhenParentObjectIsNull()
		{
			TestModel model = CollectionToSort[CollectionToSort.Count - 1] as TestModel;
			model.Parent = null;

			// # Sort the collection by parent name in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_PARENT_NAME);			
			CollectionToSort.Sort(sorter);

			// # The modified model instance should have ended up at the beginning of the collection

			Assert.IsNotNull((CollectionToSort[CollectionToSort.Count - 1] as TestModel).Parent);
			// A missing Parent is treated like a null value: first when ascending and last when
			// descending, with no exception thrown.
			Assert.IsNull((CollectionToSort[0] as TestModel).Parent);

			// # Sort the collection by parent name in descending order

			sorter = new Sorter(SortOrder.Descending, SORT_BY_PARENT_NAME);			
			CollectionToSort.Sort(sorter);

			// # In this case the modified model instance should have ended up at the end of the collection

			Assert.IsNotNull((CollectionToSort[0] as TestModel).Parent);
			Assert.IsNull((CollectionToSort[CollectionToSort.Count - 1] as TestModel).Parent);
		}

		[Test]
		public void TestSortingWhenCollectionContainsNulls()
		{
			// A null element in the list sorts like a null property value, so the comparer must
			// accept null arguments.
			CollectionToSort[CollectionToSort.Count - 1] = null;

			// # Sort the collection by parent name in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_PARENT_NAME);			
			CollectionToSort.Sort(sorter);

			// # The null value  should have ended up at the beginning of the collection

			Assert.IsNotNull(CollectionToSort[CollectionToSort.Count - 1]);
			// Only the ends are checked here, because VerifySortingByParentName would dereference
			// the null element.
			Assert.IsNull(CollectionToSort[0] as TestModel);

			// # Sort the collection by parent name in descending order

			sorter = new Sorter(SortOrder.Descending, SORT_BY_PARENT_NAME);			
			CollectionToSort.Sort(sorter);

			// # In this case the null value should have ended up at the end of the collection

			Assert.IsNotNull(CollectionToSort[0] as TestModel);
			Assert.IsNull(CollectionToSort[CollectionToSort.Count - 1]);
		}

		[Test]
		public void TestSortingByTwoPropOnlySecondVaryingBothAsc()
		{
			// # Sort the collection by the name and then a parent objects name for
			// # each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_NAME, SORT_BY_PARENT_NAME);

			foreach (TestModel model in CollectionToSort)
			{
				// With every name equal, the first criterion always ties, so the order can only
				// come from the second.
				model.Name = string.Empty;
			}

			CollectionToSort.Sort(sorter);

			VerifySortingByParentName(-1);
		}

		[Test]
		public void TestSortingByTwoPropertiesBothAsc()
		{
			// # Sort the collection by the parent object name and then by the name
			// # for each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending, SORT_BY_PARENT_NAME, SORT_BY_NAME);			
			CollectionToSort.Sort(sorter);

			VerifySortingByParentNameAndName(-1, -1);
		}

		[Test]
		public void TestSortingByTwoPropertiesAscAndDesc()
		{
			// # Sort the collection by the parent object name and then by the name
			// # for each instance in ascending and descending order

			Sorter sorter = new Sorter();
			sorter.AddSortCriteria(new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Ascending));
			sorter.AddSortCriteria(new SortDescription(SORT_BY_NAME, SortOrder.Descending));
			
			CollectionToSort.Sort(sorter);

			VerifySortingByParentNameAndName(-1, 1);
		}

		[Test] 
		public void TestSortingByTwoPropertiesDescAndAsc()
		{
			// # Sort the collection by the parent object name and then by the name
			// # for each instance in descending and ascending order

			Sorter sorter = new Sorter();
			sorter.AddSortCriteria(new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Descending));
			sorter.AddSortCriteria(new SortDescription(SORT_BY_NAME, SortOrder.Ascending));
			
			CollectionToSort.Sort(sorter);

			VerifySortingByParentNameAndName(1, -1);
		}

		[Test]
		public void TestSortingByThreeProperties()
		{
			// # Sort the collection by the name, a child objects name and then a
			// # parent objects name for each instance in ascending order

			Sorter sorter = new Sorter(SortOrder.Ascending,
				SORT_BY_NAME, SORT_BY_CHILD_NAME, SORT_BY_PARENT_NAME);

			foreach (TestModel model in CollectionToSort)
			{
				model.Name = string.Empty;
				// With the first two keys always tied, only the third, Parent.Name, decides the
				// order.
				model.Child.Name = string.Empty;
			}

			CollectionToSort.Sort(sorter);

			VerifySortingByParentName(-1);
		}

		[Test]
		public void TestConstructorWithSortDescription()
		{
			// # Sort the collection by name in ascending order using a different constructor

			SortDescription sortDescription = new SortDescription(
				SORT_BY_NAME, SortOrder.Ascending);

			Sorter sorter = new Sorter(sortDescription);			
			CollectionToSort.Sort(sorter);

			VerifySortingByName(-1);
		}

		/// <summary>
		///     This is regression test for a discovered error that occurred
		///     when sorting by parent names that are null.
		/// </summary>
		[Test]
		public void TestSortingByNullParentNames()
		{
			foreach (TestModel model in CollectionToSort)
			{
				// # The call to Parent would generate a NullReferenceException
				// # however the Sorter class handles this when the Parent property
				// # is null - that is not the test being covered in this test method

				model.Parent.Name = null;
			}

			SortDescription sortDescription = new SortDescription(
				SORT_BY_PARENT_NAME, SortOrder.Ascending);

			Sorter sorter = new Sorter(sortDescription);
			CollectionToSort.Sort(sorter);

			VerifySortingByParentName(-1);
		}

		#endregion

		#region Helper methods and associated tests

		/// <summary>
		///     Creates a model setting the name, parent and child 
		///     name from the arguments.
		/// </summary>
		/// <param name="name">the name</param>
		/// <param name="parentName">the name for the parent object</param>
		/// <param name="childName">the name for the child object</param>
		/// <returns>the new model</returns>
		private TestModel ModelWith(string name, string parentName,
			string childName)
		{
			TestModel parent = new TestModel(parentName);
			TestModel child = new TestModel(childName);

			// Parent and child are separate models, so setting a child name never changes a parent
			// name.
			return new TestModel(name)
			{
				Child = child,
				Parent = parent
			};
		}

		/// <summary>
		///     Used to populate the collection of objects to be sorted
		///     with random instance names.
		/// </summary>
		/// <returns>a new test model instance</returns>
		private TestModel RandomModel()
		{
			int name = Randomizer.Next(RANDOM_RANGE);
			int parent = Randomizer.Next(RANDOM_RANGE);
			int child = Randomizer.Next(RANDOM_RANGE);
			
			return ModelWith(name.ToString(FORMAT_NAME),
				parent.ToString(FORMAT_NAME),
				child.ToString(FORMAT_NAME));
		}

		/// <summary>
		///     Verify that instances in a collection have been properly
		///     sorted by name.
		/// </summary>
		/// <param name="expectedComparisonResult">equivalent to -1 or 1</param>
		private void VerifySortingByName(int expectedComparisonResult)
		{
			for (int i = 0; i < CollectionToSort.Count - 1; i++)
			{
				TestModel modelA = CollectionToSort[i] as TestModel;
				TestModel modelB = CollectionToSort[i + 1] as TestModel;

				int result = string.Compare(modelA.Name, modelB.Name);

				// A result of 0 is accepted because random names can repeat, and equal neighbours
				// are valid in either direction.
				Assert.IsTrue(result == expectedComparisonResult || result == 0,
						string.Format("Sorting by Name failed at index {0}", i));
			}
		}

		/// <summary>
		///     Verify that instances in a collection have been properly
		///     sorted by parent name.
		/// </summary>
		/// <param name="expectedComparisonResult">equivalent to -1 or 1</param>
		private void VerifySortingByParentName(int expectedComparisonResult)
		{
			for (int i = 0; i < CollectionToSort.Count - 1; i++)
			{
				TestModel modelA = CollectionToSort[i] as TestModel;
				TestModel modelB = CollectionToSort[i + 1] as TestModel;

				int result = string.Compare(modelA.Parent.Name, modelB.Parent.Name);

				Assert.IsTrue(result == expectedComparisonResult || result == 0,
						string.Format("Sorting by Parent.Name failed at index {0}", i));
			}
		}

		/// <summary>
		///     Verify that instances in a collection have been properly
		///     sorted by parent name and name.
		/// </summary>
		/// <param name="parentNameResult">result for comparing parent names</param>
		/// <param name="nameResult">result for comparing instance names</param>
		private void VerifySortingByParentNameAndName(int parentNameResult,
			int nameResult)
		{
			for (int i = 0; i < CollectionToSort.Count - 1; i++)
			{
				TestModel modelA = CollectionToSort[i] as TestModel;
				TestModel modelB = CollectionToSort[i + 1] as TestModel;

				int parentNameComparison = string.Compare(modelA.Parent.Name,
					modelB.Parent.Name);
				
				int nameComparison;

				// # In this case if the comparison of the parent names is 0 then
				// # we would expect the comparison of the instance names to be
				// # less than (-1 or ASC) or greater than (1 or DESC); otherwise,
				// # we would expect the same results returned from the argument

				if (parentNameComparison == 0)
				{
					nameComparison = string.Compare(modelA.Name, modelB.Name);
				}
				else
				{
					// When the parent names differ, the name order does not matter, so nameResult
					// is used as the expected value and the second assert passes.
					nameComparison = nameResult;
				}

				// The parent name is the main key, so only this comparison must follow the
				// requested direction.
				Assert.IsTrue(parentNameComparison == parentNameResult || parentNameComparison == 0,
					string.Format("Sorting by Parent.Name and Name failed at index {0}", i));

				Assert.IsTrue(nameComparison == nameResult || nameComparison == 0,
					string.Format("Sorting by Parent.Name and Name (Both Asc) failed at index {0}", i));
			}
		}

		#endregion
	}
}
