/*
 * NUnit tests for SortDescription that check how it is built, how setting Property changes
 * SortOrder, and how PropertyValueFrom reads plain and dotted property paths from a TestModel.
 * SetUp gives each test a fresh SortDescription on Name and a TestModel with random names for
 * itself, its parent and its child. The tests change these shared properties before asserting.
 */
namespace Quatalia.Framework.Domain.Collections
{
    #region Using Directives

    using System;
    using NUnit.Framework;
    using Quatalia.Framework.Domain;

    #endregion

    #region Using Directives
    using Assert = NUnit.Framework.Assert;
    #endregion

    /// <summary>
    /// TestFixture for the SortDescription class.
    /// </summary>
    [TestFixture()]
    public class SortDescriptionTests : object
    {
        #region Constants
        private const string PROPERTY_NAME = "Name";
        private const string PROPERTY_PARENT = "Parent";
        private const string PROPERTY_PARENT_NAME = "Parent.Name";
        private const string PROPERTY_CHILD_NAME = "Child.Name";
        /// <summary>
        /// Used with Int32.ToString, where braces are copied as literal text and 000 pads to three
        /// digits, so 7 becomes "{007}".
        /// </summary>
        private const string FORMAT_NAME = "{000}";
        private const string INVALID_PROPERTY_VALUE = " Invalid value for {0}.";
        private const string INVALID_VALUE_RETURNED = " Invalid property value for {0} returned by GetPropertyValueFrom method ";
        private const string EQUALS_FAILED = " Two SortDescriptions with same Property are not equal. Failed. ";
        /// <summary>
        /// This is the exclusive upper bound for Random.Next, so generated values run from 0 to
        /// 998.
        /// </summary>
        private const int RANDOM_RANGE = 999;
        #endregion
        #region Fields
        private SortDescription i_SortDescription;
        private TestModel i_TestModel;
        private Random i_Randomizer; 
        #endregion

        #region SetUp, Teardown
        [SetUp]
        public void SetUpSortDescriptionTests()
        {
            SortDescription = new SortDescription(PROPERTY_NAME);
            // The seed is the current millisecond, so the model's names change between runs and a
            // failing value may not come up again on the next run.
            Randomizer = new Random(DateTime.Now.Millisecond);
            Model = RandomModelFrom(Randomizer);
        }
        [TearDown]
        public void TearDownSortDescriptionTests()
        {
        } 
        #endregion

        #region Test Methods

        #region Constructors
        [Test]
        public void TestConstructors()
        {
            // Test constructors
            SortDescription = new SortDescription(PROPERTY_PARENT_NAME);
            // The one-argument constructor defaults to ascending order.
            AssertSortDescription(PROPERTY_PARENT_NAME, SortOrder.Ascending);
            SortDescription = new SortDescription(PROPERTY_PARENT_NAME, SortOrder.Descending);
            AssertSortDescription(PROPERTY_PARENT_NAME, SortOrder.Descending);
        }
        #endregion

        #region Properties
        [Test]
        public void TestProperties()
        {
            SortDescription = new SortDescription(PROPERTY_PARENT_NAME);
            // Setting SortOrder directly must leave Property unchanged.
            SortDescription.SortOrder = SortOrder.Descending;
            AssertSortDescription(PROPERTY_PARENT_NAME, SortOrder.Descending);
        }
        #endregion

        #region GetPropertyValueFrom
        [Test]
        public void TestGetPropertyValueFrom()
        {
            // Name is a single segment, so the value is read straight from the model.
            string value = SortDescription.PropertyValueFrom(Model).ToString();

            Assert.AreEqual(Model.Name, value, String.Format(INVALID_VALUE_RETURNED, "Model.Name"));
        }
        [Test]
        public void TestGetPropertyValueOfNestedProperty()
        {
            // A dotted path reads Model.Parent first and then its Name.
            SortDescription.Property = PROPERTY_PARENT_NAME;
            string value = SortDescription.PropertyValueFrom(Model).ToString();

            Assert.AreEqual(Model.Parent.Name, value, String.Format(INVALID_VALUE_RETURNED, "Model.Parent.Name"));
        }
        [Test]
        public void TestGetPropertyValueWithNulls()
        {
            // With Parent gone, the path stops at the null link and PropertyValueFrom yields null
            // instead of throwing, both for the dotted path and for Parent itself.
            Model.Parent = null;
            SortDescription.Property = PROPERTY_PARENT_NAME;
            object value = SortDescription.PropertyValueFrom(Model);
            Assert.IsNull(value);

            SortDescription.Property = PROPERTY_PARENT;
            value = SortDescription.PropertyValueFrom(Model);
            Assert.IsNull(value);

        }

        [Test]
        public void TestGetPropertyValueFromNullInstance()
        {
            // A null instance also yields null for either path.
            Model = null;
            SortDescription.Property = PROPERTY_PARENT_NAME;
            object  value = SortDescription.PropertyValueFrom(Model);
            Assert.IsNull(value);

            SortDescription.Property = PROPERTY_PARENT;
            value = SortDescription.PropertyValueFrom(Model);
            Assert.IsNull(value);

        } 
        #endregion

        #region ToggleSortOrderWith
        [Test]
        public void TestToggleSortOrderWith()
        {
            // SetUp left Name ascending. Assigning the same property again flips the order to
            // descending, and assigning a different one resets it to ascending.
            AssertSortDescription(PROPERTY_NAME, SortOrder.Ascending);
            SortDescription.Property = PROPERTY_NAME;
            AssertSortDescription(PROPERTY_NAME, SortOrder.Descending);
            SortDescription.Property = PROPERTY_PARENT_NAME;
            AssertSortDescription(PROPERTY_PARENT_NAME, SortOrder.Ascending);

        } 
        #endregion

        #endregion

        #region Helper Methods
        private void AssertSortDescription(string propertyName, SortOrder order)
        {
            // Checks both Property and SortOrder, and the message names which of the two failed.
            Assert.AreEqual(SortDescription.Property, propertyName, String.Format(INVALID_PROPERTY_VALUE, "SortDescription.Property"));

            Assert.AreEqual(SortDescription.SortOrder, order, String.Format(INVALID_PROPERTY_VALUE, "SortDescription.SortOrder"));
        }

        /// <summary>
        /// Builds a model with separate parent and child TestModels, so nested paths such as
        /// Parent.Name resolve to a value other than the model's own Name.
        /// </summary>
        private TestModel ModelWith(string name, string parentName, string childName)
        {
            TestModel parent = new TestModel(parentName);
            TestModel child= new TestModel(childName);
            TestModel model = new TestModel(name);
            model.Child = child;
            model.Parent= parent;

            return model;
        }
        private TestModel RandomModelFrom(Random random)
        {

            // Three separate draws usually give the model, parent and child different names, which
            // lets the nested-property test tell Parent.Name apart from Name.
            int nameValue = random.Next(RANDOM_RANGE);
            int parentValue = random.Next(RANDOM_RANGE);
            int childValue = random.Next(RANDOM_RANGE);


            return ModelWith(nameValue.ToString(FORMAT_NAME), parentValue.ToString(FORMAT_NAME), childValue.ToString(FORMAT_NAME));
        } 
        #endregion

        #region Properties
        /// <summary>
        /// A SortDescription.
        /// </summary>
        private SortDescription SortDescription
        {
            get
            {
                return i_SortDescription;
            }
            set
            {
                i_SortDescription = value;
            }
        }
        /// <summary>
        /// SetUp replaces this before each test, and tests may set it to null or clear its Parent.
        /// </summary>
        private TestModel Model
        {
            get
            {
                return i_TestModel;
            }
            set
            {
                i_TestModel = value;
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
