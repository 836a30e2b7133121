using System;
using System.Collections;

using Quatalia.Framework.Rules.Exceptions;

namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// Propostion serenves as an element of a rule execution.
	///</summary>
	/// <remarks>
	/// A propostion is made up of a approach variable that is assumed to be true or false and a boolean value.
	/// </remarks>    
    [Serializable]
	public class Proposition : RuleElement
	{        		
		#region Public Methods

		public override void Evaluate(RuleContext ruleContext, Stack ruleStack)
		{
            // Looks up the value by name at evaluation time; the Value set on this element is
            // ignored here.
            Proposition propositionFromContext = ruleContext.PropositionNamed(Name);

            // A name missing from the context is an error rather than a default false.
            if (propositionFromContext == null)
            {
                throw new PropositionNotFoundException(Name);
            }

		    // Pushes a boxed bool, which the operators and the evaluators cast back.
		    ruleStack.Push(propositionFromContext.Value);
		}	
		
		#endregion	
	    #region Public Properties

		public bool Value {
			get { return i_Value; }
			set { i_Value = value; }
		}	

		#endregion

	    #region Private Fields

		private bool i_Value;

	    #endregion

        #region Constructors

		public Proposition(string name, bool value)
		{
			Name = name;
            Value = value;
		}

		/// <summary>
		/// Value stays false. Used for rule elements whose value is looked up from the context.
		/// </summary>
		public Proposition(string name)
		{
			Name = name;
		}

        #endregion	
    }
}
