/*
 * A fixed Rule that tests Patient.IsInpatient AND Patient.IsObservation against hard-coded truth
 * values rather than the supplied data table. The constructor lists the elements in postfix order.
 * Rule.Evaluate then builds the context through the override below, pushes each proposition's
 * value from that context, applies AND, and returns the top of the stack.
 */
using System;
using System.Collections;
using System.Data;


namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// Provides a rule that fails because patient is an observation outpatient patient.
	///</summary>
    [Serializable]
	public class TestRuleTwoTests : Rule
	{        
		#region Constants

        private const string RULE_NAME = "CaseManagerAssignmentRule";

        private const string PROPOSITION_NAME_PATIENT_IS_INPATIENT = 
            "Patient.IsInpatient";

        private const string PROPOSITION_NAME_PATIENT_IS_OBSERVATION = 
            "Patient.IsObservation";    

        private const string AND_OPERATOR_NAME = "AND";      

		private const string VARIABLE_NAME_PATIENT_AGE = "Patient.Age";

		private const string PATIENT_AGE = "23";

		private const string VARIABLE_NAME_VALID_AGE = "ValidAge";

		private const string VARIABLE_VALID_AGE_VALUE = "23";

		#endregion     
        
        #region Overridden Methods
	    protected override RuleContext CreateContextUsing ( Hashtable data )
	    {	
            RuleContext context = base.CreateContextUsing(data);

            // Despite the variable name, this holds IsInpatient = true; the next one holds
            // IsObservation = false.
            Proposition isObservation =
                new Proposition(PROPOSITION_NAME_PATIENT_IS_INPATIENT, true);
            context.AddElement(isObservation);

            Proposition isInpatient =
                new Proposition(PROPOSITION_NAME_PATIENT_IS_OBSERVATION, false);
            context.AddElement(isInpatient);            

            return context;
	    }
        #endregion

        #region Private Methods

        private void CreateRuleElements()
        {
            Proposition isInpatient =
                new Proposition(PROPOSITION_NAME_PATIENT_IS_INPATIENT);
            AddElement(isInpatient);

            Proposition isObservation =
                new Proposition(PROPOSITION_NAME_PATIENT_IS_OBSERVATION);
            AddElement(isObservation);

            // AND pops IsObservation (false), then IsInpatient (true), and pushes false, so every
            // evaluation yields false.
            AddElement(Operator.OperatorNamed(AND_OPERATOR_NAME));
        }
	    #endregion
        #region Constructors

		/// <summary>
		/// With no name passed, RuleName falls back to GetType().ToString(), which gives
		/// Quatalia.Framework.Rules.TestRuleTwoTests.
		/// </summary>
		public TestRuleTwoTests () : this (null)
		{}

        public TestRuleTwoTests (string ruleName) : base(ruleName)
        {
            CreateRuleElements();
        }

        #endregion

    }
}
