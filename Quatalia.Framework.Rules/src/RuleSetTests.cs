using NUnit.Framework;
using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// RuleSet Unit Test
	/// </summary>
	[TestFixture]
	public class RuleSetTests
	{
		#region Constructors

		public RuleSetTests()
		{
		}

		#endregion

		#region Test fixture setup

		/// <summary>
		/// Fixture state is rebuilt in SetUpTest before every test, so no rule or data carries over
		/// from one test to the next.
		/// </summary>
		private Rule i_TestRuleOne;
		private Rule i_TestRuleTwo;
		private Hashtable i_RuleData;
		private RuleSet i_RuleSet;

		private Rule TestRuleOne
		{
			get {return i_TestRuleOne;}
			set {i_TestRuleOne = value;}
		}
		private Rule TestRuleTwo
		{
			get {return i_TestRuleTwo;}
			set {i_TestRuleTwo = value;}
		}
		private Hashtable RuleData
		{
			get {return i_RuleData;}
			set {i_RuleData = value;}
		}
		private RuleSet RuleSet
		{
			get {return i_RuleSet;}
			set{i_RuleSet = value;}
		}

		#endregion

		#region Test case setup method

		[SetUp] public void SetUpTest()
		{
			// TestRuleOne combines two propositions with AND and sets both to true in its own
			// context, so evaluating it yields true.
			TestRuleOne = new TestRuleOneTests();
			// TestRuleTwo combines its two propositions with OR; the unsuccessful test expects
			// false from it.
			TestRuleTwo = new TestRuleTwoTests();
			RuleSet = new RuleSet();

			// An empty table is enough here, because TestRuleOneTests supplies its own facts in
			// CreateContextUsing.
			RuleData = new System.Collections.Hashtable();
		}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownTest() { }

		#endregion

		#region Test case methods

		/// <summary>
		/// Test adding rule elements do the rule set
		/// </summary>
		[Test] public void TestAddingRuleElements()
		{
			// A RuleSet is itself accepted as a rule, so sets can nest; the count covers direct
			// children only, three here.
			RuleSet.AddRule(new RuleSet());
			RuleSet.AddRule(new TestRuleTwoTests());
			RuleSet.AddRule(new TestRuleOneTests());

			Assert.AreEqual(3, RuleSet.Rules.Count, "We should have 3 rules loaded");
		}

		/// <summary>
		/// Test removing rule elements from the rule set.
		/// </summary>
		[Test] public void TestRemovingRuleElements()
		{
			// Kept as a reference so RemoveRule receives the same instance that was added.
			AbstractRule testRule = new TestRuleTwoTests();

			RuleSet.AddRule(new RuleSet());
			RuleSet.AddRule(testRule);
			RuleSet.AddRule(new TestRuleOneTests());

			RuleSet.RemoveRule(testRule);

			Assert.AreEqual(2, RuleSet.Rules.Count, "We should have 2 rules loaded after removing one.");
		}

		/// <summary>
		/// Evaluate a successful rule set.
		/// </summary>
		[Test] public void EvaluateSuccessfulRuleSet()
		{
			RuleSet.AddRule(TestRuleOne);

			Proposition p = RuleSet.Evaluate(RuleData);

			Assert.IsTrue(p.Value, "The evaluation of the rule should be true.");
		}

		/// <summary>
		/// Evaluate an unsuccessful rule set.
		/// </summary>
		[Test] public void EvaluateUnsuccessfulRuleSet()
		{
			RuleSet.AddRule(TestRuleTwo);

			Proposition p = RuleSet.Evaluate(RuleData);

			Assert.IsFalse(p.Value, "The evaluation of the rule should be false.");
		}

		/// <summary>
		/// When evaluating an empty rule set make sure we recieve a null return object.
		/// </summary>
		[Test] public void EvaluteRuleSetWithNoRules()
		{
			Assert.AreEqual(0, RuleSet.Rules.Count, "There should not be any rules to evaluate.");

			// An empty plain RuleSet returns null rather than a false proposition; ActivityRuleSet
			// behaves differently, as its own tests show.
			Proposition p = RuleSet.Evaluate(RuleData);

			Assert.IsNull(p, "Since there were no rules to evaluate, we should recieve null back.");
		}

		#endregion
	}
	/// <summary>
	/// Test First RuleSet Test Case
	/// </summary>
	[Serializable]
	class TestRuleOneTests : ActivityRule
	{
		#region Constructors and destructors

		/// <summary>
		/// A null name is handed straight to the base class, which decides how the rule is named.
		/// </summary>
		public TestRuleOneTests() : this(null) {} 
		public TestRuleOneTests(string ruleName) : base(ruleName) {}

		#endregion

		#region Helper methods

		protected override void Activity(System.Collections.Hashtable ruleData) {}

		// This rule evalutes to true.
		// PatientIsInpatient == true
		// &&
		// PatientIsObservation == true
		// Result == True.
		
		const string CONTEXT_NAME_PATIENT_IS_INPATIENT	= "Patient.IsInpatient";
		const string CONTEXT_NAME_PATIENT_IS_OBSERVATION = "Patient.IsObservation";
		const string AND_OPERATOR_NAME = "AND";
		
		/// <summary>
		/// The base context is built first and the two facts are added to it, so the names used in
		/// CreateRuleElements can be found at evaluation.
		/// </summary>
		protected override RuleContext CreateContextUsing(Hashtable data)
		{
			RuleContext ctx = base.CreateContextUsing (data);
			
			Proposition IsInpatient = new Proposition(CONTEXT_NAME_PATIENT_IS_INPATIENT, true);
			ctx.AddElement(IsInpatient);
			Proposition IsObservation = new Proposition(CONTEXT_NAME_PATIENT_IS_OBSERVATION, true);
			ctx.AddElement(IsObservation);
			
			return ctx;
		}
		
		/// <summary>
		/// Elements are in postfix order: both operands first, then the operator, which takes two
		/// values and leaves one result. For example, true, true, AND gives true.
		/// </summary>
		protected override void CreateRuleElements ()
		{
			Proposition p1 = new Proposition(CONTEXT_NAME_PATIENT_IS_INPATIENT);
			AddElement(p1);
			Proposition p2 = new Proposition(CONTEXT_NAME_PATIENT_IS_OBSERVATION);
			AddElement(p2);
			Operator o = Operator.OperatorNamed(AND_OPERATOR_NAME);
			AddElement(o);
		}
		#endregion
		
	}
}
