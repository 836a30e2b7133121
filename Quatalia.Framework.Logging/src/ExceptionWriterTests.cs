/*
 * NUnit tests for the exception-logging writer, checked through the real Windows "Application"
 * event log. Each SetUp enables logging, which yields the writer instance, registers two
 * EventLogHandler objects and clears the log, so entry counts start from zero; TearDown clears the
 * log again and disables logging. Tests throw and catch exceptions, write them to Console.Error
 * and then count or pattern-match the entries that handlers produced. Several tests disable and
 * re-enable logging first, so they run against a fresh writer that lacks the handlers SetUp added.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Logging.Exceptions;
using System.Collections;
using NUnit.Framework;

namespace Quatalia.Framework.Logging
{
	[TestFixture]
	public class ExceptionWriterTests
	{
		#region Constants

		private const string MSG_EXCEPTION 							= "Default exception message.";
		private const string MSG_INVALID_COUNT 						= "Event log record count did not match expected count.";
		private const string MSG_WRONG_HANDLER_COUNT 				= "Expecting different count of Handlers for Severity: {0}";
		private const string MSG_INVALID_SEVERITY_FOUND 			= "Severity level of event was not written to Event Log correctly.";
		private const string MSG_MESSAGE_MISMATCH					= "Entry's Message in the Event Log does not match the pattern {0}";
		private const string MSG_SOURCE_MISMATCH					= "Expecting different value for Entry's Source in the Event Log";

		/// <summary>
		/// The inline (?s:...) group turns on single-line mode, so each lazy .*? may cross the line
		/// breaks inside an entry. Formatting with MSG_EXCEPTION and Severity.Critical yields a
		/// pattern that needs the message, then "Severity: Critical", then "Stack Trace:", in that
		/// order.
		/// </summary>
		private const string PATTERN_OF_ENTRY						= "(?s:{0}.*?Severity: {1}.*?Stack Trace:)";

		/// <summary>
		/// Expected event source of a Critical entry when handlers come from configuration rather
		/// than from AddHandler.
		/// </summary>
		private const string DEFAULT_CONFIGURED_SOURCE				= "Quatalia.Framework";
		/// <summary>
		/// Expected event source of a Medium entry under the same configuration.
		/// </summary>
		private const string DEFAULT_RUNTIME_SOURCE					= "Quatalia.Framework.Runtime";

		#endregion

		#region Attributes

		private EventLog i_Log;
		private ExceptionWriter i_Writer;

		#endregion

		#region Initialization

		[SetUp]
		public void Initialize()
		{
			// The writer is kept so handler tests can add, clear and count handlers on the same
			// instance the tests log through.
			Writer = ExceptionWriter.EnableLogging();
			// With no severity given, the handler goes to Low, as TestAddingHandlers expects: Low
			// and Debug each hold one handler afterwards.
			Writer.AddHandler(new EventLogHandler());
			Writer.AddHandler(new EventLogHandler(), Severity.Debug);

			Log = new EventLog("Application");
			// Clearing here makes the count assertions independent of entries left by earlier runs
			// or other programs.
			Log.Clear();
		}

		#endregion

		#region Clean Up

		[TearDown]
		public void TearDown()
		{
			Log.Clear();
			// Disabling after every test makes the next SetUp's EnableLogging build a new writer,
			// as TestReenablingLogging shows.
			ExceptionWriter writer = ExceptionWriter.DisableLogging();
		}

		#endregion

		#region Test Cases

		[Test]
		public void ThrowObject()
		{
			//Primitive type such as Int cannot be thrown since we are dealing with a strongly typed language
		}

		[Test]
		public void ThrowException()
		{
			try
			{
				throw new Exception(MSG_EXCEPTION);
			}
			catch (Exception e)
			{
				// Log entries are counted right after this write, so the test expects the write of
				// the caught exception to reach the handlers.
				Console.Error.WriteLine(e);
			}

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
		}

		[Test]
		public void ThrowEnterpriseException()
		{
			try
			{
				throw new EnterpriseException(MSG_EXCEPTION);
			}
			catch (EnterpriseException e)
			{
				Console.Error.WriteLine(e);
			}

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
			EventLogEntry entry = Log.Entries[0];
		}

		[Test]
		public void ThrowExceptionWithSeverity()
		{
			try
			{
				// Low is a severity that SetUp registered a handler for, so exactly one entry is
				// expected.
				throw new EnterpriseException(MSG_EXCEPTION, Severity.Low);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
		}

 		[Test]
		public void ThrowExceptionWithContext()
		{
			try
			{
				Hashtable parameters = new Hashtable();
				parameters.Add("Parm1", "value1");
				parameters.Add("Parm2", "value2");
				parameters.Add("Parm3", "value3");
				parameters.Add("Parm4", "value4");

				Exception exception = new Exception();
				// Nests an inner exception and a four-entry context table; the test checks only
				// that this still produces a single entry.
				throw new EnterpriseException(MSG_EXCEPTION, exception, Severity.Low, parameters);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			int count = Log.Entries.Count;

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);
		}

		#region Test ExceptionHandler

		[Test]
		public void TestAddingHandlers()
		{
			// Clearing first keeps SetUp's two handlers from doubling the counts checked below.
			Writer.ClearHandlers();

			Writer.AddHandler(new EventLogHandler());
			Writer.AddHandler(new EventLogHandler(), Severity.Debug);

			Assert.AreEqual(1, Writer.HandlersFor(Severity.Debug).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Debug.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Critical).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Critical.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Informational).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Informational.ToString()));
			Assert.AreEqual(1, Writer.HandlersFor(Severity.Low).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Low.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Medium).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Medium.ToString()));
		}

		[Test]
		public void TestClearingSeverityHandlers()
		{
			// Removes only the Low handler added in SetUp, leaving the Debug one in place.
			Writer.ClearHandlersMatching(Severity.Low);

			Assert.AreEqual(1, Writer.HandlersFor(Severity.Debug).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Debug.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Critical).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Critical.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Informational).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Informational.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Low).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Low.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Medium).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Medium.ToString()));
		}
		
		[Test]
		public void TestClearingHandlers()
		{
			Writer.ClearHandlers();

			Assert.AreEqual(0, Writer.HandlersFor(Severity.Debug).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Debug.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Critical).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Critical.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Informational).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Informational.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Low).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Low.ToString()));
			Assert.AreEqual(0, Writer.HandlersFor(Severity.Medium).Count, string.Format(MSG_WRONG_HANDLER_COUNT, Severity.Medium.ToString()));
		}

		#endregion

		#region Test Logging enable/disabling

		[Test]
		public void TestEnablingLoggingMoreThenOnce()
		{
			ExceptionWriter res1 = ExceptionWriter.EnableLogging();
			// A repeat EnableLogging call is expected to return the instance SetUp already holds.
			ExceptionWriter res2 = ExceptionWriter.EnableLogging();

			Assert.AreSame(Writer, res1, "Expecting the same instance of ExceptionWriter to be returned on second EnableLogging call");
			Assert.AreSame(res1, res2, "Expecting the same instance of ExceptionWriter to be returned on second EnableLogging call");
		}

		[Test]
		public void TestDisablingLogging()
		{
			ExceptionWriter writer = ExceptionWriter.DisableLogging();

			Assert.AreSame(Writer, writer, "Expecting the same instance of ExceptionWriter to be returned on first DisableLogging call");
		}

		[Test]
		public void TestDisablingLoggingMoreThenOnce()
		{
			ExceptionWriter first = ExceptionWriter.DisableLogging();
			// The first call returns the live writer; this second one is expected to return null.
			ExceptionWriter res = ExceptionWriter.DisableLogging();

			Assert.IsNull(res, "Expecting null since Logging was already disabled");
		}
		
		[Test]
		public void TestReenablingLogging()
		{
			ExceptionWriter res1 = ExceptionWriter.DisableLogging();
			ExceptionWriter res2 = ExceptionWriter.EnableLogging();

			// After a disable, EnableLogging is expected to create a different instance.
			Assert.IsFalse(res1 == res2);
		}

		[Test]

		public void TestLoggingExceptionsAfterDisablingLogging()
		{
			// With logging off, the thrown exception must leave no entry even though SetUp
			// registered handlers.
			ExceptionWriter res1 = ExceptionWriter.DisableLogging();

			try
			{
				throw new EnterpriseException(MSG_EXCEPTION, Severity.Low);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			int count = Log.Entries.Count;

			Assert.AreEqual(0, Log.Entries.Count, MSG_INVALID_COUNT);
		}

		#endregion

		#region Test ExceptionHandler errors

		[Test]
		[ExpectedException(typeof(ExceptionWritingException))]
		public void TestLoggingWithErrorsWhenTrowingIsAllowed()
		{
			ExceptionWriter.DisableLogging();
			// Re-enabling yields a fresh writer with no SetUp handlers, so the SQLLogHandler is
			// its only Low handler.
			Writer = ExceptionWriter.EnableLogging();
			Writer.AddHandler(new SQLLogHandler("abc;"), Severity.Low);
			// Turns handler failures into an exception thrown back to whoever writes the
			// exception.
			Writer.ThrowExceptionsWhenLogging = true;
			try
			{
				throw new Exception(MSG_EXCEPTION);
			}
			catch (Exception e)
			{
				try
				{
					// The catch below expects this write to be where handler failures come back as
					// ExceptionWritingException.
					Console.Error.WriteLine(e);
				}
				catch(ExceptionWritingException ex)
				{
					// Context is expected to hold an item for each failing handler, so at least
					// one must be present.
					Assert.IsTrue(ex.Context.Count > 0, "Expecting some handlers to fail");
					throw;
				}
			}
		}

		[Test]
		public void TestLoggingWithErrorsWhenTrowingIsNotAllowed()
		{
			ExceptionWriter.DisableLogging();
			Writer = ExceptionWriter.EnableLogging();
			// ThrowExceptionsWhenLogging is left at its default here, so a failure in this handler
			// must stay inside the writer.
			Writer.AddHandler(new SQLLogHandler("abc;"), Severity.Low);

			try
			{
				throw new Exception(MSG_EXCEPTION);
			}
			catch (Exception e)
			{
				try
				{
					Console.Error.WriteLine(e);
				}
				catch
				{
					// Any exception escaping the write fails the test, whatever its type.
					Assert.Fail("No exceptions are expected to get out of this handler");
				}
			}
		}

		#endregion

		#region Test ConfigurationService

		[Test]
		public void TestConfigBasedLoggingForLowSeverity()
		{
			ExceptionWriter.DisableLogging();
			// No handlers are added after this, so whatever gets logged is chosen by the writer's
			// configuration.
			ExceptionWriter.EnableLogging();

			try
			{
				throw new Exception(MSG_EXCEPTION);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			// A plain Exception is expected to be left unlogged by the configured handlers.
			Assert.AreEqual(0, Log.Entries.Count, MSG_INVALID_COUNT);
		}

		[Test]
		public void TestConfigBasedLoggingForHighSeverity()
		{
			ExceptionWriter.DisableLogging();
			ExceptionWriter.EnableLogging();

			try
			{
				throw new EnterpriseException(MSG_EXCEPTION, Severity.Critical);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);

			// Regex.IsMatch is not anchored, so the pattern may match anywhere in the entry's
			// message.
			ValidateEntry(Log.Entries[0],
				string.Format(PATTERN_OF_ENTRY, MSG_EXCEPTION, Severity.Critical),
				DEFAULT_CONFIGURED_SOURCE);
		}

		[Test]
		public void TestConfigBasedLoggingForMediumSeverity()
		{
			ExceptionWriter.DisableLogging();
			ExceptionWriter.EnableLogging();

			try
			{
				throw new EnterpriseException(MSG_EXCEPTION, Severity.Medium);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}

			Assert.AreEqual(1, Log.Entries.Count, MSG_INVALID_COUNT);

			// Medium is expected to be written under a different source than Critical.
			ValidateEntry(Log.Entries[0],
				string.Format(PATTERN_OF_ENTRY, MSG_EXCEPTION, Severity.Medium),
				DEFAULT_RUNTIME_SOURCE);
		}

		#endregion

		#endregion

		#region Properties

		private EventLog Log
		{
			get { return i_Log; }
			set { i_Log = value; }
		}

		private ExceptionWriter Writer
		{
			get { return i_Writer; }
			set { i_Writer = value; }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Asserts the message against a regex and the source by exact, case-sensitive equality;
		/// the pattern text is put into the failure message for diagnosis.
		/// </summary>
		private void ValidateEntry(EventLogEntry entry, string messagePattern, string source)
		{
			Assert.IsTrue(Regex.IsMatch(entry.Message, messagePattern),
				string.Format(MSG_MESSAGE_MISMATCH, messagePattern));
			Assert.AreEqual(source, entry.Source, MSG_SOURCE_MISMATCH);
		}
		
		#endregion
	}
}
