/*
 * NUnit tests for ActivityRuleSet, run through a nested subclass that gives it a no-op activity
 * and one rule element. Each test starts with an empty rule-data table from SetUp. The tests check
 * how the rule name is chosen and what Evaluate returns for one passing rule and for one failing
 * rule. They also check that evaluating with no rules added raises PropositionNotFoundException.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// ActivityRuleSetTests
	/// </summary>
	[TestFixture]
	public class ActivityRuleSetTests
	{
		#region Constructors and Destructors
		public ActivityRuleSetTests(){}
		#endregion

		#region Test fixture setup
		/// <summary>
		/// Replaced before every test, so rule data never carries over between tests.
		/// </summary>
		private Hashtable i_RuleData;

		private Hashtable RuleData
		{
			get {return i_RuleData;}
			set {i_RuleData = value;}
		}

		#endregion

		#region Test case setup method

		[SetUp] public void SetUpActivityRuleSetTests()
		{
			RuleData = new System.Collections.Hashtable();
		}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownActivityRuleSetTests() {}

		#endregion

		#region Test case methods
		
		/// <summary>
		/// Test CTOR and verify that the rule name is set correctly.
		/// </summary>
		[Test()] public void TestConstructors()
		{
			ActivityRuleSetTester activity = new ActivityRuleSetTester();

			// The parameterless constructor passes a null name, and the test expects the rule name
			// to fall back to the tester's runtime type name.
			Assert.AreEqual(activity.GetType().ToString(), activity.MyRuleName);

			activity = new ActivityRuleSetTester("MyRule");

			Assert.AreEqual("MyRule", activity.MyRuleName);
		}

		/// <summary>
		/// Test the evaluation of a successful rule
		/// </summary>
		[Test()] public void TestEvaluateSuccessfulRuleSet()
		{
			ActivityRuleSetTester activity = new ActivityRuleSetTester("MyRule");
			// TestRuleOneTests ANDs two propositions that its own context sets to true, so the set
			// is expected to evaluate true.
			activity.AddRule(new TestRuleOneTests("RuleTest"));

			Assert.AreEqual(1, activity.Rules.Count, "There should be one rule loaded.");

			Proposition p = activity.Evaluate(RuleData);

			Assert.IsTrue(p.Value, "The evaluation result should be true.");
			// The result is named after the rule set, not after the added rule ("RuleTest").
			Assert.AreEqual("MyRule", p.Name, string.Format("Expecting rule name of {0}", "MyRule"));
		}

		/// <summary>
		/// Test the evauluation of an unsuccessful rule.
		/// </summary>
		[Test()] public void TestEvaluateUnsuccessfulRuleSet()
		{
			ActivityRuleSetTester activity = new ActivityRuleSetTester("MyRule");
			activity.AddRule(new TestRuleTwoTests("RuleTest"));

			Assert.AreEqual(1, activity.Rules.Count, "There should be one rule loaded.");

			Proposition p = activity.Evaluate(RuleData);

			Assert.IsFalse(p.Value, "The evaluation result should be false.");
			Assert.AreEqual("MyRule", p.Name, string.Format("Expecting rule name of {0}", "MyRule"));
		}

		/// <summary>
		/// Test evaluating an empty rule set and verify that we get the correct return result.
		/// </summary>
		[Test()]
		[ExpectedException(typeof(Quatalia.Framework.Rules.Exceptions.PropositionNotFoundException))]
		public void TestEvaluateRuleSetWithNoRules()
		{
			ActivityRuleSetTester activity = new ActivityRuleSetTester();

			Assert.AreEqual(0, activity.Rules.Count, "There should be no rules loaded.");

			// The test passes only if this call throws PropositionNotFoundException.
			Proposition p = activity.Evaluate(RuleData);

			Assert.IsFalse(p.Value, "Since there are no rules to evaluate the result should be false.");
			Assert.AreEqual(activity.MyRuleName, p.Name, string.Format("Expecting rule name of {0}", activity.MyRuleName));
		}
		#endregion

		#region Contained Types

		[Serializable]
		class ActivityRuleSetTester : ActivityRuleSet
		{
			/// <summary>
			/// A no-op, so evaluation has no side effects.
			/// </summary>
			protected override void Activity(Hashtable ruleData) { }

			/// <summary>
			/// Adds one element under the same name, "RuleTest", that the tests give to the rules
			/// they add.
			/// </summary>
			protected override void CreateRuleElements ()
			{
				Proposition p1 = new Proposition("RuleTest");
				AddElement(p1);
			}

			public string MyRuleName
			{
				// Exposes the protected base RuleName so the tests can read it.
				get {return base.RuleName;}
			}

			#region Constructors and Destructors

			public ActivityRuleSetTester():this(null){}

			public ActivityRuleSetTester(string ruleName) : base(ruleName) {}

			#endregion
		}

		#endregion
	}
}
