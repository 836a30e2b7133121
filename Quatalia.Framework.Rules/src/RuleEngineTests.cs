using NUnit.Framework;

using System.Collections;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// RuleEngineTests
	/// </summary>
	[TestFixture]
	public class RuleEngineTests
	{
		#region Constructors and Destructors
		public RuleEngineTests(){}
		#endregion

		#region Test fixture setup

		/// <summary>
		/// This is the full type name of TestRuleOneTests, which the engine registers without
		/// giving it a name.
		/// </summary>
		const string TEST_RULE_1 = "Quatalia.Framework.Rules.TestRuleOneTests";

		#endregion

		#region Test case methods

		/// <summary>
		/// Simple test of the rule engine.
		/// </summary>
		[Test()] public void TestConstructor()
		{
			Hashtable ruleData = new System.Collections.Hashtable();

			TestRuleEngineTests rte = new TestRuleEngineTests();
			
			// There is no assertion; the test passes as long as RunOn does not throw.
			rte.RunOn(ruleData, TEST_RULE_1);
		}

		#endregion
	}

	/// <summary>
	/// Test Rule Engine Test Helper class.
	/// </summary>
	class TestRuleEngineTests: RuleEngine
	{
		#region Constructors
		/// <summary>
		/// CTOR
		/// </summary>
		public TestRuleEngineTests(): base()
		{
			TestRuleOneTests t = new TestRuleOneTests();

			// The rule is registered in the constructor, so every engine instance can run it by
			// name.
			this.AddRule(t);
		}

		#endregion
	}
}
