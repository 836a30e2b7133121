using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// Serializable abstract base for any elements that might be part of the rule execution context.
	///</summary>
	/// <remarks>
	/// Rule power comes from element composition. A rule might consist of variable, propositions, and operators.
	/// </remarks>
    [Serializable]
	public abstract class RuleElement 
	{
	    #region Public Properties

		/// <summary>
		/// Both propositions and variables are looked up in a RuleContext by this name, with an
		/// exact, case-sensitive match.
		/// </summary>
		public string Name 
        {
			get { return i_Name; }
			set { i_Name = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Implementations push results onto the stack or pop operands from it. Elements are run in
		/// order, so the list must be in postfix order.
		/// </summary>
		public abstract void Evaluate ( RuleContext context, Stack ruleStack );

		#endregion

		#region Private Fields

		private string i_Name;

		#endregion
	}
}
