/*
 * Reports that a rule element asked the rule context for a proposition name it does not hold;
 * Proposition.Evaluate throws it when RuleContext.PropositionNamed returns null.
 */
using System;
using System.Security;

using Quatalia.Framework.Domain.Exceptions;


namespace Quatalia.Framework.Rules.Exceptions
{   
	///<summary>
	///PropositionNotFoundException
	///</summary>
	[Serializable]
	public class PropositionNotFoundException : EnterpriseException
	{        
		#region Constants       
        private const string DEFAULT_MESSAGE = "A proposition named {0} could not be found in the context.";
        private const string CONTEXT_PROPOSITION_NAME = "PropositionName";
		#endregion

		#region Private Fields

		private string i_PropositionName;       

		#endregion	

		#region Private Properties
		
        private string PropositionName 
        {		
			get { return i_PropositionName; }
			set { i_PropositionName = value; }
		}		

		#endregion

	    #region Constructors

	    /// <summary>
	    /// The default message formats the name into the template, so "Patient.IsInpatient" yields
	    /// "A proposition named Patient.IsInpatient could not be found in the context."
	    /// </summary>
	    public PropositionNotFoundException(string propositionName) 
            : this(propositionName, string.Format(DEFAULT_MESSAGE, propositionName))
        {}

        public PropositionNotFoundException(string propositionName, string message) : base(message)
        {
		    // The name is stored first so that the context item added next carries it under the
		    // key PropositionName.
		    PropositionName = propositionName;

            AddContextItem(CONTEXT_PROPOSITION_NAME, PropositionName);
        }
        #endregion		
    }
}
