using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Base of the SQL Server brokers. A broker built from a connection string runs each command
	/// on a connection of its own (ExecutionPolicy.NewConnection); one built from a transaction
	/// runs every command on that transaction (ExecutionPolicy.ReusableTransaction), so several
	/// brokers can share it.
	/// </summary>
	[Serializable]
	public abstract class AbstractBroker
	{
		#region Constants

		private const string KEY_PERSIST_SECURITY_INFO		= "Persist Security Info";
		private const string KEY_PERSIST_SECURITY_INFO_ALT	= "PersistSecurityInfo";
		private const string PERSIST_SECURITY_INFO_TRUE		= ";Persist Security Info=true";

		/// <summary>
		/// The error number a stored procedure raises when the version it is given is not the
		/// stored one; it is turned into a RecordContentionException.
		/// </summary>
		private const int ERR_RECORD_CONTENTION				= 50001;

		private const string ERR_NO_SECURITY_INFO			= "The connection string of a shared transaction cannot be read back: its connection string must set Persist Security Info=true.";
		#endregion Constants

		#region Fields
		private string i_ConnectionString;
		[NonSerialized]
		private SqlTransaction i_Transaction;
		private ExecutionPolicy i_Policy;
		#endregion Fields

		#region Properties

		/// <summary>
		/// The connection string the broker connects with. A string without Persist Security Info
		/// gets Persist Security Info=true appended, so an opened connection still reports its
		/// password. A transaction-bound broker reads the string of the transaction's connection and
		/// throws ConfigurationErrorsException when that string does not persist security info.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				if (Transaction == null)
				{
					return i_ConnectionString;
				}
				string retVal = Transaction.Connection.ConnectionString;
				if (!new SqlConnectionStringBuilder(retVal).PersistSecurityInfo)
				{
					throw new ConfigurationErrorsException(ERR_NO_SECURITY_INFO);
				}
				return retVal;
			}
			protected set { i_ConnectionString = WithSecurityInfo(value); }
		}

		/// <summary>
		/// The transaction the broker was built with, or null.
		/// </summary>
		public SqlTransaction Transaction
		{
			get { return i_Transaction; }
		}

		protected ExecutionPolicy Policy
		{
			get { return i_Policy; }
			set { i_Policy = value; }
		}
		#endregion Properties

		#region Protected Methods

		/// <summary>
		/// A stored-procedure command on the broker's transaction, or on a newly opened connection.
		/// </summary>
		protected SqlCommand CommandFor(string storedProcName)
		{
			SqlCommand retVal = null;
			if (Policy == ExecutionPolicy.ReusableTransaction)
			{
				retVal = new SqlCommand(storedProcName, Transaction.Connection, Transaction);
			}
			else
			{
				retVal = new SqlCommand(storedProcName, NewConnection());
			}
			retVal.CommandType = CommandType.StoredProcedure;
			return retVal;
		}

		/// <summary>
		/// Disposes the command, and closes its connection when the command had one of its own. A
		/// null command is ignored.
		/// </summary>
		protected void Close(SqlCommand cmd)
		{
			if (cmd == null)
			{
				return;
			}
			if (Policy == ExecutionPolicy.NewConnection && cmd.Connection != null)
			{
				cmd.Connection.Close();
			}
			cmd.Dispose();
		}

		protected void Close(SafeReader reader)
		{
			if (reader != null)
			{
				reader.Close();
			}
		}

		/// <summary>
		/// An opened connection on the broker's connection string.
		/// </summary>
		protected SqlConnection NewConnection()
		{
			SqlConnection retVal = new SqlConnection(ConnectionString);
			retVal.Open();
			return retVal;
		}

		/// <summary>
		/// The broker's own transaction, or else a transaction begun on a new connection.
		/// </summary>
		protected SqlTransaction NewTransaction()
		{
			if (Transaction != null)
			{
				return Transaction;
			}
			return NewConnection().BeginTransaction();
		}

		/// <summary>
		/// The transaction a command of this broker runs in: the broker's own, else the command's.
		/// </summary>
		protected SqlTransaction TransactionFor(SqlCommand cmd)
		{
			return (Transaction != null) ? Transaction : cmd.Transaction;
		}

		protected SafeReader ExecuteReader(SqlCommand cmd)
		{
			try
			{
				return new SafeReader(cmd.ExecuteReader());
			}
			catch (SqlException ex) when (ex.Number == ERR_RECORD_CONTENTION)
			{
				throw new RecordContentionException(ex.Message, ex);
			}
		}

		protected object ExecuteScalar(SqlCommand cmd)
		{
			try
			{
				return cmd.ExecuteScalar();
			}
			catch (SqlException ex) when (ex.Number == ERR_RECORD_CONTENTION)
			{
				throw new RecordContentionException(ex.Message, ex);
			}
		}

		protected int ExecuteNonQuery(SqlCommand cmd)
		{
			try
			{
				return cmd.ExecuteNonQuery();
			}
			catch (SqlException ex) when (ex.Number == ERR_RECORD_CONTENTION)
			{
				throw new RecordContentionException(ex.Message, ex);
			}
		}

		protected void Commit(SqlTransaction txn)
		{
			txn.Commit();
		}

		protected void Rollback(SqlTransaction txn)
		{
			txn.Rollback();
		}
		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Appends Persist Security Info=true to a non-empty string that does not name the setting; a
		/// malformed string is kept as given, so it fails where a connection is opened.
		/// </summary>
		private static string WithSecurityInfo(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				return connectionString;
			}
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			try
			{
				builder.ConnectionString = connectionString;
			}
			catch (ArgumentException)
			{
				return connectionString;
			}
			if (builder.ContainsKey(KEY_PERSIST_SECURITY_INFO) || builder.ContainsKey(KEY_PERSIST_SECURITY_INFO_ALT))
			{
				return connectionString;
			}
			return connectionString + PERSIST_SECURITY_INFO_TRUE;
		}
		#endregion Private Methods

		#region Constructors

		/// <summary>
		/// A broker that opens a connection of its own for each command.
		/// </summary>
		protected AbstractBroker(string connectionString)
		{
			ConnectionString = connectionString;
			Policy = ExecutionPolicy.NewConnection;
		}

		/// <summary>
		/// A broker that runs every command on the given transaction.
		/// </summary>
		protected AbstractBroker(SqlTransaction txn)
		{
			i_Transaction = txn;
			Policy = ExecutionPolicy.ReusableTransaction;
		}
		#endregion Constructors
	}
}
