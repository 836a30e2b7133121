using System;
using System.Collections;
using System.Data;

namespace Quatalia.Framework.Rules
{	
	/// <summary>
	/// Rule represents a base class for domain rules to inherit from. 
	/// </summary>
	/// <remarks>
	///  ActivityRule is used to model domain rules that are evaluated but also have conditional program logic
	///  attached to the rule. In other words, if the rule evaluates to true, then the program logic in the 
	///  Activity method will execute. A rule does not have children or share aggregate behaviors. 
	/// </remarks> 
	[Serializable]
	public abstract class ActivityRule : Rule
	{           		
		#region Public Methods

		public override Proposition Evaluate ( Hashtable data )
		{
		    // The activity runs only after the base evaluation has finished and returned true; a
		    // false result returns without side effects.
		    Proposition proposition = base.Evaluate(data);

		    if (proposition.Value)
		    {
		        Activity(data);
		    }

            return proposition;		
		}

		#endregion	        		       

		#region Abstract Protected Methods

		protected abstract void Activity ( Hashtable ruleData );

		protected abstract void CreateRuleElements();

		#endregion        

        #region Constructors

		public ActivityRule () : this (null)
		{}

		public ActivityRule (string ruleName) : base(ruleName)
        {
			// Called from the base constructor, so the override runs before the derived class's
			// own constructor body and field initializers. It must not depend on state they set.
			CreateRuleElements();
        }

        #endregion
	}
}
