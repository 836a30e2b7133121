using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{	
	///<summary>
	/// Variable serenves as an element of a rule execution.
	///</summary>
	/// <remarks>
	/// A variable is made up of a variable name and a string value.
	/// </remarks>
    [Serializable]
	public class Variable : RuleElement
	{        					
		#region Public Methods

		public override void Evaluate(RuleContext ruleContext, Stack ruleStack)
		{
		    // If the name is missing this is null, and the next line throws NullReferenceException
		    // rather than PropositionNotFoundException.
		    Variable variableFromContext = ruleContext.VariableNamed(Name);
		    // Pushes a string for the text operators (EQUALTO, STARTSWITH, ENDSWITH, CONTAINS); a
		    // variable reaching AND, OR or NOT fails with InvalidCastException.
		    ruleStack.Push(variableFromContext.Value);
		
		}	
		
		#endregion	
	    #region Public Properties

		public string Value {
			get { return i_Value; }
			set { i_Value = value; }
		}	

		#endregion

	    #region Private Fields

		private string i_Value;

	    #endregion

        #region Constructors

        public Variable (string name, string variableData)
        {
			Name = name;
            Value = variableData;
        }

		public Variable(string name)
		{
			Name = name;
		}

        #endregion	
    }
}
