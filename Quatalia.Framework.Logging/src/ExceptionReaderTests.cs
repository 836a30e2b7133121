/*
 * Tests for ExceptionReader: its static Enable/Disable factories, adding and removing handlers,
 * and reading stored log entries by ID or by date range through a SQLLogHandler. The handler tests
 * use a nested subclass that re-exposes the base class's Handlers table so its count can be
 * checked. The read tests build the handler from the configured connection string and expect
 * specific rows to exist already, so their results depend on that database's contents.
 */
using System;
using System.Collections;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Logging.ExceptionHandlers;

using Assert = NUnit.Framework.Assert;
using NUnit.Framework;

namespace Quatalia.Framework.Logging
{
	[TestFixture]
	public class ExceptionReaderTests
	{
		/// <summary>
		/// Key looked up in ApplicationConfiguration.Settings, not a connection string itself.
		/// </summary>
		private const string DB_CXN_STRING = "ConnectionString";

		[SetUp]
		public void SetUpExceptionReaderTests()
		{
		}

		[TearDown]
		public void TearDownExceptionReaderTests()
		{
		}

		[Test]
		public void TestEnableLogReading()
		{
			ExceptionReader reader = ExceptionReader.EnableLogReading();

			Assert.IsNotNull(reader);
		}

		[Test]
		public void TestDisableLogReading()
		{
			// The test requires disabling to hand back no reader at all rather than an inactive
			// one.
			ExceptionReader reader = ExceptionReader.DisableLogReading();

			Assert.IsNull(reader);
		}

		[Test]
		public void TestAddHandler()
		{
			// Uses the nested subclass because it exposes Handlers, which the tests count.
			TestExceptionReader reader = new TestExceptionReader();

			Assert.AreEqual(0, reader.Handlers.Count, "There should not be any handlers loaded yet");

			// Only the count is checked here, so this step needs nothing but a handler instance
			// built from the configured value.
			reader.AddHandler(new SQLLogHandler(ApplicationConfiguration.Settings[DB_CXN_STRING]));

			Assert.AreEqual(1, reader.Handlers.Count, "We should have 1 handler now.");
		}

		[Test]
		public void TestRemoveHandler()
		{
			TestExceptionReader reader = new TestExceptionReader();
			SQLLogHandler handler = new SQLLogHandler(ApplicationConfiguration.Settings[DB_CXN_STRING]);

			Assert.AreEqual(0, reader.Handlers.Count, "There should not be any handlers loaded yet");

			reader.AddHandler(handler);

			Assert.AreEqual(1, reader.Handlers.Count, "We should have 1 handler now.");

			// Removal must use the same handler instance that was added for the count to drop back
			// to 0.
			reader.RemoveHandler(handler);

			Assert.AreEqual(0, reader.Handlers.Count, "There should not be any handlers loaded anymore");
		}

		[Test]
		[Ignore("Temporary, Having problems with Authentication to SQL Server")]
		public void TestReadForIDCriteria()
		{
			ExceptionReader reader = ExceptionReader.EnableLogReading();
			reader.AddHandler(new SQLLogHandler(ApplicationConfiguration.Settings[DB_CXN_STRING]));

			// Looks up the single entry with ID 1; the assertions below expect that stored row's
			// exact field values.
			ExceptionIDSearchCriteria c = new ExceptionIDSearchCriteria(1);
			ArrayList logEntries = reader.Read(c);
			Assert.AreEqual(1, logEntries.Count);
			EnterpriseException logEntry = logEntries[0] as EnterpriseException;
			Assert.AreEqual("SQLLogHandlerTests", logEntry.Source);
			Assert.AreEqual("Test Message - Low", logEntry.Message);
			Assert.AreEqual("TEST-SERVER", logEntry.Server);
			Assert.AreEqual("Test Stack Trace", logEntry.InnerException.Message);
			// ToShortDateString follows the current culture, so this expected month/day/year text
			// only matches under such a culture.
			Assert.AreEqual("3/2/2005", logEntry.Timestamp.ToShortDateString());
			Assert.AreEqual(2, logEntry.Context.Count);
			Assert.AreEqual("Value1", logEntry.Context["Key1"] as string);
			Assert.AreEqual("Value2", logEntry.Context["Key2"] as string);
		}

		[Test]
		[Ignore("Temporary, Having problems with Authentication to SQL Server")]
		public void TestReadForDateRangeCriteria()
		{
			ExceptionReader reader = ExceptionReader.EnableLogReading();
			reader.AddHandler(new SQLLogHandler(ApplicationConfiguration.Settings[DB_CXN_STRING]));

			DateTime searchDate = new DateTime(2005, 3, 2);

			// The range runs from midnight 2005-03-02 to midnight 2005-03-03, one full day.
			ExceptionDateRangeSearchCriteria c = new ExceptionDateRangeSearchCriteria(searchDate, searchDate.AddDays(1));
			ArrayList logEntries = reader.Read(c);
			Assert.AreEqual(14, logEntries.Count);
			// The first result is expected to be the same record that the ID test reads.
			EnterpriseException logEntry = logEntries[0] as EnterpriseException;
			Assert.AreEqual("SQLLogHandlerTests", logEntry.Source);
			Assert.AreEqual("Test Message - Low", logEntry.Message);
			Assert.AreEqual("TEST-SERVER", logEntry.Server);
			Assert.AreEqual("Test Stack Trace", logEntry.InnerException.Message);
			Assert.AreEqual("3/2/2005", logEntry.Timestamp.ToShortDateString());
			Assert.AreEqual(2, logEntry.Context.Count);
			Assert.AreEqual("Value1", logEntry.Context["Key1"] as string);
			Assert.AreEqual("Value2", logEntry.Context["Key2"] as string);
		}

		#region TestExceptionReader
		private class TestExceptionReader : ExceptionReader
		{
			/// <summary>
			/// Makes the base class's Handlers table public so tests can read its Count.
			/// </summary>
			public Hashtable Handlers
			{
				get
				{
					return base.Handlers;
				}
			}
		}

		#endregion
	}
}
