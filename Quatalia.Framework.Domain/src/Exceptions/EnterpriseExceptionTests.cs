using System;
using System.Collections;
using System.Reflection;
using System.Security.Principal;
using System.Threading;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Exceptions
{
	/// <summary>
	/// 	<para>
	/// Functional and Unit tests for the <c>EnterpriseException</c> class.
	/// </para>
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// <c>Severity</c> values include:
	/// </para>
	/// 	<list type="bullet">
	/// 		<item>
	///             Low - Easy to recover from and not significant if recovery
	/// was not possible.
	/// </item>
	/// 		<item>
	///             Medium - Typically requires some effort to recover from however
	/// will not necessarily cause any immediate issues if recovery was not
	/// possible.
	/// </item>
	/// 		<item>
	///             Critical - Difficuilt to recover from and application will
	/// be immediately compromised if recovery is not possible.
	/// </item>
	/// 		<item>
	///             Catastrophic - Typically results in termination of the application.
	/// </item>
	/// 		<item>
	///             ConfigurationError - Use only when catching a ConfigurationException.
	/// </item>
	/// 	</list>
	/// </remarks>
	/// <example>
	/// <code>
	/// public void FunctionalExample()
	/// {
	///     EnterpriseException exception = new EnterpriseException(
	///         "Details", Severity.Critical);
	///     
	///     exception.AddContextItem("ValueDescription", "Value");
	///     
	///     throw exception;
	/// }
	/// </code>
	/// </example>
	[TestFixture]
	public class EnterpriseExceptionTests
	{
		#region Constants

		private const string CONTEXT_KEY1 = "Key1";
		private const string CONTEXT_VALUE1 = "Value1";

		private const string CONTEXT_KEY2 = "Key2";
		private const string CONTEXT_VALUE2 = "Value2";

		#endregion

		#region Accessors

		/// <summary>
		/// 	<para>
		/// Contextual information to add to the <c>EnterpriseExceptin</c>
		/// instance that is created for testing purposes.
		/// </para>
		/// </summary>
		public Hashtable TestContext
		{
			get
			{
				return i_TestContext;
			}
			set
			{
				i_TestContext = value;
			}
		}

		#endregion

		#region Set up and tear down

		[SetUp]
		public void SetUpEnterpriseExceptionTests()
		{
			// A new table per test keeps keys added inside one test, such as the empty-string key
			// in TestConstructorsWithContext, from leaking into the next.
			TestContext = new Hashtable();

			// # Add contextual information that will be used in several tests

			TestContext.Add(CONTEXT_KEY1, CONTEXT_VALUE1);
			TestContext.Add(CONTEXT_KEY2, CONTEXT_VALUE2);
		}

		[TearDown]
		public void TearDownEnterpriseExceptionTests()
		{
			TestContext.Clear();
			// Null the table only after clearing it, so a test that keeps a reference sees an
			// empty table rather than the previous test's pairs.
			TestContext = null;
		}

		#endregion

		#region Test methods tests

		/// <summary>
		/// <para>
		/// Verify that exceptions constructed use default constructors
		/// have appropriate defaults.
		/// </para>
		/// </summary>
		[Test]
		public void TestDefaultConstructors()
		{
			EnterpriseException exception = new EnterpriseException();

			Assert.AreEqual(Severity.Low, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);

			// # Now verify same capability of using details only constructor

			exception = new EnterpriseException(string.Empty);

			Assert.AreEqual(Severity.Low, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);
		}

		/// <summary>
		/// <para>
		/// Verify constructors that accept a severity argument.
		/// </para>
		/// </summary>
		[Test]
		public void TestConstructorsWithSeverity()
		{
			EnterpriseException exception = new EnterpriseException(
				string.Empty, Severity.Medium);

			Assert.AreEqual(Severity.Medium, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);

			// # Now the details, severity and null context constructor

			exception = new EnterpriseException(
				string.Empty, Severity.Medium, null);

			Assert.AreEqual(Severity.Medium, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);
		}

		/// <summary>
		/// 	<para>
		/// Verify constructors that accept a severity and 
		/// context arguments.
		/// </para>
		/// </summary>
		[Test]
		public void TestConstructorsWithContext()
		{
			EnterpriseException exception = new EnterpriseException(
				string.Empty, Severity.Medium, TestContext);

			Assert.AreEqual(Severity.Medium, exception.Severity);
			Assert.IsNotNull(exception.Context);
			// Both pairs from set up carry non-null values, so every entry is expected to be
			// copied.
			Assert.AreEqual(TestContext.Count, exception.Context.Count);

			// # Now repeat the same test but using null values in the
			// # Context - be sure that they are not added to the new
			// # exception being tested

			TestContext.Add(string.Empty, null);
			exception = new EnterpriseException(
				string.Empty, Severity.Medium, TestContext);

			Assert.AreEqual(Severity.Medium, exception.Severity);
			Assert.IsNotNull(exception.Context);
			// Only the entry with a null value is dropped, so the expected count is one less than
			// the source table, 3 - 1 = 2.
			Assert.AreEqual(TestContext.Count - 1, exception.Context.Count);
		}

		/// <summary>
		/// 	<para>
		/// Verify constructors that accept inner exception argument.
		/// </para>
		/// </summary>
		[Test]
		public void TestConstructorsWithInnerException()
		{
			EnterpriseException exception = new EnterpriseException(
				string.Empty, new ApplicationException());

			Assert.AreEqual(Severity.Low, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);

			exception.AddContextItem(CONTEXT_KEY1, CONTEXT_VALUE1);

			// # Now that context exists on the inner exception, test that this
			// # context will be transferred to the new enterprise exception

			EnterpriseException newException = new EnterpriseException(
				string.Empty, exception);

			Assert.AreEqual(Severity.Low, newException.Severity);
			Assert.IsNotNull(newException.Context);
			// Context from an inner EnterpriseException is carried over to the wrapping instance,
			// so the counts match.
			Assert.AreEqual(exception.Context.Count, newException.Context.Count);

			// # Now repeat some of the same test and verify that the severity
			// # of the inner exception instances is honored

			exception = new EnterpriseException(
				string.Empty, Severity.Catastrophic);
			newException = new EnterpriseException(
				string.Empty, exception, Severity.Medium);

			// The inner severity Catastrophic wins over the Medium passed in, so the higher
			// severity is the one kept.
			Assert.AreEqual(Severity.Catastrophic, newException.Severity);
			Assert.IsNotNull(newException.Context);
			Assert.AreEqual(0, newException.Context.Count);

			exception = new EnterpriseException(string.Empty, Severity.Low);
			newException = new EnterpriseException(
				string.Empty, exception, Severity.Medium);

			// With a Low inner severity the Medium argument is kept, so the result is the higher
			// of the two values.
			Assert.AreEqual(Severity.Medium, newException.Severity);
			Assert.IsNotNull(newException.Context);
			Assert.AreEqual(0, newException.Context.Count);
		}

		/// <summary>
		/// 	<para>
		/// Verify the methods that control the adding and removing
		/// of contextual information.
		/// </para>
		/// </summary>
		[Test]
		public void TestAddingAndRemovingContext()
		{
			EnterpriseException exception = new EnterpriseException(
				string.Empty, new ApplicationException());

			Assert.AreEqual(Severity.Low, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);

			// # Now add some context and be sure the count of the collection
			// # increments accordingly

			exception.AddContextItem(CONTEXT_KEY1, CONTEXT_VALUE1);
			Assert.AreEqual(1, exception.Context.Count);

			// Adding straight to the Context property does not change the count, so new items must
			// go through AddContextItem.
			exception.Context.Add(CONTEXT_KEY2, CONTEXT_VALUE2);
			Assert.AreEqual(1, exception.Context.Count);

			exception.AddContextItem(
				new DictionaryEntry(CONTEXT_KEY2, CONTEXT_VALUE2));
			Assert.AreEqual(2, exception.Context.Count);

			// # Now remove a value that is not a valid key - accidentally
			// # or by some other means - no error will occur so we must be
			// # sure that the count remains unchanged

			exception.Context.Remove(CONTEXT_KEY1);
			// Removing through the Context property leaves the count at 2, so removal must go
			// through RemoveContextItem.
			Assert.AreEqual(2, exception.Context.Count);

			// # Now remove 2 valid keys and be sure that the count reaches 0;
			// # but also verify nothing crashes when an invalid key is
			// # passed to the RemoveContextItem method

			exception.RemoveContextItem(CONTEXT_KEY2);
			Assert.AreEqual(1, exception.Context.Count);

			exception.RemoveContextItem(CONTEXT_KEY1);
			Assert.AreEqual(0, exception.Context.Count);

			// Removing a key that is already gone must not throw and must leave the count at zero.
			exception.RemoveContextItem(CONTEXT_KEY1);
			Assert.AreEqual(0, exception.Context.Count);
		}

		/// <summary>
		/// 	<para>
		/// Verify the the AddContextItem method ignores unspecified
		/// inputs (keys).
		/// </para>
		/// </summary>
		[Test]
		public void TestAddingInvalidContext()
		{
			EnterpriseException exception = new EnterpriseException(
				string.Empty, new ApplicationException());

			Assert.AreEqual(Severity.Low, exception.Severity);
			Assert.IsNotNull(exception.Context);
			Assert.AreEqual(0, exception.Context.Count);

			// # Add a null key value and be sure nothing is added

			exception.AddContextItem(null, (String) null);
			// A null key is ignored rather than raising an exception.
			Assert.AreEqual(0, exception.Context.Count);

			// # Add an empty string key value (valid) and a null value - still
			// # nothing should be added

			exception.AddContextItem(string.Empty, null);
			// An empty key is allowed, but a null value still keeps the pair out.
			Assert.AreEqual(0, exception.Context.Count);

			// # Finally do the reverse - nothing should be added again

			exception.AddContextItem(null, string.Empty);
			Assert.AreEqual(0, exception.Context.Count);

			// # Add a DictionaryEntry with null values to make sure nothing
			// # is added

			exception.AddContextItem(new DictionaryEntry(string.Empty, null));
			// The DictionaryEntry overload applies the same null value rule as the key and value
			// overload.
			Assert.AreEqual(0, exception.Context.Count);
		}

		/// <summary>
		/// 	<para>
		/// Verify that the constructors automatically add some defualt
		/// information about the runtime environment to aide in
		/// troubleshooting and debugging.
		/// </para>
		/// </summary>
		[Test]
		public void TestRuntimeAttributes()
		{
			EnterpriseException exception = new EnterpriseException(CONTEXT_KEY1);

			// Identity, domain and machine values are captured during construction, so they must
			// match the current process and thread.
			Assert.AreEqual(WindowsIdentity.GetCurrent().Name, exception.WindowsIdentity);
			Assert.AreEqual(Thread.CurrentPrincipal.Identity.Name, exception.ThreadIdentity);

			Assert.AreEqual(AppDomain.CurrentDomain.FriendlyName, exception.AppDomainName);
			Assert.AreEqual(Environment.MachineName, exception.Server);

			// # In order to determine the name of the assembly, the instance
			// # must be thrown

			Assert.AreEqual(string.Empty, exception.AssemblyName);

			// The assembly name stays empty until the instance has been thrown; it is read inside
			// the catch block, where it is expected to match the executing test assembly.
			try
			{
				throw exception;
			}
			catch
			{
				exception.AssemblyName = exception.DetermineAssemblyName();
				Assert.AreEqual(Assembly.GetExecutingAssembly().ToString(),
					exception.AssemblyName);
			}
		}

		#endregion

		#region Instance members

		private Hashtable i_TestContext = null;

		#endregion
	}
}
