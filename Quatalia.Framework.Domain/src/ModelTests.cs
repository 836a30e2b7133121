using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain
{
    /// <summary>
    /// This class provides an outline for unit tests created for classes and objects that inherit from the base Model.
    /// </summary>
    [TestFixture()]
    public class ModelTests
    {
        #region Auxilary Constants
        /// <summary>
        /// This constant is used as a unit test assertion message, in the event of conflict with the expected value.
        /// </summary>
        private const string MSG_INVALID_PROPERTY_VALUE = "Found {0} but expected {1}.";
        /// <summary>
        /// This constant is used as a unit test assertion message for no expectations of a deep copy.
        /// </summary>
        private const string MSG_EXPECTING_SAME_REFERENCE = "Expecting object references for {0} to be the same";
        /// <summary>
        /// This constant is used as a unit test assertion message for the expectation of a deep copy.
        /// </summary>
        private const string MSG_EXPECTING_DIFFERENT_REFERENCE = "Expecting object references for {0} to be different";
        /// <summary>
        /// This constant is used as a unit test comparator string, to indicate which objects are being compared.
        /// </summary>
        private const string COMPARING_MODEL = "TestModel";
        /// <summary>
        /// This constant is used as a unit test comparator string, to indicate which objects are being compared.
        /// </summary>
        private const string COMPARING_MODEL_CHILD = "TestModel.Child";
        /// <summary>
        /// This constant is used as a unit test comparator string, to indicate which objects are being compared.
        /// </summary>
        private const string COMPARING_MODEL_PARENT = "TestModel.Parent";
        #endregion
        #region Member Variables
        /// <summary>
        /// This private attribute stores the object instance the unit test is being performed on.
        /// </summary>
        private TestModel i_TestInstance;
        #endregion
        #region Unit Test Setup and Tear Down Operations
        /// <summary>
        /// This unit test method setups fits, fixtures or scenarios to test against.
        /// </summary>
        [SetUp()]
        public void SetUpModelTests()
        {
            // SetUp runs before every test, so each test gets a fresh instance and changes made by
            // one test never reach another. The parameterless constructor also builds a Parent and
            // a Child, which the copy tests need.
            TestInstance = new TestModel();
            // Test Property Values
            TestInstance.NumericValue = 1;
            // Setting a non-default number and date makes the equality checks on the copy
            // meaningful rather than comparing zero with zero.
            TestInstance.DateValue = DateTime.Today;
        }
        /// <summary>
        /// This unit test method tears down any fits, fixtures or scenarios that setup streamlined initialization and cleanup tasks around the unit testing operations.
        /// </summary>
        [TearDown()]
        public void TearDownModelTests()
        {
        }
        #endregion
        #region Test Methods
        /// <summary>
        /// This unit test method verifies the behavior of a clone or shallow copy performed on the object under test.
        /// </summary>
        [Test()]
        public void TestCloning()
        {
            TestModel OriginalModel = TestInstance;
            // Clone is expected to be shallow: a new top-level object whose nested Child and
            // Parent are the same instances as the original's.
            TestModel CopyModel = (TestModel)OriginalModel.Clone();
            // Assert References
            Assert.IsTrue(OriginalModel != CopyModel, String.Format(ModelTests.MSG_EXPECTING_DIFFERENT_REFERENCE, ModelTests.COMPARING_MODEL));
            Assert.AreEqual(OriginalModel.Name, CopyModel.Name, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.Name, CopyModel.Name));
            Assert.AreEqual(OriginalModel.NumericValue, CopyModel.NumericValue, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.NumericValue, CopyModel.NumericValue));
            Assert.AreEqual(OriginalModel.DateValue, CopyModel.DateValue, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.DateValue, CopyModel.DateValue));
            // AreSame checks reference identity, so this fails if Clone duplicates nested objects.
            Assert.AreSame(OriginalModel.Child, CopyModel.Child, String.Format(MSG_EXPECTING_SAME_REFERENCE, ModelTests.COMPARING_MODEL_CHILD));
            Assert.AreSame(OriginalModel.Parent, CopyModel.Parent, String.Format(MSG_EXPECTING_SAME_REFERENCE, ModelTests.COMPARING_MODEL_PARENT));
        }
        /// <summary>
        /// This unit test method verifies the behavior of a deep copy performed on the object under test.
        /// </summary>
        [Test()]
        public void TestDeepCopies()
        {
            TestModel OriginalModel = TestInstance;
            // DeepCopy is expected to duplicate the nested Child and Parent as well as the
            // top-level object.
            TestModel CopyModel = (TestModel)OriginalModel.DeepCopy();
            // Assert References
            Assert.IsTrue(OriginalModel != CopyModel, String.Format(ModelTests.MSG_EXPECTING_DIFFERENT_REFERENCE, ModelTests.COMPARING_MODEL));
            Assert.AreEqual(OriginalModel.Name, CopyModel.Name, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.Name, CopyModel.Name));
            Assert.AreEqual(OriginalModel.NumericValue, CopyModel.NumericValue, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.NumericValue, CopyModel.NumericValue));
            Assert.AreEqual(OriginalModel.DateValue, CopyModel.DateValue, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.DateValue, CopyModel.DateValue));
            // This check also passes when the copy's Child is null.
            Assert.IsTrue(OriginalModel.Child != CopyModel.Child, String.Format(MSG_EXPECTING_DIFFERENT_REFERENCE, ModelTests.COMPARING_MODEL_CHILD));
            // A null Child on the copy would throw here, so this line is what catches a deep copy
            // that drops the nested object.
            Assert.AreEqual(OriginalModel.Child.Name, CopyModel.Child.Name, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.Child.Name, CopyModel.Child.Name));
            Assert.IsTrue(OriginalModel.Parent != CopyModel.Parent, String.Format(MSG_EXPECTING_DIFFERENT_REFERENCE, ModelTests.COMPARING_MODEL_PARENT));
            // Only one level is checked, because the Parent and Child built by the named
            // constructor have no Parent or Child of their own.
            Assert.AreEqual(OriginalModel.Parent.Name, CopyModel.Parent.Name, String.Format(MSG_INVALID_PROPERTY_VALUE, OriginalModel.Parent.Name, CopyModel.Parent.Name));
        }
        /// <summary>
        /// This unit test method verifies the behavior of overridable method object ToString() performed on the object under test.
        /// </summary>
        [Test()]
        public void TestToString()
        {
            Model BlankModel = new Model();
            // The base ToString is expected to return the runtime type's full name, both for Model
            // itself and for a subclass that defers to it.
            Assert.AreEqual(BlankModel.GetType().FullName, BlankModel.ToString());
            Assert.AreEqual(TestInstance.GetType().FullName, TestInstance.ToString());
        }
        /// <summary>
        /// This unit test method verifies the behavior of overridable property DisplayString performed on the object under test.
        /// </summary>
        [Test()]
        public void TestDisplayString()
        {
            Model BlankModel = new Model();
            // On the base Model, DisplayString is expected to fall back to ToString. TestModel
            // overrides it to return Name, "Root Node" here.
            Assert.AreEqual(BlankModel.ToString(), BlankModel.DisplayString);
            Assert.AreEqual(TestInstance.Name, TestInstance.DisplayString);
        }
        /// <summary>
        /// This unit test method verifies the behavior of overridable property PrintString performed on the object under test.
        /// </summary>
        [Test()]
        public void TestPrintString()
        {
            Model BlankModel = new Model();
            Assert.AreEqual(BlankModel.ToString(), BlankModel.PrintString);
            // For the default instance this gives "Quatalia.Framework.Domain.TestModel: Root
            // Node". On the base Model, PrintString is expected to equal ToString with no
            // separator.
            Assert.AreEqual(TestInstance.ToString() + ": " + TestInstance.DisplayString, TestInstance.PrintString);
        }
        #endregion
        #region Member Properties
        /// <summary>
        /// This property is a private read/write attribute referencing any test instances used in post and pre unit test operations.
        /// </summary>
        private TestModel TestInstance
        {
            get { return i_TestInstance; }
            set { i_TestInstance = value; }
        }
        #endregion
    }
}
