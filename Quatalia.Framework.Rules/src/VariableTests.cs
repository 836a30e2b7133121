using NUnit.Framework;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// Variable Unit Test
	/// </summary>
	[TestFixture]
	public class VariableTests
	{
		#region Constructors and Destructors
		public VariableTests(){}
		#endregion

		#region Test fixture setup

		const string VARIABLE_DAYS_PAST_DISCHARGE_NAME = "DaysPastDischarge";
		/// <summary>
		/// The value is held as text, so the checks below are string comparisons, not numeric ones.
		/// </summary>
		const string VARIABLE_DAYS_PAST_DISCHARGE_DATA = "10";

		private Variable i_DaysPastDischarge;

		private Variable DaysPastDischarge
		{
			get {return i_DaysPastDischarge;}
			set {i_DaysPastDischarge = value;}
		}

		#endregion

		#region Test case setup method

		[SetUp] public void SetUpTest()
		{
			// Rebuilt before each test so evaluation in one test cannot affect another.
			Variable daysPastDischarge = new Variable(VARIABLE_DAYS_PAST_DISCHARGE_NAME, VARIABLE_DAYS_PAST_DISCHARGE_DATA);
			DaysPastDischarge = daysPastDischarge;
		}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownTest() {}

		#endregion

		#region Test case methods

		/// <summary>
		/// Verifies that the variable holds the value it was created with.
		/// </summary>
		[Test()] public void ValidateVariableData()
		{
			Assert.IsTrue(DaysPastDischarge.Value == VARIABLE_DAYS_PAST_DISCHARGE_DATA);
		}

		/// <summary>
		/// Verifies that evaluating a variable pushes its value on the processing stack.
		/// </summary>
		[Test()] public void EvaluateVariableDataTest()
		{
			System.Collections.Stack processStack = new System.Collections.Stack();
			RuleContext context = new RuleContext();
			context.AddElement(DaysPastDischarge);

			// Evaluate pushes the variable's value onto the stack; Peek reads it without removing
			// it.
			DaysPastDischarge.Evaluate(context, processStack);
			Assert.IsTrue((string)processStack.Peek() == VARIABLE_DAYS_PAST_DISCHARGE_DATA);
		}

		/// <summary>
		/// Verifies that a variable created without a value has a null value.
		/// </summary>
		[Test()] public void EvaluateVariableCreationWithOutAValueTest()
		{
			Variable v = new Variable(VARIABLE_DAYS_PAST_DISCHARGE_NAME);

			Assert.IsTrue(v.Name == VARIABLE_DAYS_PAST_DISCHARGE_NAME);
			// Cast to object so the check is a plain reference test for null rather than a string
			// comparison.
			Assert.IsTrue((object)v.Value == null);
		}

		#endregion
	}
}
