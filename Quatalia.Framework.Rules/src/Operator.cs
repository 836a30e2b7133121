using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{
	///<summary>
	/// Operator is a base class providing common operations to clients.
	///</summary>
	/// <remarks>
	///  A rule is really composition of proposition, variables and operators. Rule engines rely on data 
	///  being pushed onto a runtime stack and evaluated there. Operators allow us to capitalize on the run 
	///  time stack evaluation and all of the math operations available to us in .NET.
	///</remarks>
	[Serializable]
	public class Operator : RuleElement
	{
		#region Constants		
		///<summary>
		///AND_OPERATOR_NAME
		///</summary>
		public const string AND_OPERATOR_NAME = "AND";
		
		///<summary>
		///NOT_OPERATOR_NAME
		///</summary>
		public const string NOT_OPERATOR_NAME = "NOT";

		///<summary>
		///OR_OPERATOR_NAME
		///</summary>
		public const string OR_OPERATOR_NAME = "OR";

		///<summary>
		///EQUALTO_OPERATOR_NAME
		///</summary>
		public const string EQUALTO_OPERATOR_NAME = "EQUALTO";

		///<summary>
		///STARTSWITH_OPERATOR_NAME
		///</summary>
		public const string STARTSWITH_OPERATOR_NAME = "STARTSWITH";

		///<summary>
		///ENDSWITH_OPERATOR_NAME
		///</summary>
		public const string ENDSWITH_OPERATOR_NAME = "ENDSWITH";

		///<summary>
		///CONTAINS_OPERATOR_NAME
		///</summary>
		public const string CONTAINS_OPERATOR_NAME = "CONTAINS";
	
        ///<summary>
        ///INVALID_OPERATOR_NAME
        ///</summary>
		private const string INVALID_OPERATOR_NAME = 
			"Operator {0} is an invalid operator name.";       

		#endregion

		#region Protected Fields

		/// <summary>
		/// Filled once by the static constructor. All rules share the same Operator
		/// instances.
		/// </summary>
		protected static Hashtable i_ListOfOperators;

		#endregion

		#region Public Methods
		
		///<summary>
		///Evaluate
		///</summary>
		public override void Evaluate(RuleContext context, Stack ruleStack)
		{
			// Calls the handler wired up in the static constructor. A new Operator() created
			// outside it has none, so calling this throws NullReferenceException.
			ApplyTo(ruleStack);
		}

		///<summary>
		///OperatorNamed
		///</summary>
		public static Operator OperatorNamed(string operatorName)
		{
			Operator retValue = 
				(Operator) ListOfOperators[operatorName];
			
			if (retValue == null)
			{
				throw new InvalidOperatorNameException(
					string.Format(INVALID_OPERATOR_NAME,
					operatorName));
			}
			else
			{
				return retValue;
			}
		}			
            

		#endregion

		#region Protected Properties

		///<summary>
		///ListOfOperators
		///</summary>
		protected static Hashtable ListOfOperators 
        {
			get { return i_ListOfOperators; }			
			set { i_ListOfOperators = value; }
		}	

		#endregion

		#region Private Methods
			
		private void AND(Stack ruleStack)
		{
			// The right operand is on top because it was pushed last. Fewer than two items on the
			// stack throws InvalidOperationException.
			bool RightOperand = (bool) ruleStack.Pop();
			bool LeftOperand = (bool) ruleStack.Pop();

			bool retValue = false;

			// Both operands are already evaluated, so there is no short-circuit; this yields true
			// only when both are true.
			if (RightOperand)
				retValue = LeftOperand;

			ruleStack.Push(retValue);
		}
		
		private void OR(Stack ruleStack)
		{
			bool RightOperand = (bool) ruleStack.Pop();
			bool LeftOperand = (bool) ruleStack.Pop();

			bool retValue = false;

			// Yields true when either operand is true.
			if (RightOperand == true)
				retValue = true;
			else
				retValue = LeftOperand;

			ruleStack.Push(retValue);
		}


		private void NOT(Stack ruleStack)
		{
			bool Operand = (bool) ruleStack.Pop();

			bool retValue = !Operand;

			ruleStack.Push(retValue);
		}		

		// The text operators pop the argument (top of the stack), then the subject.
		private void EQUALTO(Stack ruleStack)
		{
			string Argument = (string) ruleStack.Pop();
			string Subject = (string) ruleStack.Pop();

			ruleStack.Push(Subject == Argument);
		}

		private void STARTSWITH(Stack ruleStack)
		{
			string Argument = (string) ruleStack.Pop();
			string Subject = (string) ruleStack.Pop();

			ruleStack.Push(Subject.StartsWith(Argument));
		}

		private void ENDSWITH(Stack ruleStack)
		{
			string Argument = (string) ruleStack.Pop();
			string Subject = (string) ruleStack.Pop();

			ruleStack.Push(Subject.EndsWith(Argument));
		}

		private void CONTAINS(Stack ruleStack)
		{
			string Argument = (string) ruleStack.Pop();
			string Subject = (string) ruleStack.Pop();

			ruleStack.Push(Subject.Contains(Argument));
		}

		#endregion

		#region Operator Methods Setup (.NET requirement)

		/// <summary>
		/// Each delegate is bound to its own instance, so the single-argument event signature is
		/// all the operators need.
		/// </summary>
		static Operator()
		{
			//Initialize the operators and evaluator methods
			Operator AND = new Operator();
			AND.ApplyTo += new OperatorDelegate(AND.AND);
			AND.Name = AND_OPERATOR_NAME;

			Operator OR = new Operator();
			OR.ApplyTo += new OperatorDelegate(OR.OR);
			OR.Name = OR_OPERATOR_NAME;

			Operator NOT = new Operator();
			NOT.ApplyTo += new OperatorDelegate(NOT.NOT);
			NOT.Name = NOT_OPERATOR_NAME;

			Operator EQUALTO = new Operator();
			EQUALTO.ApplyTo += new OperatorDelegate(EQUALTO.EQUALTO);
			EQUALTO.Name = EQUALTO_OPERATOR_NAME;

			Operator STARTSWITH = new Operator();
			STARTSWITH.ApplyTo += new OperatorDelegate(STARTSWITH.STARTSWITH);
			STARTSWITH.Name = STARTSWITH_OPERATOR_NAME;

			Operator ENDSWITH = new Operator();
			ENDSWITH.ApplyTo += new OperatorDelegate(ENDSWITH.ENDSWITH);
			ENDSWITH.Name = ENDSWITH_OPERATOR_NAME;

			Operator CONTAINS = new Operator();
			CONTAINS.ApplyTo += new OperatorDelegate(CONTAINS.CONTAINS);
			CONTAINS.Name = CONTAINS_OPERATOR_NAME;

			//Make the operators available for add/look-up
			Hashtable ListOfOperators = new Hashtable();
			ListOfOperators.Add(AND_OPERATOR_NAME, AND);
			ListOfOperators.Add(OR_OPERATOR_NAME, OR);
			ListOfOperators.Add(NOT_OPERATOR_NAME, NOT);
			ListOfOperators.Add(EQUALTO_OPERATOR_NAME, EQUALTO);
			ListOfOperators.Add(STARTSWITH_OPERATOR_NAME, STARTSWITH);
			ListOfOperators.Add(ENDSWITH_OPERATOR_NAME, ENDSWITH);
			ListOfOperators.Add(CONTAINS_OPERATOR_NAME, CONTAINS);

			Operator.ListOfOperators = ListOfOperators;			
		}

		///<summary>
		///Operator Delegate
		///</summary>
		 public delegate void OperatorDelegate(Stack ruleStack);

		public event OperatorDelegate ApplyTo;
		#endregion
	}
}
