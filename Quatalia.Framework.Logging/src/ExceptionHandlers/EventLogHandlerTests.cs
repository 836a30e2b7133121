namespace Quatalia.Framework.Logging.ExceptionHandlers
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using Quatalia.Framework.Domain.Exceptions;
	using Quatalia.Framework.Logging.Configuration;
	using NUnit.Framework;

	/// <summary>
	/// Implements tests of the EventLogHandler. 
	/// </summary>
	[TestFixture]
	public class EventLogHandlerTests
	{
		#region Constants
		/// <summary>
		/// Constant for the default exception log name.
		/// </summary>
		const string DEFAULT_LOG_NAME = "Application";

		/// <summary>
		/// Constant for the default event logging source name.
		/// </summary>
		const string DEFAULT_SOURCE_NAME = "Unknown .NET Application";

		/// <summary>
		/// Constant for test source.
		/// </summary>
		const string TEST_SOURCE = "TestSource";

		/// <summary>
		/// Constant for the setting name for the source setting.
		/// </summary>
		const string SOURCE_SETTING = "EventLog.Source";

		/// <summary>
		/// Constant for the setting name for the log name.
		/// </summary>
		const string LOGNAME_SETTING = "EventLog.LogName";
		
		/// <summary>
		/// Constant for identifying text on an invalid count issue.
		/// </summary>
		const string MSG_INVALID_COUNT = "Event log record count did not match expected count.";

		/// <summary>
		/// Constant for identifying mismatched error messages.
		/// </summary>
		const string MSG_MESSAGE_MISMATCH = "Entry's Message in the Event Log does not match the pattern {0}";

		/// <summary>
		/// Constant for identifying mismatched sources.
		/// </summary>
		const string MSG_SOURCE_MISMATCH = "Expecting different value for Entry's Source in the Event Log";

		/// <summary>
		/// Constant for the context key.
		/// </summary>
		private const string TEST_KEY = "ContextKey";

		/// <summary>
		/// Constant for the context value.
		/// </summary>
		private const string TEST_VALUE = "ContextValue";

		/// <summary>
		/// Constant for the exception handler message pattern.
		/// </summary>
		const string PATTERN_OF_ENTRY = @"(?s:{0}.*?Server:.*?Windows Identity:.*?Thread Identity.*?" +
			                              @"AppDomain:.*?Assembly:.*?Severity: {1}.*?Stack Trace:)";

		/// <summary>
		/// Constant for the exception handler message pattern with context items.
		/// </summary>
		const string PATTERN_OF_ENTRY_WITH_CONTEXT = @"(?s:{0}.*?-->.*?Server:.*?Windows Identity:.*?Thread Identity.*?" +
			                                           @"AppDomain:.*?Assembly:.*?Source:.*?Severity: {1}.*?Context:.*?{2}={3}.*?Stack Trace:)";

		/// <summary>
		/// Constant for the exception handler message pattern with an inner exception.
		/// </summary>
		const string PATTERN_OF_ENTRY_WITH_INNER = @"(?s:{0}.*?-->.*?Server:.*?Windows Identity:.*?Thread Identity.*?" +
			                                         @"AppDomain:.*?Assembly:.*?Source:.*?Severity: {1}.*?Stack Trace:)";

		/// <summary>
		/// Constant for the exception handler message pattern without a stack trace.
		/// </summary>
		const string PATTERN_OF_ENTRY_NO_STACK = @"(?s:{0}.*?-->.*?Server:.*?Windows Identity:.*?Thread Identity.*?" +
			                                       @"AppDomain:.*?Assembly:.*?Source:.*?Severity: {1}$)";
		

		#endregion

		#region Instance Data and Props
		/// <summary>
		/// Instance data member of the handler instance.
		/// </summary>
		private EventLogHandler i_Handler;

		/// <summary>
		/// Instance data member of the event log.
		/// </summary>
		private EventLog i_Log;


		#endregion
		
		#region Setup and Teardown
		
		/// <summary>
		/// Sets up each test with an empty exception log and test handler.
		/// </summary>
		[SetUp]
		public void Initialize()
		{
			// Assign test handler
			this.Handler = new EventLogHandler();

			// Clear log for clean test
			this.Log = new EventLog(DEFAULT_LOG_NAME);
			// Clearing the shared Application log removes every entry in it, so these tests need
			// rights to clear that log and must not run where its contents matter.
			this.Log.Clear();
			// Each test counts entries from zero, so a write from another source during a test
			// breaks the expected counts.
			Assert.AreEqual(0, Log.Entries.Count, MSG_INVALID_COUNT);
		}

		/// <summary>
		/// Tears down each test by clearing the log.
		/// </summary>
		[TearDown]
		public void TearDown()
		{
			// Clears again so test entries are not left behind in the machine's log.
			Log.Clear();
			Assert.AreEqual(0, Log.Entries.Count, MSG_INVALID_COUNT);
		}
		#endregion	

		#region Tests
		
		/// <summary>
		/// Tests the ability to write exceptions to the log.
		/// </summary>
		[Test]
		public void TestWritingExceptions()
		{
			// Construct exception to log
			EnterpriseException e = null;
			// The one-argument HandleException call is checked below against PATTERN_OF_ENTRY, so
			// its output must contain "Stack Trace:".
			e = new EnterpriseException("TestLogging1", Severity.Debug);
			this.Handler.HandleException(e);
			// Entry indexes follow write order: the nth exception is expected at index n-1.
			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
			// The default source name is used because this overload passes no runtime settings.
			ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), DEFAULT_SOURCE_NAME);

			// Construct exception to log
			e = new EnterpriseException("TestLogging2", Severity.Info);
			this.Handler.HandleException(e);
			Assert.AreEqual(2, Log.Entries.Count, MSG_INVALID_COUNT);
			ValidateEntry(Log.Entries[1], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), DEFAULT_SOURCE_NAME);

			// Construct exception to log
			e = new EnterpriseException("TestLogging3", Severity.Alert);
			this.Handler.HandleException(e);
			Assert.AreEqual(3, Log.Entries.Count, MSG_INVALID_COUNT);
			ValidateEntry(Log.Entries[2], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), DEFAULT_SOURCE_NAME);

			// Construct exception to log
			e = new EnterpriseException("TestLogging4", Severity.Critical);
			this.Handler.HandleException(e);
			Assert.AreEqual(4, Log.Entries.Count, MSG_INVALID_COUNT);
			ValidateEntry(Log.Entries[3], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), DEFAULT_SOURCE_NAME);

			// Verify that unknown severity gets logged
			e = new EnterpriseException("TestLogging5", Severity.Unknown);
			this.Handler.HandleException(e);
			Assert.AreEqual(5, Log.Entries.Count, MSG_INVALID_COUNT);
			// Unknown severity is still written; no severity level is filtered out.
			ValidateEntry(Log.Entries[4], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), DEFAULT_SOURCE_NAME);
		}
		
		
		/// <summary>
		/// Tests the ability to write exceptions to the log, with an inner exception and stack trace.
		/// </summary>
		[Test]
		public void TestWritingExceptionsRecursively()
		{
			// Create exception with inner exception
			Exception inner = new ApplicationException("InnerException");
			try
			{
				// Throwing sets the inner exception's Source and stack trace, which the source
				// check and pattern below depend on.
				throw inner;
			}
			catch
			{
				EnterpriseException e = new EnterpriseException("TestMessage", inner, Severity.Info);
				// The arguments appear to be capture stack, then recursive, then runtime settings;
				// the other tests set them to true/false or false/true.
				this.Handler.HandleException(e, true, true, null);

				// Verify handler logged to audit log
				Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
				
				// Verify the information logged to the audit log
				ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY_WITH_INNER, e.Message, e.Severity), inner.Source);
			}
		}
		#endregion

		/// <summary>
		/// Tests the ability to write exceptions to the log, with an inner exception but not recursively.
		/// </summary>
		[Test]
		public void TestWritingExceptionsNonRecursively()
		{
			// Create exception with inner exception
			Exception inner = new ApplicationException("InnerException");
			try
			{
				throw inner;
			}
			catch
			{
				EnterpriseException e = new EnterpriseException("TestMessage", inner, Severity.Info);
				// Non-recursive logging is expected to match the plain pattern, which does not
				// require the "-->" marker or a Source line.
				this.Handler.HandleException(e, true, false, null);

				// Verify handler logged to audit log
				Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
				
				// Verify the information logged to the audit log
				ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY, e.Message, e.Severity), inner.Source);
			}
		}

		/// <summary>
		/// Tests the ability to write exceptions to the log, with an inner exception but no stack trace.
		/// </summary>
		[Test]
		public void TestWritingExceptionsNoStackTrace()
		{
			// Create exception with inner exception
			Exception inner = new ApplicationException("InnerException");
			try
			{
				throw inner;
			}
			catch
			{
				EnterpriseException e = new EnterpriseException("TestMessage", inner, Severity.Info);
				// Without stack capture the message must end right after the severity, as the $
				// anchor requires.
				this.Handler.HandleException(e, false, true, null);

				// Verify handler logged to audit log
				Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
				
				// Verify the information logged to the audit log
				ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY_NO_STACK, e.Message, e.Severity), inner.Source);
			}
		}


		/// <summary>
		/// Tests the ability to write exceptions to the log, with an inner exception and context.
		/// </summary>
		[Test]
		public void TestWritingExceptionsWithContextAndInnerException()
		{
			// Create exception with inner exception
			Exception inner = new ApplicationException("InnerException");
			try
			{
				throw inner;
			}
			catch
			{
				EnterpriseException e = new EnterpriseException("TestMessage", inner, Severity.Info);
				// Context items are expected in the message as key=value, here
				// "ContextKey=ContextValue".
				e.AddContextItem(TEST_KEY, TEST_VALUE);
				this.Handler.HandleException(e, true, true, null);

				// Verify handler logged to audit log
				Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
				
				// Verify the information logged to the audit log
				ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY_WITH_CONTEXT, e.Message, e.Severity, TEST_KEY, TEST_VALUE), inner.Source);
			}
		}

		/// <summary>
		/// Tests the ability to write exceptions to the log, with a runtime setting overriding the source.
		/// </summary>
		[Test]
		public void TestWritingExceptionsWithRuntimeSetting()
		{
			// Create runtime setting that overrides the default.
			NameValueCollection runtimeSettings = new NameValueCollection();
			// The EventLog.Source runtime setting replaces the source even when an inner exception
			// would otherwise supply one.
			runtimeSettings.Add(SOURCE_SETTING, TEST_SOURCE);

			// Create exception with inner exception
			Exception inner = new ApplicationException("InnerException");
			try
			{
				throw inner;
			}
			catch
			{
				EnterpriseException e = new EnterpriseException("TestMessage", inner, Severity.Info);
				this.Handler.HandleException(e, true, true, runtimeSettings);

				// Verify handler logged to audit log
				Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
				
				// Verify the information logged to the audit log
				ValidateEntry(Log.Entries[0], String.Format(PATTERN_OF_ENTRY_WITH_INNER, e.Message, e.Severity), TEST_SOURCE);
			}
		}

		#region Properties Tests
		
		/// <summary>
		/// Tests the ability to properly read the configuration.
		/// </summary>
		[Test]
		public void TestProperties()
		{
			// Verify handler configured as its configuration
			Assert.AreEqual(DEFAULT_LOG_NAME, Handler.LogName);
			// A new handler with no settings is expected to use the Application log and capture
			// the stack.
			Assert.AreEqual(true, Handler.CaptureStack);
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Verifies that all values in the audit log entries represents 
		/// the error from the exception.
		/// </summary>
		private void ValidateEntry(EventLogEntry entry, string messagePattern, string source)
		{
			// Verify content expectations
			Assert.IsTrue(Regex.IsMatch(entry.Message, messagePattern), String.Format(MSG_MESSAGE_MISMATCH, messagePattern));
			// Source is compared exactly, in addition to the pattern check on the message.
			Assert.AreEqual(source, entry.Source, MSG_SOURCE_MISMATCH);
		}
		#endregion


		#region Props
		/// <summary>
		/// Accesses the instance of the test handler.
		/// </summary>
		private EventLogHandler Handler
		{
			get {return i_Handler;}
			set {i_Handler = value;}
		}

		/// <summary>
		/// Accesses the instance of the event log.
		/// </summary>
		private EventLog Log
		{
			get {return i_Log;}
			set {i_Log = value;}
		}
		#endregion
	}
}
