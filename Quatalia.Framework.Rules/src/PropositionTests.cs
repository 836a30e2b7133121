using NUnit.Framework;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// Proposition Unit Test
	/// </summary>
	[TestFixture]
	public class PropositionTests
	{
		#region Constructors and Destructors
		public PropositionTests(){}
		#endregion

		#region Test fixture setup

		const string PROPOSITION_NAME_IN_PATIENT = "Patient.IsInPatient";
		const string PROPOSITION_NANE_IS_OBSERVATION = "Patient.IsObservation";

		private Proposition i_IsInPatient;
		private Proposition i_IsObservation;

		private Proposition IsInPatient
		{
			get {return i_IsInPatient;}
			set {i_IsInPatient = value;}
		}
		private Proposition IsObservation
		{
			get {return i_IsObservation;}
			set {i_IsObservation = value;}
		}


		#endregion

		#region Test case setup method

		[SetUp] public void SetUpTest()
		{
			IsInPatient = new Proposition(PROPOSITION_NAME_IN_PATIENT, true);
			// One true and one false fact, so both evaluation outcomes are covered.
			IsObservation = new Proposition(PROPOSITION_NANE_IS_OBSERVATION, false);
		}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownTest() {}

		#endregion

		#region Test case methods

		const string TEST_STRING_MESSAGE = "Test value was true but {0} was returned";

		/// <summary>
		/// Verifies that we can correctly create a proposition.
		/// </summary>
		[Test()] public void CreatePropositionsTest()
		{
			Assert.IsTrue(IsInPatient.Name == PROPOSITION_NAME_IN_PATIENT);
			Assert.IsTrue(IsInPatient.Value);
			Assert.IsTrue(IsObservation.Name == PROPOSITION_NANE_IS_OBSERVATION);
			Assert.IsTrue(IsObservation.Value == false, string.Format(TEST_STRING_MESSAGE, IsObservation.Value));
		}
		
		/// <summary>
		/// Verifies that we can correctly evaluate a true proposition.
		/// </summary>
		[Test()] public void EvaluateTruePropositionTest()
		{
			System.Collections.Stack processStack = new System.Collections.Stack();
			RuleContext context = new RuleContext();
			context.AddElement(IsInPatient);

			IsInPatient.Evaluate(context, processStack);
			// The pushed value is a boxed bool, so the cast must be to bool.
			Assert.IsTrue((bool)processStack.Peek());
		}

		/// <summary>
		/// Verifies that we can correct evaluate a false proposition.
		/// </summary>
		[Test()] public void EvaluateFalsePropositionTest()
		{
			System.Collections.Stack processStack = new System.Collections.Stack();
			RuleContext context = new RuleContext();
			context.AddElement(IsObservation);

			IsObservation.Evaluate(context, processStack);
			Assert.IsFalse((bool)processStack.Peek());
		}

		/// <summary>
		/// If we try and evaluate a domain element that is not pressent in the rule context
		/// we should get back an exception.
		/// </summary>
		[Test()] 
		[ExpectedException(typeof(Quatalia.Framework.Rules.Exceptions.PropositionNotFoundException))]
		public void EvaluateNoPropositionFoundTest()
		{
			// The context is left empty. Evaluation looks the proposition up by name in the
			// context, so the expected PropositionNotFoundException is thrown.
			System.Collections.Stack processStack = new System.Collections.Stack();
			RuleContext context = new RuleContext();

			IsInPatient.Evaluate(context, processStack);
		}

		[Test]
		public void EvaluateNoPropositionFoundGivesItsNameTest()
		{
			try
			{
				IsInPatient.Evaluate(new RuleContext(), new System.Collections.Stack());
				Assert.Fail("Expected PropositionNotFoundException");
			}
			catch (Quatalia.Framework.Rules.Exceptions.PropositionNotFoundException e)
			{
				Assert.AreEqual(PROPOSITION_NAME_IN_PATIENT, e.Context["PropositionName"]);
			}
		}
		#endregion
	}
}
