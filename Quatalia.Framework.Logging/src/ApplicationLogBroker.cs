/*
 * Records an application's lifecycle in the database through three stored procedures. Startup
 * registration returns an instance id, read from the OID column of the result, and callers pass
 * that id to the shutdown and context calls. Each method gets a command from the inherited
 * CommandFor, adds typed parameters, runs it, and closes the command (and the reader) in a finally
 * block so they are released even when execution throws. Null strings and DateTime.MinValue are
 * sent as DBNull.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quatalia.Framework.Domain;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Logging
{
	[Serializable]
	internal class ApplicationLogBroker : AbstractBroker
    {
		#region Constants
        /// <summary>
        /// Stored procedure names handed to CommandFor; the three SP constants map one to one onto
        /// the three methods below.
        /// </summary>
        private const string SP_APPLICATION_STARTUP = "ApplicationStartup";
        private const string SP_APPLICATION_SHUTDOWN = "ApplicationShutdown";
        private const string SP_SET_APPLICATION_CONTEXT = "SetApplicationContext";

        private const string PARAM_APPLICATION_NAME = "@ApplicationName";
        private const string PARAM_APPLICATION_VERSION = "@ApplicationVersion";
        private const string PARAM_STARTUP_PARAMETERS = "@StartupParameters";
        private const string PARAM_HOST_NAME = "@Host";
        private const string PARAM_START_TIME = "@StartTime";
        private const string PARAM_FINISH_TIME = "@FinishTime";
        private const string PARAM_CONTEXT_KEY = "@Key";
        private const string PARAM_CONTEXT_VALUE = "@Value";

        private const string PARAM_OID = "@OID";
        private const string PARAM_APPLICATION_INTANCE = "@ApplicationID";

        /// <summary>
        /// Column of the first result row from the startup procedure that holds the new instance
        /// id.
        /// </summary>
        private const string FIELD_APPLICATION_INSTANCE = "OID";
		#endregion
		
		#region Methods - Application Logging
        /// <summary>
        /// Returns the id of the registered instance, or PersistentModel.NEW_OID when the procedure
        /// returns no row.
        /// </summary>
        internal long RegisterApplicationStartup(string applicationName, string applicationVersion, string hostName, string startupParameters, DateTime startTime)
        {
            SqlCommand command = null;
            SafeReader reader = null;
            long applicationInstance = PersistentModel.NEW_OID;

            try
            {
                command = CommandFor(SP_APPLICATION_STARTUP);
                SqlParameter parm = command.Parameters.Add(PARAM_APPLICATION_NAME, SqlDbType.NVarChar);
                // The parameter starts as DBNull and is replaced only when an argument is
                // supplied, so a null string reaches the procedure as SQL NULL; the same pattern
                // repeats for each parameter below.
                parm.Value = DBNull.Value;
                if (applicationName != null) parm.Value = applicationName;

                parm = command.Parameters.Add(PARAM_APPLICATION_VERSION, SqlDbType.NVarChar);
                parm.Value = DBNull.Value;
                if (applicationVersion != null) parm.Value = applicationVersion;

                parm = command.Parameters.Add(PARAM_HOST_NAME, SqlDbType.NVarChar);
                parm.Value = DBNull.Value;
                if (hostName != null) parm.Value = hostName;

                parm = command.Parameters.Add(PARAM_STARTUP_PARAMETERS, SqlDbType.NVarChar);
                parm.Value = DBNull.Value;
                if (startupParameters != null) parm.Value = startupParameters;

                parm = command.Parameters.Add(PARAM_START_TIME, SqlDbType.DateTime);
                parm.Value = DBNull.Value;
                // DateTime.MinValue (which is also default(DateTime)) means "no time given" and is
                // sent as NULL instead of a date.
                if (startTime != DateTime.MinValue) parm.Value = startTime;

                reader = ExecuteReader(command);
                // Only the first row is read; any further rows are ignored.
                if (reader.Read()) applicationInstance = reader.GetInt64(FIELD_APPLICATION_INSTANCE);
            }
            finally
            {
                // The reader is closed before the command it came from.
                Close(reader);
                Close(command);
            }

            return applicationInstance;
        }

        internal void RegisterApplicationShutdown(long applicationInstance, DateTime finishTime)
        {
            SqlCommand command = null;

            try
            {
                command = CommandFor(SP_APPLICATION_SHUTDOWN);

                SqlParameter parm = command.Parameters.Add(PARAM_OID, SqlDbType.BigInt);
                parm.Value = applicationInstance;

                parm = command.Parameters.Add(PARAM_FINISH_TIME, SqlDbType.DateTime);
                parm.Value = DBNull.Value;
                // Same MinValue-to-NULL rule as the start time in RegisterApplicationStartup.
                if (finishTime != DateTime.MinValue) parm.Value = finishTime;

                command.ExecuteNonQuery();
            }
            finally
            {
                Close(command);
            }
        }

        /// <summary>
        /// Does nothing when either key or value is null: no command is built and the database is
        /// not called.
        /// </summary>
        internal void SetApplicationContext(long applicationInstance, string contextKey, string contextValue)
        {
            SqlCommand command = null;

            if (contextKey != null && contextValue != null)
            {
                try
                {
                    command = CommandFor(SP_SET_APPLICATION_CONTEXT);
                    SqlParameter parm = command.Parameters.Add(PARAM_APPLICATION_INTANCE, SqlDbType.BigInt);
                    parm.Value = applicationInstance;

                    parm = command.Parameters.Add(PARAM_CONTEXT_KEY, SqlDbType.NVarChar);
                    parm.Value = contextKey;

                    parm = command.Parameters.Add(PARAM_CONTEXT_VALUE, SqlDbType.NVarChar);
                    parm.Value = contextValue;

                    command.ExecuteNonQuery();
                }
                finally
                {
                    Close(command);
                }
            }
        }
		#endregion
		
		#region Constructors
        /// <summary>
        /// The connection string is passed straight to AbstractBroker, which CommandFor and
        /// ExecuteReader rely on.
        /// </summary>
        internal ApplicationLogBroker(string cxnString) : base(cxnString)
		{
		}
		#endregion
	}
}
