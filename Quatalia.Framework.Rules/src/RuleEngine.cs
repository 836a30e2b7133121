using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{	
	///<summary>
    /// The RuleEngine is capable of executing a rule or rule set with the 
	/// provided domain model.
	///</summary>
	/// <remarks>
	/// The RuleEngine isnt much on its own but is the foundation that allows a consumer to execute
	/// a rule with the provided domain model. Normally a client application would create a rule set or 
	/// rule from configuration data. When the client is done building the rule it would then ask the
	/// rule engine to execute it with the domain model or set of data the rule should be applied to for 
	/// evaluation.        
	///</remarks>
	[Serializable]
	public class RuleEngine
	{           		
		#region Private Fields

		private Hashtable i_RuleLikeThings;	

		#endregion

		#region Public Methods

		/// <summary>
		/// A name that isn't registered gives null here, and Evaluate then throws
		/// NullReferenceException. The resulting proposition is discarded, so the only effects of
		/// this call are activities.
		/// </summary>
		public void RunOn (Hashtable data, string ruleName)
		{
		    //Rules or rule sets regardless of type are structured like composites meaning
		    // they are containers that all should respond to the evaluate method. They
		    // take the domain model data to apply the rules to.
		    // Each composite rule is responsible for determining how it should be
		    // executed and what to return.

		    AbstractRule notARule = RuleLikeThings[ruleName] as AbstractRule;		    
		    notARule.Evaluate(data);
		}

		public void AddRule(AbstractRule rule)
		{
			// The key is ToString(), which defaults to the type's full name rather than RuleName,
			// and that is the key RunOn expects. Two rules of the same type throw
			// ArgumentException from Hashtable.Add.
			RuleLikeThings.Add(rule.ToString(), rule);
		}

		public void RemoveRule(AbstractRule rule)
		{
			// Uses the same ToString() key as AddRule. Removing an absent key is a no-op.
			RuleLikeThings.Remove(rule.ToString());
		}
		#endregion        
        
		#region Private Properties

        private Hashtable RuleLikeThings 
        {		
			get { return i_RuleLikeThings; }
			set { i_RuleLikeThings = value; }
		}	

		#endregion

		#region Constructors

		public RuleEngine ()
		{
		    RuleLikeThings = new Hashtable();
		}

		#endregion

	}	
}
