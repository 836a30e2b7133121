/*
 * Logs EnterpriseExceptions to a SQL Server database through stored procedures and reads them
 * back. HandleException opens its own connection and transaction, inserts the exception row, and
 * writes one context row per entry in the exception's Context under the returned ID. It then
 * commits, or rolls back and rethrows on any failure. ExceptionsFor runs the command named by the
 * search criteria through the inherited broker helpers and rebuilds each row as an
 * EnterpriseException, running a second query per row to reload its context items. The logging
 * connection string is resolved on each call: runtime settings first, then the handler's own
 * string, then application configuration.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.Text;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Logging.ExceptionHandlers
{
	/// <summary>
	/// Provides the ability to log <b>EnterpriseExceptions</b> into a SQL Server database.
	/// </summary>
	/// <seealso cref="EnterpriseException"/>
	/// <date>02/28/05</date>
	[Serializable()]
	public class SQLLogHandler : AbstractBroker, IExceptionHandler
	{
		#region Private Constants

		/// <summary>
		/// Separator written before each inner exception's message when messages are chained by
		/// MessageFrom.
		/// </summary>
		private const string PREFIX_INNER_MESSAGE       = "\n-->";
		/// <summary>
		/// Context key under which HandleException stores the new row ID on the logged exception.
		/// </summary>
		private const string CONTEXT_EXCEPTION_ID       = "Exception.OID";

		private const string STACK_FRAME_TEMPLATE       = "At {0}.{1}.{2} in {3}:line {4}\r\n";

		/// <summary>
		/// Name of the ConnectionString property passed in the ctor
		/// </summary>
		private const string CXN_PROPERTY_NAME          = "ConnectionString";
		/// <summary>
		/// Runtime setting key that, when present and non-empty, overrides every other connection
		/// string for one logging call.
		/// </summary>
		private const string CXN_RUNTIME_SETTING        = "SQLLog.ConnectionString";

		/// <summary>
		/// Stored procedure names; each command built from them uses CommandType.StoredProcedure.
		/// </summary>
		private const string SP_EXCEPTION_CONTEXT_FOR   = "ExceptionContextFor";
		private const string SP_LOG_EXCEPTION           = "LogException";
		private const string SP_SET_EXCEPTION_CONTEXT   = "SetExceptionContext";

		/// <summary>
		/// Parameter names passed to the LogException and SetExceptionContext procedures.
		/// </summary>
		private const string PARAM_SOURCE               = "@Source";
		private const string PARAM_DESCRIPTION          = "@Description";
		private const string PARAM_SEVERITY             = "@Severity";
		private const string PARAM_HRESULT              = "@HResult";
		private const string PARAM_DTS                  = "@DTS";
		private const string PARAM_STACK_TRACE          = "@StackTrace";
		private const string PARAM_USER                 = "@User";
		private const string PARAM_SERVER               = "@Server";
		private const string PARAM_SESSION_ID           = "@SessionID";
		private const string PARAM_EXCEPTION_ID         = "@ExceptionID";
		private const string PARAM_CONTEXT_KEY          = "@Key";
		private const string PARAM_CONTEXT_VALUE        = "@Value";

		/// <summary>
		/// Result column names read by PrimExceptionsFor and PrimContextItemsFor.
		/// </summary>
		private const string FIELD_OID                  = "OID";
		private const string FIELD_SOURCE               = "Source";
		private const string FIELD_DESCRIPTION          = "Description";
		private const string FIELD_SEVERITY             = "Severity";
		private const string FIELD_DTS                  = "DTS";
		private const string FIELD_STACK_TRACE          = "StackTrace";
		private const string FIELD_USER                 = "User";
		private const string FIELD_SERVER               = "Server";
		private const string FIELD_KEY                  = "Key";
		private const string FIELD_VALUE                = "Value";

		private const string UNKNOWN_SOURCE             = "Unknows Source";
		#endregion Private Constants

		/// <summary>
		/// Initializes a new instance using the ConnectionString
		/// defined in the app.config file.
		/// </summary>
		public SQLLogHandler() :
			this(ApplicationConfiguration.Settings[CXN_PROPERTY_NAME])
		{
		}

		/// <summary>
		/// The string is handed to AbstractBroker, and ConnectionStringUsing reads the inherited
		/// ConnectionString as its second choice.
		/// </summary>
		public SQLLogHandler(string cxnString) : base(cxnString)
		{
		}

		#region IExceptionHandler Impl

		/// <summary>
		/// Logs this <b>EnterpriseException</b> to a SQL Server database.
		/// </summary>
		/// <param name="exception"><see cref="EnterpriseException"/> object that needs to be logged.</param>
		public void HandleException(EnterpriseException exception)
		{
			// With no runtime settings, the connection string comes only from the handler's own
			// string or application configuration.
			this.HandleException(exception, true, false, null);
		}
        
		public void HandleException(EnterpriseException exception, bool captureStack, bool recursiveLogging, NameValueCollection runtimeSettings)
		{
			long ID = 0;

			SqlConnection cxn   = null;
			SqlCommand cmd      = null;
			SqlTransaction txn  = null;

			try
			{
				// The transaction is created first and the connection taken from it, so the
				// finally block can close whichever connection was opened.
				txn  = NewExceptionLoggingTransactionUsing(runtimeSettings);
				cxn  = txn.Connection;
            
				cmd  = LogExceptionCommandUsing(exception, captureStack, recursiveLogging, txn);
				// The first value the procedure returns is taken as the new exception's ID and
				// keys every context row.
				ID   = Convert.ToInt64(cmd.ExecuteScalar());

				// Context rows share the transaction, so a failure in any one leaves no partial
				// log entry after rollback.
				foreach(DictionaryEntry entry in exception.Context)
				{
					this.SetExceptionContext(txn, ID, entry);
				}

				// This is added after the context rows are written, so the ID itself is not stored
				// as a context row. Callers read it back from the exception.
				exception.AddContextItem(CONTEXT_EXCEPTION_ID, ID.ToString());
            
				txn.Commit();
			}
			catch
			{
				// txn is still null when opening the connection or beginning the transaction
				// failed, so there is nothing to roll back.
				if(txn != null)
				{
					txn.Rollback();
				}
				throw;
			}
			finally
			{
				if(cmd != null)
				{
					cmd.Dispose();
				}

				if(txn != null)
				{
					txn.Dispose();
				}

				if(cxn != null)
				{
					cxn.Close();
					cxn.Dispose();
				}
			}
		}

		public ArrayList ExceptionsFor(ExceptionSearchCriteria criteria)
		{
			ArrayList ret           = new ArrayList();
			SafeReader reader       = null;
			// The command comes from the inherited CommandFor using the criteria's procedure name.
			// Its parameters are supplied by the criteria object.
			SqlCommand cmd          = this.CommandFor(criteria.CommandName);

			try
			{
				foreach(SqlParameter param in criteria.CommandParameters())
				{
					cmd.Parameters.Add(param);
				}

				reader  = this.ExecuteReader(cmd);
				// Each row triggers a further query in AddContextTo, so one search costs one query
				// plus one per exception found.
				ret     = this.PrimExceptionsFor(reader);
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
				this.Close(cmd);
			}

			return ret;
		}

		#endregion IExceptionHandler Impl

		#region Private methods

		private string ConnectionStringUsing(NameValueCollection runtimeSettings)
		{
			// Example: settings holding "SQLLog.ConnectionString" = "" fall through to
			// ConnectionString, and if that is also empty, to the "ConnectionString" entry in
			// application configuration.
			string cxnString = this.RuntimeSettingNamed(runtimeSettings, CXN_RUNTIME_SETTING);

			if(cxnString == null || cxnString.Equals(string.Empty))
			{
				cxnString = this.ConnectionString;
			}
            
			if(cxnString == null || cxnString.Equals(string.Empty))
			{
				cxnString = ApplicationConfiguration.Settings[CXN_PROPERTY_NAME];
			}
            
			return cxnString;
		}

		private SqlTransaction NewExceptionLoggingTransactionUsing(NameValueCollection runtimeSettings)
		{
			// The connection is opened here and owned by the returned transaction. HandleException
			// closes it.
			SqlConnection cxn = new SqlConnection(this.ConnectionStringUsing(runtimeSettings));
			cxn.Open();
        
			SqlTransaction txn = cxn.BeginTransaction();
        
			return txn;
		}

		private SqlCommand LogExceptionCommandUsing(EnterpriseException exception, bool captureStack, bool recursiveLogging, SqlTransaction txn)
		{
			SqlCommand cmd = new SqlCommand(SP_LOG_EXCEPTION, txn.Connection, txn);
			cmd.CommandType = CommandType.StoredProcedure;

			SqlParameter param = cmd.Parameters.Add(PARAM_SOURCE, SqlDbType.NVarChar);
			param.Value = UNKNOWN_SOURCE;

			String source = exception.Source;
			if(source != null)
			{
				param.Value = source;
			}

			param = cmd.Parameters.Add(PARAM_DESCRIPTION, SqlDbType.NVarChar);
			param.Value = this.MessageFrom(exception, recursiveLogging);
            
			param = cmd.Parameters.Add(PARAM_SEVERITY, SqlDbType.SmallInt);
			param.Value = Convert.ToInt16(exception.Severity);

			// DateTime.MinValue counts as "no timestamp", so @DTS is left off the call entirely.
			if(exception.Timestamp != DateTime.MinValue)
			{
				param = cmd.Parameters.Add(PARAM_DTS, SqlDbType.DateTime);
				param.Value = exception.Timestamp;
			}

			// A null stack trace, null server, or any exception type other than WebException means
			// those parameters are not sent at all.
			String stackTrace = exception.StackTrace;
			if(stackTrace != null)
			{
				param = cmd.Parameters.Add(PARAM_STACK_TRACE, SqlDbType.NVarChar);
				param.Value = stackTrace.Trim();
			}

			if(exception.Server != null)
			{
				param = cmd.Parameters.Add(PARAM_SERVER, SqlDbType.NVarChar);
				param.Value = exception.Server;
			}

			WebException webException = exception as WebException;
			if(webException != null)
			{
				param = cmd.Parameters.Add(PARAM_USER, SqlDbType.NVarChar);
				param.Value = webException.User;

				param = cmd.Parameters.Add(PARAM_SESSION_ID, SqlDbType.NVarChar);
				param.Value = webException.SessionID;
			}

			return cmd;
		}

		/// <summary>
		/// Example: messages "A", inner "B", and its inner "C" give "A\n--&gt;B\n--&gt;C" when
		/// recursiveLogging is true, and just "A" when it is false.
		/// </summary>
		private string MessageFrom(Exception exception, bool recursiveLogging)
		{
			StringBuilder ret = new StringBuilder();

			ret.Append(exception.Message);

			if(recursiveLogging)
			{
				Exception inner = exception.InnerException;
				while(inner != null)
				{
					ret.Append(PREFIX_INNER_MESSAGE);
					ret.Append(inner.Message);
					inner = inner.InnerException;
				}
			}

			return ret.ToString();
		}

		private SqlCommand SetExceptionContextCommandUsing(SqlTransaction txn, long exceptionID, DictionaryEntry context)
		{
			SqlCommand cmd              = new SqlCommand(SP_SET_EXCEPTION_CONTEXT, txn.Connection, txn);
			cmd.CommandType             = CommandType.StoredProcedure;

			SqlParameter param          = cmd.Parameters.Add(PARAM_EXCEPTION_ID, SqlDbType.BigInt);
			param.Value                 = exceptionID;

			param                       = cmd.Parameters.Add(PARAM_CONTEXT_KEY, SqlDbType.NVarChar);
			// Key and Value are converted with ToString, so a null value throws, and
			// HandleException then rolls back the whole entry.
			param.Value                 = context.Key.ToString();

			param                       = cmd.Parameters.Add(PARAM_CONTEXT_VALUE, SqlDbType.NVarChar);
			param.Value                 = context.Value.ToString();
            
			return cmd;
		}

		private void SetExceptionContext(SqlTransaction txn, long exceptionID, DictionaryEntry context)
		{
			SqlCommand cmd = null;
			try
			{
				cmd = SetExceptionContextCommandUsing(txn, exceptionID, context);
				cmd.ExecuteNonQuery();
			}
			finally
			{
				cmd.Dispose();
			}
		}

		private ArrayList PrimExceptionsFor(SafeReader reader)
		{
			ArrayList ret = new ArrayList();

			while(reader.Read())
			{
				long OID              = reader.GetInt64 (FIELD_OID);
				DateTime dts          = reader.GetDateTime(FIELD_DTS);
				string description    = reader.GetString(FIELD_DESCRIPTION);
				string source         = reader.GetString(FIELD_SOURCE);
				string stackTrace     = reader.GetString(FIELD_STACK_TRACE);
				string server         = reader.GetString(FIELD_SERVER);
				string user           = reader.GetString(FIELD_USER);

				// Exception.StackTrace cannot be set, so the stored trace text travels as the
				// message of a plain inner exception.
				Exception inner       = new Exception(stackTrace);

				EnterpriseException exception = new EnterpriseException(description, inner);
				exception.Source              = source;
				exception.Server              = server;
				exception.Timestamp           = dts;

				exception                     = this.AddContextTo(exception, OID);

				ret.Add(exception);
			}

			return ret;
		}

		private EnterpriseException AddContextTo(EnterpriseException exception, long exceptionID)
		{
			// Context items are collected fully and the reader closed before any are added to the
			// exception.
			ArrayList items = new ArrayList();

			SafeReader reader   = null;
			SqlCommand cmd      = this.CommandFor(SP_EXCEPTION_CONTEXT_FOR);

			try
			{
				SqlParameter param  = cmd.Parameters.Add(PARAM_EXCEPTION_ID, SqlDbType.BigInt);
				param.Value         = exceptionID;
            
				reader              = this.ExecuteReader(cmd);
				items               = this.PrimContextItemsFor(reader);
			}
			catch
			{
				throw;
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
				this.Close(cmd);
			}

			foreach(DictionaryEntry entry in items)
			{
				exception.AddContextItem(entry);
			}

			return exception;
		}

		private ArrayList PrimContextItemsFor(SafeReader reader)
		{
			ArrayList ret = new ArrayList();

			while(reader.Read())
			{
				Object key  = reader.GetString(FIELD_KEY);
				Object value= reader.GetString(FIELD_VALUE);
			
				ret.Add(new DictionaryEntry(key, value));
			}

			return ret;
		}

		/// <summary>
		/// Returns an empty string, never null, when the collection is null or lacks the key,
		/// because the NameValueCollection indexer yields null for a missing name.
		/// </summary>
		private string RuntimeSettingNamed(NameValueCollection runtimeSettings, string settingName)
		{
			string setting = string.Empty;

			if(runtimeSettings != null)
			{
				setting = runtimeSettings[settingName];
			}

			if(setting == null)
			{
				setting = string.Empty;
			}

			return setting;
		}

		#endregion Private methods
	}
}
