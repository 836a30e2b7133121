using System;
using System.Collections;
using NUnit.Framework;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Logging.ExceptionHandlers;

namespace Quatalia.Framework.Logging
{
	/// <summary>
	/// Logs an exception with its context to the database (the SQL Server stand-in) and reads it back
	/// by id and by date range.
	/// </summary>
	[TestFixture]
	public class ExceptionReaderRoundTripTests
	{
		[Test]
		public void TestReadingLoggedExceptionByIDAndDateRange()
		{
			SQLLogHandler handler = new SQLLogHandler();
			EnterpriseException logged = new EnterpriseException("Logged to be read back", Severity.Error);
			logged.Source = "ExceptionReaderRoundTripTests." + Guid.NewGuid().ToString("N");
			logged.AddContextItem("Order", "42");
			handler.HandleException(logged, true, false, null);
			long id = long.Parse(logged.Context["Exception.OID"].ToString());

			ExceptionReader reader = ExceptionReader.EnableLogReading();
			reader.AddHandler(handler);

			ArrayList byID = reader.Read(new ExceptionIDSearchCriteria(id));
			Assert.AreEqual(1, byID.Count);
			EnterpriseException read = (EnterpriseException)byID[0];
			Assert.AreEqual(logged.Message, read.Message);
			Assert.AreEqual(logged.Source, read.Source);
			Assert.AreEqual(logged.Server, read.Server);
			Assert.AreEqual("42", read.Context["Order"]);

			ExceptionDateRangeSearchCriteria range = new ExceptionDateRangeSearchCriteria(logged.Timestamp.AddMinutes(-1), logged.Timestamp.AddMinutes(1));
			range.Source = logged.Source;
			ArrayList byDate = reader.Read(range);
			Assert.AreEqual(1, byDate.Count);
			Assert.AreEqual(logged.Message, ((EnterpriseException)byDate[0]).Message);

			// The severity narrows the search: only its own severity finds it.
			range.Severity = Severity.Warning;
			Assert.AreEqual(0, reader.Read(range).Count);
			range.Severity = Severity.Error;
			Assert.AreEqual(1, reader.Read(range).Count);

			// A day earlier holds nothing of this source.
			range.FromDate = logged.Timestamp.AddDays(-2);
			range.ToDate = logged.Timestamp.AddDays(-1);
			Assert.AreEqual(0, reader.Read(range).Count);
		}
	}
}
