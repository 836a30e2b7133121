/*
 * Holds the propositions and variables a rule evaluates against: a rule's CreateContextUsing fills
 * it through AddElement, and each Proposition or Variable element then looks up its own name here
 * while pushing values onto the rule stack.
 */
using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{    
	///<summary>
	/// Represents a container for domain rule propositions and variables.
	///</summary> 
	/// <remarks>
	/// The rule context is the environment in which a rule or a rule set can be evaluated.
	///</remarks>
	[Serializable]
	public class RuleContext
	{           		
		#region Private Fields

		private ArrayList i_ContextElements;	

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns null when no element has the name, which Proposition.Evaluate turns into
		/// PropositionNotFoundException; if the first match is a Variable, the cast throws
		/// InvalidCastException.
		/// </summary>
		public Proposition PropositionNamed(string elementName)
		{                                    
            return (Proposition)ElementNamed(elementName);         
		}

		public Variable VariableNamed(string elementName)
		{                                    
			return (Variable)ElementNamed(elementName);			                     
		}

		public void AddElement(RuleElement element)
		{                      		            
            primContextElements.Add(element);
		}

		#endregion        
        
		#region Public Properties

        public ArrayList ContextElements
        { 
            get { return ArrayList.ReadOnly(primContextElements); }
        }

		#endregion   

		#region Private Methods

		/// <summary>
		/// Scans in insertion order and returns the first element with an equal name, so a later
		/// element with a duplicate name is never found.
		/// </summary>
		private RuleElement ElementNamed(string name)
		{		
			foreach (RuleElement element in primContextElements)
			{
				if (element.Name == name)
				{
					return element;
				}
			}

			return null;
		}	             

		#endregion    
        
		#region Private Properties

        private ArrayList primContextElements
        {		
			get { return i_ContextElements; }
			set { i_ContextElements = value; }
		}        
		#endregion

        #region Constructors

        public RuleContext()
        {
            primContextElements = new ArrayList();
        }
        #endregion

    }	
}
