/*
 * Checks that the generic `Sorter<T>` comparer orders a `List<TestModel>` by one or more property
 * paths, including dotted paths into nested objects, each ascending or descending. Set-up fills
 * the list with ten randomly named models before every test. Each test builds a sorter, passes it
 * to `List.Sort`, and then either asserts where null entries landed or calls a Verify helper. The
 * helpers walk adjacent pairs and check the sign of `String.Compare`. Random names can repeat, so
 * the helpers accept a comparison of 0 between neighbours.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;

using NUnit.Framework;
#endregion


namespace Quatalia.Framework.Domain.Collections.Generic
{
    /// <summary>
    /// Each test gets a fresh random list from SetUp, so tests may change models or list entries
    /// freely without affecting one another.
    /// </summary>
    [TestFixture]
    public class SorterGenericTests
    {
        #region Test Constants
        private const string SORT_BY_NAME = "Name";
        /// <summary>
        /// A dotted path means the sorter reads Name from the model's Parent object rather than
        /// from the model itself.
        /// </summary>
        private const string SORT_BY_PARENT_NAME = "Parent.Name";
        private const string SORT_BY_CHILD_NAME = "Child.Name";
        private const string DELIMITER = ",";
        private const string ASCENDING = "Ascending";
        private const string DESCENDING = "Descending";
        /// <summary>
        /// `Random.Next(999)` returns 0 to 998, so three-digit padding is enough and no name grows
        /// longer.
        /// </summary>
        private const int RANDOM_RANGE = 999;
        /// <summary>
        /// The 000 part zero-pads every number to three digits, so 7 and 42 give digits 007 and
        /// 042. With equal widths, the string comparison used by the Verify helpers matches numeric
        /// order.
        /// </summary>
        private const string FORMAT_NAME = "{000}";
        #endregion

        #region Private Fields
        private List<TestModel> i_CollectionToSort;
        private ArrayList i_SortDescriptions;
        private Random i_Randomizer;
        #endregion

        #region Set-Up & Tear-Down Methods
        [SetUp] 
        public void SetUpSorterTests()
        { 
            i_SortDescriptions = new ArrayList();
            // The seed is the current millisecond (0 to 999), so data differs between runs and a
            // failure may not repeat. The failing index in the assert message is the main clue.
            Randomizer = new Random(DateTime.Now.Millisecond);
            CollectionToSort = new List<TestModel>();
            for (int i = 0; i < 10; i++)
            {
                // Each model gets its own Parent and Child, so setting a nested name in one test
                // never changes another model.
                CollectionToSort.Add(RandomModel());
            }
        }
        
        [TearDown] 
        public void TearDownSorterTests()
        { }
        #endregion

        #region Tests
        [Test]
        public void TestSorterProperties()
        {
            // This constructor applies one sort order to every property path given, and it adds
            // one description per path.
            Sorter<string> stringSorter = new Sorter<string>(SortOrder.Ascending, SORT_BY_NAME, SORT_BY_PARENT_NAME);
            Assert.AreEqual(stringSorter.SortDescriptions.Count, 2);
        }

        [Test]
        public void TestAddSortCriteria()
        {
            Sorter<string> stringSorter = new Sorter<string>();
            stringSorter.AddSortCriteria(new SortDescription(SORT_BY_NAME, SortOrder.Ascending));
            stringSorter.AddSortCriteria(new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Descending));
            Assert.AreEqual(stringSorter.SortDescriptions.Count, 2);

            // Descriptions keep the order in which they were added, so index 1 is the Parent.Name
            // criterion added second.
            SortDescription secondDescription = stringSorter.SortDescriptions[1];
            Assert.AreEqual(secondDescription.SortOrder, SortOrder.Descending);
        }

        #region One Property Sorting
        [Test]
        public void TestSortingByPropertyAscending()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_NAME);
            CollectionToSort.Sort(sorter);
            // -1 is the expected sign of `String.Compare` between neighbours for ascending order.
            // 1 would mean descending.
            VerifySortingByName(-1);
        }

        [Test]
        public void TestSortingByPropertyDescending()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Descending, SORT_BY_NAME);
            CollectionToSort.Sort(sorter);
            VerifySortingByName(1);
        }

        [Test]
        public void TestSortingByInnerObjectPropertyAscending()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            VerifySortingByParentName(-1);
        }

        [Test]
        public void TestSortingByInnerObjectPropertyDescending()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Descending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            VerifySortingByParentName(1);
        }

        [Test]
        public void TestSortingWithNullPropertyValues()
        {
            // Only one name is nulled, so it is the single null and the asserts below can fix its
            // position exactly.
            CollectionToSort[CollectionToSort.Count - 1].Name = null;
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_NAME);
            CollectionToSort.Sort(sorter);
            // The sorter is expected to treat a null value as smaller than any string, so the null
            // goes first when ascending and last when descending. `String.Compare` also ranks null
            // lowest, so VerifySortingByName still holds with the null present.
            Assert.IsNotNull(CollectionToSort[CollectionToSort.Count - 1].Name);
            Assert.IsNull(CollectionToSort[0].Name);
            VerifySortingByName(-1);

            sorter = new Sorter<TestModel>(SortOrder.Descending, SORT_BY_NAME);
            CollectionToSort.Sort(sorter);
            Assert.IsNotNull(CollectionToSort[0].Name);
            Assert.IsNull(CollectionToSort[CollectionToSort.Count - 1].Name);
            VerifySortingByName(1);
        }

        [Test]
        public void TestSortingWhenParentObjectIsNull()
        {
            // No Verify call follows, because VerifySortingByParentName reads `Parent.Name` and
            // would throw on the model whose Parent is null. Only the position of that model is
            // checked.
            CollectionToSort[CollectionToSort.Count - 1].Parent = null;
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            Assert.IsNotNull(CollectionToSort[CollectionToSort.Count - 1].Parent);
            Assert.IsNull(CollectionToSort[0].Parent);

            sorter = new Sorter<TestModel>(SortOrder.Descending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            Assert.IsNotNull(CollectionToSort[0].Parent);
            Assert.IsNull(CollectionToSort[CollectionToSort.Count - 1].Parent);
        }

        [Test]
        public void TestSortingWhenCollectionContainsNulls()
        {
            // The whole list entry is null, not just one property, so the sorter must handle a
            // null model before it resolves `Parent.Name`.
            CollectionToSort[CollectionToSort.Count - 1] = null;
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            Assert.IsNotNull(CollectionToSort[CollectionToSort.Count - 1]);
            Assert.IsNull(CollectionToSort[0]);

            sorter = new Sorter<TestModel>(SortOrder.Descending, SORT_BY_PARENT_NAME);
            CollectionToSort.Sort(sorter);
            Assert.IsNotNull(CollectionToSort[0]);
            Assert.IsNull(CollectionToSort[CollectionToSort.Count - 1]);
        }
        #endregion

        #region Multiple Property Sorting
        [Test]
        public void TestSortingByTwoPropOnlySecondVaryingBothAsc()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_NAME, SORT_BY_PARENT_NAME);
            foreach (TestModel model in CollectionToSort)
            {
                // Blanking every Name makes the first criterion a tie for all pairs, so the result
                // depends only on the second criterion, Parent.Name.
                model.Name = string.Empty;
            }
            CollectionToSort.Sort(sorter);
            VerifySortingByParentName(-1);
        }

        [Test]
        public void TestSortingByTwoPropertiesBothAsc()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_PARENT_NAME, SORT_BY_NAME);
            CollectionToSort.Sort(sorter);
            // Parent.Name is the primary key here and Name breaks ties, which
            // VerifySortingByParentNameAndName checks in that order.
            VerifySortingByParentNameAndName(-1, -1);
        }

        [Test]
        public void TestSortingByTwoPropertiesAscAndDesc()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>();
            sorter.AddSortCriteria(new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Ascending));
            sorter.AddSortCriteria(new SortDescription(SORT_BY_NAME, SortOrder.Descending));
            CollectionToSort.Sort(sorter);
            VerifySortingByParentNameAndName(-1, 1);
        }

        [Test]
        public void TestSortingByTwoPropertiesDescAndAsc()
        {
            Sorter<TestModel> sorter = new Sorter<TestModel>();
            sorter.AddSortCriteria(new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Descending));
            sorter.AddSortCriteria(new SortDescription(SORT_BY_NAME, SortOrder.Ascending));
            CollectionToSort.Sort(sorter);
            VerifySortingByParentNameAndName(1, -1);
        }

        [Test]
        public void TestSortingByThreeProperties()
        {
            // Name and `Child.Name` are both blanked below, so only the third criterion,
            // Parent.Name, separates the models. This tests that ties fall through two levels.
            Sorter<TestModel> sorter = new Sorter<TestModel>(SortOrder.Ascending, SORT_BY_NAME, SORT_BY_CHILD_NAME, SORT_BY_PARENT_NAME);
            foreach (TestModel model in CollectionToSort)
            {
                model.Name = string.Empty;
                model.Child.Name = string.Empty;
            }
            CollectionToSort.Sort(sorter);
            VerifySortingByParentName(-1);
        }
        #endregion

        [Test]
        public void TestConstructorWithSortDescription()
        {
            SortDescription description = new SortDescription(SORT_BY_NAME, SortOrder.Ascending);
            Sorter<TestModel> sorter = new Sorter<TestModel>(description);
            CollectionToSort.Sort(sorter);
            VerifySortingByName(-1);
        }

        [Test]
        public void TestSortingByNullParentNames()
        {
            foreach (TestModel model in CollectionToSort)
            {
                // With every Parent.Name null, all comparisons tie. The test passes as long as
                // sorting does not throw and every neighbour compares as 0.
                model.Parent.Name = null;
            }
            SortDescription description = new SortDescription(SORT_BY_PARENT_NAME, SortOrder.Ascending);
            Sorter<TestModel> sorter = new Sorter<TestModel>(description);
            CollectionToSort.Sort(sorter);
            VerifySortingByParentName(-1);
        }
        #endregion

        #region Private Utility Methods
        /// <summary>
        /// Builds a model with its own Parent and Child models that carry only a name. The nested
        /// objects have no Parent or Child of their own.
        /// </summary>
        private TestModel ModelWith(string name, string parentName, string childName)
        {
            TestModel parent = new TestModel(parentName);
            TestModel child = new TestModel(childName);

            return new TestModel(name) { Child = child, Parent = parent };
        }

        private TestModel RandomModel()
        {
            int random1 = Randomizer.Next(RANDOM_RANGE);
            int random2 = Randomizer.Next(RANDOM_RANGE);
            int random3 = Randomizer.Next(RANDOM_RANGE);
            return ModelWith(random1.ToString(FORMAT_NAME), random2.ToString(FORMAT_NAME), random3.ToString(FORMAT_NAME));
        }

        private void VerifySortingByName(int expectedComparisonResult)
        {
            for (int i = 0; i < CollectionToSort.Count - 1; i++)
            {
                TestModel model1 = CollectionToSort[i];
                TestModel model2 = CollectionToSort[i + 1];
                // Neighbours must compare with the expected sign or as 0. Equal random names, or
                // two nulls, give 0.
                int actualComparisonResult = String.Compare(model1.Name, model2.Name);
                Assert.IsTrue(actualComparisonResult == expectedComparisonResult || actualComparisonResult == 0, string.Format("Sorting by Name failed at index {0}", i));
            }
        }

        private void VerifySortingByParentName(int expectedComparisonResult)
        {
            for (int i = 0; i < CollectionToSort.Count - 1; i++)
            {
                TestModel model1 = CollectionToSort[i];
                TestModel model2 = CollectionToSort[i + 1];
                int actualComparisonResult = String.Compare(model1.Parent.Name, model2.Parent.Name);
                Assert.IsTrue(actualComparisonResult == expectedComparisonResult || actualComparisonResult == 0, string.Format("Sorting by Parent.Name failed at index {0}", i));
            }
        }

        /// <summary>
        /// Checks a two-level order. Parent names must follow parentNameResult, and Name is checked
        /// only where parent names tie.
        /// </summary>
        private void VerifySortingByParentNameAndName(int parentNameResult, int nameResult)
        {
            for (int i = 0; i < CollectionToSort.Count - 1; i++)
            {
                TestModel model1 = CollectionToSort[i];
                TestModel model2 = CollectionToSort[i + 1];
                int actualParentNameComparisonResult = String.Compare(model1.Parent.Name, model2.Parent.Name);
                int actualNameComparisonResult;

                if (actualParentNameComparisonResult == 0)
                {
                    actualNameComparisonResult = String.Compare(model1.Name, model2.Name);
                }
                else
                {
                    // When parent names differ, the pair is already ordered by the primary key, so
                    // the name check is made to pass. For parents "{005}" and "{009}", the names
                    // are not compared at all.
                    actualNameComparisonResult = nameResult;
                }

                Assert.IsTrue(actualParentNameComparisonResult == parentNameResult || actualParentNameComparisonResult == 0, string.Format("Sorting by Parent.Name and Name failed at index {0}", i));
                // With parents tied, for example both "{005}", names "{003}" then "{001}" give 1.
                // That passes only when the expected name order is descending (1).
                Assert.IsTrue(actualNameComparisonResult == nameResult || actualNameComparisonResult == 0, string.Format("Sorting by Parent.Name and Name (Both Asc) failed at index {0}", i));
            }
        }
        #endregion

        #region Private Properties
        private List<TestModel> CollectionToSort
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
    }
}
