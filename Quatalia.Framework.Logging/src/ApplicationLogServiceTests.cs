/*
 * Checks one application run end to end. The shared service records a startup, a context entry and
 * a shutdown, and the test then reads the ApplicationLog and ApplicationContexts rows back over
 * its own SQL connection. The context and shutdown calls both use the id that the startup call
 * returns.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using NUnit.Framework;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Logging
{
	/// <summary>
	/// Records an application instance's startup, context and shutdown through the service, then
	/// reads the stored rows back from the database (the SQL Server stand-in).
	/// </summary>
	[TestFixture]
	public class ApplicationLogServiceTests
	{
		/// <summary>
		/// WITH(NOLOCK) reads without taking shared locks, so these queries do not wait on locks
		/// held by other connections.
		/// </summary>
		private const string SQL_INSTANCE = "SELECT ApplicationName, ApplicationVersion, StartupParameters, FinishTime FROM ApplicationLog WITH(NOLOCK) WHERE OID = @OID";
		private const string SQL_CONTEXT = "SELECT Value FROM ApplicationContexts WITH(NOLOCK) WHERE ApplicationID = @OID AND [Key] = @Key";

		[Test]
		public void TestRecordingStartupContextAndShutdown()
		{
			ApplicationLogService service = ApplicationLogService.Service;
			long instance = service.RegisterApplicationStartup("ApplicationLogServiceTests", "1.2", "-run");
			Assert.IsTrue(instance > PersistentModel.NEW_OID, "Expecting the new instance's id");

			Hashtable context = new Hashtable();
			context["Operator"] = "tester";
			service.SetApplicationContext(instance, context);
			service.RegisterApplicationShutdown(instance);

			// Opens a connection with the Admin.ConnectionString setting, separate from whatever
			// the service uses.
			using (SqlConnection cxn = new SqlConnection(ApplicationConfiguration.Settings["Admin.ConnectionString"]))
			{
				cxn.Open();
				SqlCommand cmd = new SqlCommand(SQL_INSTANCE, cxn);
				cmd.Parameters.AddWithValue("@OID", instance);
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					Assert.IsTrue(reader.Read(), "Expecting the instance's row");
					Assert.AreEqual("ApplicationLogServiceTests", reader["ApplicationName"]);
					Assert.AreEqual("1.2", reader["ApplicationVersion"]);
					Assert.AreEqual("-run", reader["StartupParameters"]);
					// FinishTime is the fourth column selected, so index 3 checks that the
					// shutdown time was stored.
					Assert.IsFalse(reader.IsDBNull(3), "Expecting the shutdown time");
				}

				cmd = new SqlCommand(SQL_CONTEXT, cxn);
				cmd.Parameters.AddWithValue("@OID", instance);
				cmd.Parameters.AddWithValue("@Key", "Operator");
				// ExecuteScalar returns the Value column of the first matching row, which here is
				// the Operator entry set above.
				Assert.AreEqual("tester", cmd.ExecuteScalar());
			}
		}
	}
}
