using System;
using System.Collections;
using System.Data;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// RuleSet is an aggregation of domain rules that are evaluated as a set.
	///</summary>
	/// <remarks>
	/// Rule sets are implemented as part of the composition pattern. A rule set might have several 
	/// rules as part of its set. In the case of a rule set that is evaluated as an AND, it means
	/// the rules for the set would all need to evaluate to true in order for the overall rule set to 
	/// evaluate as true. In the case of a rule set that is evaluated as an OR, it means that any 
	/// single rule could return as true but the overall evaluation would be true.  
	///</remarks>
	[Serializable]
	public class RuleSet : AbstractRule
	{           		
		private ArrayList i_Rules;	

		#region Public Methods

		/// <summary>
		/// Returns only the last child's proposition, so earlier results are discarded rather than
		/// combined with AND or OR. An empty set returns null.
		/// </summary>
		public override Proposition Evaluate ( Hashtable data )
		{			 
            // The context built here is discarded; each child builds its own context from the
            // data.
            CreateContextUsing(data);

            Proposition retValue = null;

            //Elimimates the 'use not assigned' compiler error   
            foreach (AbstractRule rule in Rules)
            {
                // Every child is evaluated in insertion order, so side effects of activity rules
                // all run, even when an earlier result was false.
                retValue = rule.Evaluate(data);
            }

            return retValue;
        }

		public override void AddRule ( AbstractRule rule )
		{
			PrimRules.Add(rule);
		}

		public virtual void AddRule ( ArrayList rules )
		{
			// Adds the list's items in order. Duplicates are allowed and would be evaluated twice.
			PrimRules.AddRange(rules);
		}
		
		public override void RemoveRule ( AbstractRule rule )
		{
			// Removes only the first matching occurrence; an absent rule is ignored.
			PrimRules.Remove(rule);
		}			

		public virtual void ClearRules ()
		{
			PrimRules.Clear();
		}	

		#endregion        

		#region Public Properties
        
        /// <summary>
        /// Returns a copy, so callers can't change the set through it, and the loop over it isn't
        /// affected by changes made during evaluation.
        /// </summary>
        public ArrayList Rules 
        {		
			//Shallow copy of the rules
			get { return (ArrayList) PrimRules.Clone(); }
		}	

 		#endregion    

		#region Protected Methods

        protected override RuleContext CreateContextUsing ( Hashtable data )
        {
            return new RuleContext();
        }                

		#endregion

		#region Private Properties
		
        private ArrayList PrimRules 
        {		
			get { return i_Rules; }				
			set { i_Rules = value; }
		}		        		        

		#endregion

        #region Constructors

		public RuleSet () : this (null)
		{}

        public RuleSet (string ruleName) : base(ruleName) 
        {
            PrimRules = new ArrayList();
        }

        #endregion
    }
}
