using NUnit.Framework;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// RuleContextTests
	/// </summary>
	[TestFixture]
	public class RuleContextTests
	{
		#region Constructors and Destructors
		public RuleContextTests(){}
		#endregion

		#region Test fixture setup

		const string PROPOSITION_NAME = "IsValidPatient";
		const string INVALID_RULE_NAME = "Invalid";
		const string OPERATOR_NAME = "AND";
		const string VARIABLE_NAME = "PatientAge";
		const string VARIABLE_VALUE = "23";

		private Proposition i_TestProposition;
		private Operator i_TestAddOperator;
		private Variable i_TestVariable;
		private RuleContext i_RuleContextData;

		private Proposition TestProposition
		{
			get {return i_TestProposition;}
			set {i_TestProposition = value;}
		}
		private Operator TestAddOperator
		{
			get {return i_TestAddOperator;}
			set {i_TestAddOperator = value;}
		}
		private Variable TestVariable
		{
			get {return i_TestVariable;}
			set {i_TestVariable = value;}
		}
		private RuleContext RuleContextData
		{
			get {return i_RuleContextData;}
			set {i_RuleContextData = value;}
		}
		#endregion

		#region Test case setup method

		/// <summary>
		/// Creates the necessary elements to add to our rule context.
		/// </summary>
		[SetUp] public void SetUpTest()
		{
			TestProposition = new Proposition(PROPOSITION_NAME, true);
			// Operators come from a factory by name; an unknown name throws
			// InvalidOperatorNameException.
			TestAddOperator = Operator.OperatorNamed(OPERATOR_NAME);
			TestVariable = new Variable(VARIABLE_NAME, VARIABLE_VALUE);
			RuleContextData = new RuleContext();
			
			// One element of each kind is added, so each lookup method can be tested against a
			// populated context.
			RuleContextData.AddElement(TestProposition);
			RuleContextData.AddElement(TestVariable);
			RuleContextData.AddElement(TestAddOperator);
		}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownTest() {}

		#endregion

		#region Test case methods

		const string INCORRENT_ELEMENT_NAME = "Element name was {0} but should have been {1}";
		const string INCORRENT_ELEMENT_VALUE = "Element value was {0} but should have been {1}";

		/// <summary>
		/// Verifies that we can query the rule context to find a proposition
		/// </summary>
		[Test()] 
		public void ValidateRuleContextPropositionTest()
		{
			// The lookup returns the proposition added under this name, with its value of true.
			Proposition p = RuleContextData.PropositionNamed(PROPOSITION_NAME);

			Assert.IsTrue(p.Name == PROPOSITION_NAME, string.Format(INCORRENT_ELEMENT_NAME, p.Name, PROPOSITION_NAME));
			Assert.IsTrue(p.Value, string.Format(INCORRENT_ELEMENT_VALUE, p.Value, "true"));
		}

		/// <summary>
		/// Verifes that we can query the rule context to find a variable data object.
		/// </summary>
		[Test()] public void ValidateRuleContextVariableTest()
		{
			Variable v = RuleContextData.VariableNamed(VARIABLE_NAME);

			Assert.IsTrue(v.Name == VARIABLE_NAME, string.Format(INCORRENT_ELEMENT_NAME, v.Name, VARIABLE_NAME));
			Assert.IsTrue(v.Value == VARIABLE_VALUE, string.Format(INCORRENT_ELEMENT_VALUE, v.Value, VARIABLE_VALUE));
		}

		/// <summary>
		/// If we pass an invalid element name to the rule context we should be retrun null.
		/// </summary>
		[Test()] 
		public void InvalidRuleNameTest()
		{
			// An unknown name returns null rather than throwing, unlike evaluating a proposition
			// that is absent from the context.
			Variable v = RuleContextData.VariableNamed(INVALID_RULE_NAME);

			Assert.IsTrue(v == null);
		}

		#endregion
	}
}
