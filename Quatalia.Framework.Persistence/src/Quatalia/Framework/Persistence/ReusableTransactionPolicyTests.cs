using System;
using System.Data;
using System.Data.SqlClient;
using NUnit.Framework;
using Quatalia.Framework.Configuration;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Test fixture to test several Policies and Brokers.  Using connection strings,
	/// the persistant data sets are confirmed to be the same.
	/// </summary>
	[TestFixture]
	public class ReusableTransactionPolicyTests
	{
		#region Test-specific Named resources
		private const string CXN_PROPERTY_NAME								= "ConnectionString";
		private const string CXN_NO_PERSISTENT_SECURITY_INFO_NAME				= "NoSecurityInfo.ConnectionString";
		private const string CXN_PERSISTENT_SECURITY_INFO_NAME					= "PersistedSecurityInfo.ConnectionString";

		private const string SQL_STORED_PROCEDURE							= "AllMessages";
		private const string SQL_NON_QUERY									= "SET NOCOUNT OFF";

		/// <summary>
		/// Depends on the database: it must equal the first column of the first row returned by the
		/// stored procedure.
		/// </summary>
		private const int    TEST_SCALAR_VALUE					= 1;
		/// <summary>
		/// SqlCommand.ExecuteNonQuery returns -1 for statements other than INSERT, UPDATE and
		/// DELETE, such as a SET statement.
		/// </summary>
		private const int    TEST_RECORD_COUNT					= -1;

		private static readonly string CXN_STRING = ApplicationConfiguration.Settings["ConnectionString"];
		/// <summary>
		/// The tests expect a broker to report the configured string with this suffix appended,
		/// e.g. "A=1" becomes "A=1;Persist Security Info=true".
		/// </summary>
		private static readonly string CXN_STRING_WITH_SECURITY_INFO = ApplicationConfiguration.Settings["ConnectionString"] + ";Persist Security Info=true";
		#endregion

		#region Private Fields
		private DefaultBroker i_singleBroker;
		private DefaultBroker i_multiBroker;

		private SqlConnection i_connection;
		private SqlTransaction i_transaction;
		#endregion

		#region Setup Method
		[SetUp]
		public void Initialize()
		{
			SingleBroker = new DefaultBroker(CXN_STRING);
			Connection = SingleBroker.NewConnection();
			Transaction = SingleBroker.NewTransaction();
			// MultiBroker is built on the transaction just opened, so every test exercises a
			// broker that reuses an existing transaction rather than opening its own.
			MultiBroker = new DefaultBroker(Transaction);
		}
		#endregion

		#region TearDown Method
		[TearDown]
		public void Dispose()
		{
			if (Transaction != null)
			{
				// The transaction is disposed before its connection is closed. Disposing an
				// uncommitted SqlTransaction rolls it back, so nothing the tests run is kept.
				Transaction.Dispose();
				Transaction = null;
			}

			if (Connection != null)
			{
				Connection.Close();
				Connection = null;
			}

			SingleBroker = null;
			MultiBroker = null;
		}
		#endregion

		#region Test Methods
		/// <summary>
		/// Tests the Close method of the AbstractComponent
		/// passing in NULL to close the connection.
		/// </summary>
		[Test]
		public void TestCloseWithNullCmd()
		{
			//Testing null commands should not do anything or fail.
			MultiBroker.Close(null);

			// Closing a command that was created but never executed must also succeed.
			SqlCommand cmd = MultiBroker.CommandFor(SQL_STORED_PROCEDURE);

			MultiBroker.Close(cmd);
		}

		/// <summary>
		/// Test ExecuteReader method
		/// Verify proper number of fields retrieved.
		/// </summary>
		[Test]
		public void TestExecuteReader()
		{
			SqlCommand cmd		= MultiBroker.CommandFor(SQL_STORED_PROCEDURE);

			SafeReader rdr	= MultiBroker.ExecuteReader(cmd);

			int fieldCount		= rdr.FieldCount;

			rdr.Close();

			// The stored procedure is expected to return exactly three columns.
			Assert.AreEqual(3, fieldCount, "Wrong values retrieved");
		}

		/// <summary>
		/// Test ExecuteScalar method
		/// Verify the property value retrieved.
		/// </summary>
		[Test]
		public void TestExecuteScalar()
		{
			SqlCommand cmd		= MultiBroker.CommandFor(SQL_STORED_PROCEDURE); 

			object scalarValue	= MultiBroker.ExecuteScalar(cmd);

			Assert.AreEqual(TEST_SCALAR_VALUE, scalarValue, "Scalar value does not match");
		}

		/// <summary>
		/// Test ExecuteNonQuery method
		/// Verify the property value retrieved.
		/// </summary>
		[Test]
		public void TestExecuteNonQuery()
		{
			SqlCommand cmd		= MultiBroker.CommandFor(SQL_NON_QUERY);

			// The command type is set to Text because SQL_NON_QUERY is a statement, not a
			// procedure name.
			cmd.CommandType = CommandType.Text;
			int recordCount		= MultiBroker.ExecuteNonQuery(cmd);

			Assert.AreEqual(TEST_RECORD_COUNT, recordCount, "Record Counts do not match");
		}

		/// <summary>
		/// Tests the TransactionFor method of AbstractBroker.  Verifies the multiuse broker re-uses the given transaction.
		/// </summary>
		[Test]
		public void TestTransaction()
		{
			Assert.AreEqual(this.Transaction, MultiBroker.Transaction, "Transaction not re-used for multiuse broker");
			// Asking a transaction-bound broker for a new transaction must hand back the same one.
			Assert.AreEqual(this.Transaction, MultiBroker.NewTransaction(), "Transaction not re-used for multiuse broker");

			SqlCommand sqlCmd = Connection.CreateCommand();
			// This command is created on the test connection with no transaction attached;
			// TransactionFor must still return the shared transaction.
			SqlTransaction transaction = MultiBroker.TransactionFor(sqlCmd);

			Assert.AreEqual(this.Transaction, transaction, "Transaction not re-used for multiuse broker command");
		}

		/// <summary>
		/// Tests to ensure the connection string property returns the persist security info 
		/// setting for a brokers connection string property.
		/// </summary>
		[Test]
		public void TestConnectionString()
		{
			//NOTE: Connection string value should contain persist security info parameter and be set to TRUE
			//NOTE: When using strings in test methods, they should be given constants for ease of reading as well as 
			//		so they only have to be changed in one place if needed later on.
			Assert.AreEqual(CXN_STRING_WITH_SECURITY_INFO, SingleBroker.ConnectionString);
			// A broker built from a transaction must report the same connection string as one
			// built from the string.
			Assert.AreEqual(SingleBroker.ConnectionString, MultiBroker.ConnectionString);
		}

		/// <summary>
		/// Tests to ensure the ConnectionString value is correct when no persist security
		/// information is present in the config file.
		/// </summary>
		[Test, ExpectedException(typeof(System.Configuration.ConfigurationErrorsException))]
		public void TestConnectionStringWithNoSecurityInfo()
		{
			//Setup our broker to do our test...
			//NOTE: When using strings in test methods, they should be given constants for ease of reading as well as 
			//		so they only have to be changed in one place if needed later on.
			string cxnString = ApplicationConfiguration.Settings[CXN_NO_PERSISTENT_SECURITY_INFO_NAME];
			DefaultBroker broker = new DefaultBroker(cxnString);
			SqlConnection sqlConnection = broker.NewConnection();
			SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
			DefaultBroker nextBroker = new DefaultBroker(sqlTransaction);

			try
			{
				//Assert our setup and we want an exception!
				Assert.AreEqual(cxnString, broker.ConnectionString);
				// This read is where the expected ConfigurationErrorsException should come from,
				// when the configured string lacks Persist Security Info. The finally block still
				// rolls back.
				cxnString = nextBroker.ConnectionString;
			}
			finally //Clean-up our test (don't want any type of rollback or 'fail' due to leftover persistence).
			{
				//Cleanup our test setup...
				sqlTransaction.Rollback();
				// The transaction is rolled back and disposed before its connection, so no test
				// data is kept.
				sqlTransaction.Dispose();
				sqlConnection.Dispose();
			}
		}

		/// <summary>
		/// Tests to ensure the ConnectionString value is correct when persist security
		/// information is present in the config file.
		/// </summary>
		[Test]
		public void TestConnectionStringWithExistingPersistSecurityInfo()
		{
			//Setup our broker to do our test...
			//NOTE: When using strings in test methods, they should be given constants for ease of reading as well as 
			//		so they only have to be changed in one place if needed later on.
			string cxnString = ApplicationConfiguration.Settings[CXN_PERSISTENT_SECURITY_INFO_NAME];
			DefaultBroker broker = new DefaultBroker(cxnString);
			SqlConnection sqlConnection = broker.NewConnection();
			SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
			DefaultBroker nextBroker = new DefaultBroker(sqlTransaction);

			try
			{
				//Assert our setup...
				Assert.AreEqual(cxnString, broker.ConnectionString);
				// When the configured string already carries Persist Security Info, both brokers
				// return it unchanged.
				Assert.AreEqual(cxnString, nextBroker.ConnectionString);
			}
			finally //Clean-up our test (don't want any type of rollback or 'fail' due to leftover persistence).
			{
				//Cleanup our test setup...
				sqlTransaction.Rollback();
				sqlTransaction.Dispose();
				sqlConnection.Dispose();
			}
		}

		#endregion Test Methods

		#region Private Properties
		/// <summary>
		/// Property used to retrieve and update the single broker for the test class.
		/// </summary>
		private DefaultBroker SingleBroker
		{
			get { return i_singleBroker; }
			set { i_singleBroker = value; }
		}

		/// <summary>
		/// Property used to retrieve and update the sql transaction for the test class.
		/// </summary>
		private SqlTransaction Transaction
		{
			get { return i_transaction; }
			set { i_transaction = value; }
		}

		/// <summary>
		/// Property used to retrieve and update the sql connection for the test class.
		/// </summary>
		private SqlConnection Connection
		{
			get { return i_connection; }
			set { i_connection = value; }
		}

		/// <summary>
		/// Property used to retrieve and update the multi broker for the test class.
		/// </summary>
		private DefaultBroker MultiBroker
		{
			get { return i_multiBroker; }
			set { i_multiBroker = value; }
		}
		#endregion
	}

	/// <summary>
	/// Wrapper class used in testing to allow reproduction of abstract instance methods.
	/// </summary>
	class DefaultBroker : AbstractBroker
	{
		#region Public Wrappers For Instance Methods
		/// <summary>
		/// Each wrapper hides a protected base member with a public one of the same signature so
		/// the tests can call it. No behavior is added.
		/// </summary>
		public new void Close(SqlCommand cmd)
		{
			base.Close(cmd);
		}

		public new SqlCommand CommandFor(String storedProcName)
		{
			return base.CommandFor(storedProcName);
		}

		public new SqlConnection NewConnection()
		{
			return base.NewConnection();
		}

		public new SqlTransaction NewTransaction()
		{
			return base.NewTransaction();
		}

		public new SqlTransaction TransactionFor(SqlCommand cmd)
		{
			return base.TransactionFor(cmd);
		}

		public new SafeReader ExecuteReader(SqlCommand cmd)
		{
			return base.ExecuteReader(cmd);
		}

		public new object ExecuteScalar(SqlCommand cmd)
		{
			return base.ExecuteScalar(cmd);
		}

		public new int ExecuteNonQuery(SqlCommand cmd)
		{
			return base.ExecuteNonQuery(cmd);
		}

		public new void Commit(System.Data.SqlClient.SqlTransaction txn)
		{
			base.Commit(txn);
		}

		public new void Rollback(System.Data.SqlClient.SqlTransaction txn)
		{
			base.Rollback(txn);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Exposes the execution policy property.
		/// </summary>
		public new ExecutionPolicy Policy
		{
			get { return base.Policy; }
			set { base.Policy = value; }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Builds a broker from a connection string.
		/// </summary>
		public DefaultBroker(string cxnString) : base(cxnString)
		{
		}

		/// <summary>
		/// Builds a broker that reuses the given transaction.
		/// </summary>
		public DefaultBroker(SqlTransaction txn) : base(txn)
		{
		}

		#endregion Constructors
	}
}
