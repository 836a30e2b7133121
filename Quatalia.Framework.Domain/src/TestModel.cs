using System;

namespace Quatalia.Framework.Domain
{
    /// <summary>
    /// This class inherits from the Model base object as a test model.
    /// </summary>
    [Serializable()]
    public class TestModel : Model
    {
        #region Member Variables
        /// <summary>
        /// Child and Parent are typed as TestModel so the copy tests can check whether nested
        /// references are shared or duplicated.
        /// </summary>
        private TestModel i_Child;
        private string i_Name;
        private TestModel i_Parent;
        private int i_NumericValue;
        private DateTime i_DateValue;
        #endregion
        #region Model Properties
        /// <summary>
        /// This public read/write property defines the NumericValue attribute.
        /// </summary>
        public int NumericValue
        {
            get { return i_NumericValue; }
            set { i_NumericValue = value; }
        }
        /// <summary>
        /// This public read/write property defines the DateValue attribute.
        /// </summary>
        public DateTime DateValue
        {
            get { return i_DateValue; }
            set { i_DateValue = value; }
        }
        /// <summary>
        /// This public read/write property defines the Child attribute.
        /// </summary>
        public TestModel Child
        {
            get { return i_Child; }
            set { i_Child = value; }
        }
        /// <summary>
        /// This public read/write property defines the Name attribute.
        /// </summary>
        public string Name
        {
            get { return i_Name; }
            set { i_Name = value; }
        }
        /// <summary>
        /// This public read/write property defines the Parent attribute.
        /// </summary>
        public TestModel Parent
        {
            get { return i_Parent; }
            set { i_Parent = value; }
        }
        #endregion
        #region Public Method Overrides
        /// <summary>
        /// This method inherits a means to override the native ToString method.
        /// </summary>
        /// <returns>Returns a string representation of an object.</returns>
        public override string ToString()
        {
            // This defers to the base so the full type name is returned, which TestToString
            // expects.
            return base.ToString();
        }
        #endregion
        #region Public Property Overrides
        /// <summary>
        /// This property extends the base model to provide display capabilities for objects and the string they represent.
        /// </summary>
        public override string DisplayString
        {
            // This returns Name. It is null only if null was passed to the named constructor.
            get { return Name; }
        }
        /// <summary>
        /// This property extends the base model to provide display capabilities for objects and the string along with name they represent.
        /// </summary>
        public override string PrintString
        {
            // For the default instance this gives "Quatalia.Framework.Domain.TestModel: Root
            // Node".
            get { return ToString() + ": " + DisplayString; }
        }
        #endregion
        #region Constructors and Destructors
        /// <summary>
        /// This method is the public constructor.
        /// </summary>
        public TestModel() : base()
        {
            Name = "Root Node";
            // The nested nodes must use the named constructor. Calling the parameterless one here
            // would recurse without end and overflow the stack.
            Parent = new TestModel("Parent Node");
            Child = new TestModel("Child Node");
        }
        /// <summary>
        /// This method is the public constructor given a name.
        /// </summary>
        public TestModel(string name)
        {
            // Parent and Child stay null here, which keeps the object graph one level deep.
            Name = name;
        }
        #endregion
    }
}
