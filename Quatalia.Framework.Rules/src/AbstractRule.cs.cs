using System;
using System.Collections;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Rules
{   
	///<summary>
	/// Abstract base for domain.Rule, domain.RuleSet, and domain.ActivityRuleSet.
	///</summary>  
	/// <remarks>
	/// AbstractRule define the basic operations a client class can perform when working 
	/// with rules, rule sets, and activity rule sets. A rule or activity rule set,
	/// because they are composites, can contain other rules. If we didn't encapsulate the rule
	/// aggregation behavior in an abstract base we would have to do so in all classes
	/// wanting to take advantage of rule composition. This way, it is defined once.
	/// </remarks>
	[Serializable]
	public abstract class AbstractRule {

        #region Exception Text

        /// <summary>
        /// The {0} placeholder is filled with the missing key when CheckContextDataFor builds its
        /// message.
        /// </summary>
        protected const string EXCEPTION_OBJECT_NOT_IN_CONTEXT =
            "The object with key {0} was not found in the Context";

        #endregion

        /// <summary>
        /// Null until RuleName is first read, or set by the constructor to the supplied name.
        /// </summary>
        private string i_RuleName;     
									
		///<summary> 
		/// Evaluates the rule when applied to the provided context and returns a new proposition.
		///</summary>
		/// <remarks>
		/// Rule name will be the rule name property of this AbstractRule. If the rule proposition result
		/// is true it means that every operand on the stack evaluated to true. This method will either evaluate the rule
		/// or delegate and return the evaluated proposition or Null.
		/// </remarks>
		///<return>Proposition with the rule name and indication of whether the rule evaluated to true or false.</return>
		public abstract Proposition Evaluate ( Hashtable data );    	    

		///<summary>
		/// Adds the provided rule to the rules or rule set. Does nothing if a rule cannot have rules added to it.
		///</summary>
		///<param name="rule">
		/// A rule to be added to the rule or rule set. 
		///</param>
		public abstract void AddRule ( AbstractRule rule );	
		
		///<summary>
		/// Removes the provided rule from the member rules or rule sub-sets of the invoking rule or rule set.
		///</summary>
		///<param name="rule">
		/// A rule to be removed to the rule or rule set. 
		///</param>
		public abstract void RemoveRule ( AbstractRule rule );
		
		///<summary>
		/// Prepares a context for the evaluation of the rule or set of rules.
		/// Every rule and rule set should have a context in which it can operate.
		/// </summary>
		///<return>
		/// A RuleContext that includes the propositions or variables being applied.
		///</return>
		protected abstract RuleContext CreateContextUsing ( Hashtable data );        		
                
        /// <summary>
        /// Falls back to the runtime type's full name when no name was given, and caches it, so
        /// unnamed instances of one class share a name.
        /// </summary>
        protected string RuleName
        {
            get 
            {
                if (i_RuleName == null)
                {
                    i_RuleName = GetType().ToString();
                }
                return i_RuleName;
            }
        }

        /// <summary>
        /// A key that is absent and a key mapped to null both throw, because Hashtable returns null
        /// for a missing key.
        /// </summary>
        protected void CheckContextDataFor(Hashtable data, string key)
        {
            if (data[key] == null)
            {
                string exceptionMessage = string.Format(EXCEPTION_OBJECT_NOT_IN_CONTEXT, key);
                // The message names the missing key and the exception carries ERROR severity.
                throw new ObjectNotFoundException(exceptionMessage, Severity.ERROR);
            }
        }

        #region Constructors

		/// <summary>
		/// Chains to the named constructor with null, so the name comes from the type on first
		/// read.
		/// </summary>
		public AbstractRule () : this (null)
		{}

        public AbstractRule (string ruleName) 
        {
            i_RuleName = ruleName;
        }

        #endregion
	}
}
