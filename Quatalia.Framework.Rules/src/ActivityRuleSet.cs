using System;
using System.Collections;
using System.Data;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// ActivityRuleSet represents a set of domain rules that are evaluated as a group and have conditional
	/// business logic attached.
	///</summary>
	/// <remarks>
	/// Much like the rule set it represents an aggregation of domain rules that are to be evaluated as a set. The 
	/// main difference with an activity rule set is that it has program logic attached to it with its 
	/// AbstractActivityRuleSet.Activity method. The program logic or activity will only execute if the rule set is 
	/// evaluated as true.
	/// </remarks>
	[Serializable]
	public abstract class ActivityRuleSet : RuleSet
	{           		
		private ArrayList i_RuleElements;			       

		#region Public Methods

		/// <summary>
		/// Children are evaluated first, and their propositions become the context for this set's
		/// own elements.
		/// </summary>
		public override Proposition Evaluate ( Hashtable data )
		{						
            // create a rule context to fold the output of individual domain rules into. 

            RuleContext context = CreateContextUsing(data);

            // iterate over the rule set executing each of the rules with the provided domain model 
            // then folding the propositions into the rule context to be re-used when the rule set 
            // itself is evaluated. This allows us to keep all of the rule context from the
            // aggregate being added to the rule elements in order that the parent set should
            // be evaluated.

            foreach (Rule rule in Rules)
            {
                // Each child must be a Rule; any other AbstractRule in the set causes an
                // InvalidCastException in this loop. A child's activity runs during its own
                // evaluation, whatever this set's result is.
                Proposition proposition = rule.Evaluate(data);
                // The lookup returns the first match, so if two children share a name, only the
                // first one's result is ever read.
                context.AddElement(proposition);
            }		 	
                  
            //Evaluate the rule elements with the provided context that has been folded
            //with the propositions of the aggregate rules. In this way we evaluate the
            //current rule set using the rule context of all other rules.

            Proposition ruleSetProposition = PrimEvaluate(context);

            // The activity fires only when this set's own expression holds, not merely when
            // children hold.
            if (ruleSetProposition.Value == true)
            {
                Activity(data); // Subclasses have the notion of performing an operation based
                                // on whether the rule set is valid or not.
            }

            return(ruleSetProposition);                        			
        }

		#endregion        

		#region Protected Methods

        protected override RuleContext CreateContextUsing ( Hashtable data )
        {
			return new RuleContext();			
        }

		protected abstract void Activity(Hashtable ruleData);

		protected abstract void CreateRuleElements();

		protected void AddElement(RuleElement element)
		{
			PrimRuleElements.Add(element);
		}	

		#endregion 

		#region Private Methods            

		/// <summary>
		/// Unlike Rule, an empty stack yields false instead of throwing, so a set with no elements
		/// never fires its activity.
		/// </summary>
		private Proposition PrimEvaluate(RuleContext context)
		{		
			Proposition retValue = null;

			
			Stack ruleStack = new Stack();
			foreach (RuleElement ruleElement in PrimRuleElements)
			{
				ruleElement.Evaluate(context, ruleStack);
			}

			if (ruleStack.Count == 0)
			{
				retValue = new Proposition(RuleName, false);
			}
			else
			{
				retValue = new Proposition(RuleName, (bool) ruleStack.Peek());
			}
			
			return retValue;			
		}		

		#endregion 

		#region Protected Properties

		//Shallow copy
		protected ArrayList RuleElements 
        {			
			get { return (ArrayList) PrimRuleElements.Clone(); }							
		}		

 		#endregion 

		#region Private Properties
		
        private ArrayList PrimRuleElements 
        {		
			get { return i_RuleElements; }
			set { i_RuleElements = value; }
		}		

        #endregion

        #region Constructors

		public ActivityRuleSet () : this (null)
		{}

        public ActivityRuleSet (string ruleName) : base(ruleName) 
        {
		    // Must be assigned before CreateRuleElements, because the override calls AddElement,
		    // which writes to this list.
		    PrimRuleElements = new ArrayList();
			// Runs from the base constructor, before the derived constructor body, so the override
			// must not rely on derived state.
			CreateRuleElements();            
        }

        #endregion
    }
}
