using NUnit.Framework;
using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// ActivityRule Tests
	/// </summary>
	[TestFixture]
	public class ActivityRuleTests
	{
		[SetUp] public void SetUpTest() {}
		[TearDown] public void TearDownTest() {}
	}
	/// <summary>
	/// Test second RuleSet test case
	/// </summary>
	[Serializable]
	class TestRuleTwoTests : ActivityRule
	{
		#region Constructors and destructors

		/// <summary>
		/// A null name is handed straight to the base class.
		/// </summary>
		public TestRuleTwoTests() : this(null) {}
		public TestRuleTwoTests(string ruleName) : base(ruleName) {}

		#endregion

		#region Helper methods

		protected override void Activity(Hashtable ruleData) { }

		/// <summary>
		/// OR of two propositions. This class adds no facts to the context, and the rule-set tests
		/// expect a false result from it.
		/// </summary>
		protected override void CreateRuleElements ()
		{
			Proposition p1 = new Proposition("PatientIsInpatient");
			AddElement(p1);
			Proposition p2 = new Proposition("PatientIsObservation");
			AddElement(p2);
			Operator o = Operator.OperatorNamed("OR");
			AddElement(o);
		}
		#endregion
	}
}
