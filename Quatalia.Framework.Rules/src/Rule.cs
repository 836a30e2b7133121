using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{	
	/// <summary>
	/// Rule represents a base class for domain rules to inherit from. 
	/// </summary>
	/// <remarks>
	/// At its simplest a rule consists of propositions placed and evaluated on the runtime rule stack. It is not 
	/// uncommon though for a rule to require multiple propositions be added to the stack.
	/// </remarks> 
	[Serializable]
	public abstract class Rule : AbstractRule

	{           
		/// <summary>
		/// Holds the rule's elements in postfix order: operands first, then the operator that
		/// consumes them.
		/// </summary>
		private ArrayList i_RuleElements;

		#region Public Methods        		

		public override Proposition Evaluate ( Hashtable data )
		{
		    return primEvaluate(CreateContextUsing(data));
		}  					

		public override void AddRule ( AbstractRule rule )
		{
			//a rule cannot have children
			return;
		}
		
		public override void RemoveRule ( AbstractRule rule )
		{
			//a rule cannot have children
			return;
		}

		#endregion        

		#region Public Properties

		//Shallow copy
		protected ArrayList RuleElements {			
			// Returns a copy, so callers and the evaluation loop can't change the stored list,
			// though the elements themselves are shared.
			get { return (ArrayList) PrimRuleElements.Clone(); }			
		}		

 		#endregion 

		#region Protected Methods

        /// <summary>
        /// Returns an empty context; subclasses must override this to supply the propositions the
        /// elements look up, or evaluation throws PropositionNotFoundException.
        /// </summary>
        protected override RuleContext CreateContextUsing ( Hashtable data )
        {
            return new RuleContext();
        }               

		protected void AddElement ( RuleElement element )
		{
			PrimRuleElements.Add(element);
		}	

		#endregion 

		#region Private Methods            

		/// <summary>
		/// Each evaluation gets a fresh stack, so results never leak between calls.
		/// </summary>
		private Proposition primEvaluate(RuleContext ruleContext)
		{		
            Stack evaluationStack = new Stack();

            foreach (RuleElement ruleElement in RuleElements)
            {
                ruleElement.Evaluate(ruleContext, evaluationStack);
            }

			// The top of the stack is the rule's result. With no elements the stack is empty and
			// Peek throws InvalidOperationException.
			return new Proposition(RuleName, (bool) evaluationStack.Peek());			
		}		

		#endregion 

		#region Private Properties

		private ArrayList PrimRuleElements {				
			get { return i_RuleElements; }
			set { i_RuleElements = value; }
		}	
		
		#endregion

        #region Constructors

		public Rule () : this (null)
		{}

        public Rule (string ruleName) : base(ruleName) 
        {
            // Created here so AddElement works in derived constructors, which run after this one.
            PrimRuleElements = new ArrayList();
        }

        #endregion
	}	
}
