using NUnit.Framework;
using System.Collections;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// OperatorTests
	/// </summary>
	[TestFixture]
	public class OperatorTests
	{
		#region Constructors and Destructors
		public OperatorTests(){}
		#endregion

		#region Test case setup method

		[SetUp] public void SetUpTest() {}

		#endregion

		#region Test case tear down method

		/// <summary>
		/// Tear down called after every test case method.
		/// </summary>
		[TearDown] public void TearDownTest() { }

		#endregion

		#region Test case methods

		const string AND_OPERATOR_NAME = "AND";
		const string OR_OPERATOR_NAME = "OR";

		/// <summary>
		/// Test the AND operator with TRUE - TRUE
		/// </summary>
		[Test()] public void AndOperatorTrueTrueTest()
		{
			// Operands are pushed first. The operator takes two values and pushes a single bool
			// result, which Peek reads.
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);
			processingStack.Push(true);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(AND_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}
		
		/// <summary>
		/// Test the AND operator in the case of FALSE - TRUE
		/// </summary>
		[Test()] public void AndOperatorFalseTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(false);
			processingStack.Push(true);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(AND_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the AND operator in the case of TRUE - FALSE
		/// </summary>
		[Test()] public void AndOperatorTrueFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);
			processingStack.Push(false);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(AND_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the AND operator in the case of FALSE - FALSE
		/// </summary>
		[Test()] public void AndOperatorFalseFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);
			processingStack.Push(false);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(AND_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the OR operator in the case of TRUE - TRUE
		/// </summary>
		[Test()] public void OrOperatorTrueTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);
			processingStack.Push(true);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(OR_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}
		
		/// <summary>
		/// Test the OR operator in the case of TRUE - FALSE
		/// </summary>
		[Test()] public void OrOperatorTrueFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);
			processingStack.Push(false);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(OR_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the OR operator in the case of FALSE - TRUE
		/// </summary>
		[Test()] public void OrOperatorFalseTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(false);
			processingStack.Push(true);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(OR_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the OR operator in the case of FALSE - FALSE
		/// </summary>
		[Test()] public void OrOperatorFalseFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(false);
			processingStack.Push(false);

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed(OR_OPERATOR_NAME);
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test NOT operator using a TRUE value.
		/// </summary>
		[Test()] public void NotOperatorTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(true);

			// NOT is unary: it takes the one value on the stack and pushes its negation.
			Operator op = Operator.OperatorNamed("NOT");
			op.Evaluate(new RuleContext(), processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test NOT operator using a FALSE value.
		/// </summary>
		[Test()] public void NotOperatorFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push(false);

			Operator op = Operator.OperatorNamed("NOT");
			op.Evaluate(new RuleContext(), processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the EqualTo operator with a matche value.
		/// </summary>
		[Test()] public void EqualToOperatorTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			// For the text operators the first push is the subject and the top of the stack is the
			// argument. For example, "Hello World" starts with "H".
			processingStack.Push("Hello World");
			processingStack.Push("Hello World");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("EQUALTO");
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the EqualTo operator in the case where the two values do not match.
		/// </summary>
		[Test()] public void EqualToOperatorFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			processingStack.Push("Bye World");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("EQUALTO");
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the StartsWith operator in the case where the two values match
		/// </summary>
		[Test()] public void StartsWithOperatorTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			processingStack.Push("H");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("STARTSWITH");
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the StartsWith operator in the case where the two values do not match.
		/// </summary>
		[Test()] public void StartsWithperatorFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			processingStack.Push("B");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("STARTSWITH");
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the EndsWith operator in the cass where the two values match.
		/// </summary>
		[Test()] public void EndsWithOperatorTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			// "Hello World" ends with "d", so the result is true. In the next test, "o" occurs in
			// the string but not at the end, so the result is false.
			processingStack.Push("d");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("ENDSWITH");
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the EndsWith operator in the case where the two values do not match.
		/// </summary>
		[Test()] public void EndsWithperatorFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			processingStack.Push("o");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("ENDSWITH");
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the Contains operator in the case where the two values match.
		/// </summary>
		[Test()] public void ContainsOperatorTrueTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			// A match may lie anywhere in the subject, including across the space.
			processingStack.Push("llo W");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("CONTAINS");
			op.Evaluate(context, processingStack);
			
			Assert.IsTrue((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test the Contains operator in the case where the two values to not match.
		/// </summary>
		[Test()] public void ContainsWithperatorFalseTest()
		{
			System.Collections.Stack processingStack = new System.Collections.Stack();
			processingStack.Push("Hello World");
			processingStack.Push("Bye");

			RuleContext context = new RuleContext();

			Operator op = Operator.OperatorNamed("CONTAINS");
			op.Evaluate(context, processingStack);
			
			Assert.IsFalse((bool)processingStack.Peek());
		}

		/// <summary>
		/// Test error handling on the operator from a not found element.
		/// </summary>
		[Test()] 
		[ExpectedException(typeof(InvalidOperatorNameException))]
		public void CreateInvalidOperatorNameException()
		{
			// An unknown name throws rather than returning null.
			RuleElement element = Operator.OperatorNamed("None");
		}

		#endregion
	}
}
