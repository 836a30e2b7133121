/*
 * Integration tests that run MessageBroker against the database named by the ConnectionString
 * setting. SetUp builds the broker on a lazily opened connection and transaction, and TearDown
 * rolls that transaction back so saved rows don't outlive a test. The invalid-connection tests
 * build their own broker outside that transaction. Some assertions rely on rows already in the
 * database, such as messages 1 and 5.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

using NUnit.Framework;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Configuration.Messages;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Configuration.Messages
{
	[TestFixture]
	[Serializable]
	public class MessageBrokerTests
	{
		#region Constants

		private const string	CONFIG_CXN_STRING            = "ConnectionString";
		/// <summary>
		/// Expected text of stored message 1; TestMessages fails if that database row differs.
		/// </summary>
		private const string	TEST_MESSAGE_1               = "No notes have been created.";				// Message from DB
		private const string	TEST_MESSAGE_5               = "HIPAA Logging Service cannot be initialized: {0}";				// Message from DB
		private const string	TEST_NEW_MESSAGE             = "New Message";				// Message from DB
		private const long		NO_NOTES_MESSAGE             = 1;
		#endregion Constants

		#region Instance Variables

		private SqlConnection	i_cxn;                       // Database connection
		private SqlTransaction	i_txn;
		private MessageBroker   i_MessageBroker;
		#endregion Instance Variables

		#region Accessors

		public string ConnectionString
		{
			get
			{
				// A null result means the key is absent, and is turned into a
				// ConfigurationErrorsException so the failure names its cause.
				string retVal = ApplicationConfiguration.Settings[CONFIG_CXN_STRING];
				if (retVal == null)
				{
					throw new ConfigurationErrorsException(
						"ConnectionString setting is missing from configuartion file");
				}//end if
				return retVal;
			}//end get

		}//end ConnectionString

		public string InvalidConnectionString
		{
			// Replaces every "pid." in the configured string with "invalid."; if the string has no
			// "pid.", it comes back unchanged.
			get { return ConnectionString.Replace("pid.", "invalid."); }
		}

		private MessageBroker MessageBroker
		{
			get { return i_MessageBroker;  }
			set { i_MessageBroker = value; }
		}

		#endregion Accesors


		#region SetUp & Teardown

		[SetUp]
		public void SetUpMessageBrokerTests()
		{
			// NewTransaction opens the shared connection on first use and begins a transaction, so
			// every save in a test runs inside it.
			MessageBroker = new MessageBroker(NewTransaction);
		}

		[TearDown]
		public void TearDownMessageBrokerTests()
		{
			// rollback any uncommitted txn
			Rollback();
			MessageBroker = null;
		}
		#endregion

		#region Test Methods

		
		[Test]
		public void TestConstructors()
		{
			MessageCatalog messages = new MessageCatalog();
			Assert.IsNotNull(messages);
			Assert.AreEqual(typeof(MessageCatalog), messages.GetType());
			messages = new MessageCatalog();
			Assert.IsNotNull(messages);
			Assert.AreEqual(typeof(MessageCatalog), messages.GetType());
		}

		[Test]
		public void TestMessages()
		{			
			MessageCatalog messages = MessageBroker.Messages();
			// Installs the loaded catalog as the static MessageCatalog.Messages, which the
			// following lines read through both the indexer and MessageWith.
			MessageCatalog.Messages = messages;

			Message message = new Message();
			message = MessageCatalog.Messages[1];
			message.Text = MessageCatalog.Messages[1].Text;
			Assert.IsNotNull(messages);
			Assert.AreEqual(typeof(MessageCatalog), messages.GetType());
			Assert.AreEqual(TEST_MESSAGE_1, messages.MessageWith(1).Text);
			Assert.AreEqual(TEST_MESSAGE_5, MessageCatalog.Messages[5].Text);
			Assert.AreEqual(MessageCatalog.Messages.MessageWith(1), message);
		}

		[Test]
		[ExpectedException(typeof(Messages.Exceptions.MessageBrokerException))]
		public void TestMessagesInvalidConnectionString()
		{
			MessageBroker broker = new MessageBroker(InvalidConnectionString);
			MessageCatalog.Messages =  broker.Messages();
		}

		[Test]
		[ExpectedException(typeof(Messages.Exceptions.MessageBrokerException))]
		public void TestSaveInvalidConnectionString()
		{
			MessageBroker broker = new MessageBroker(InvalidConnectionString);
			broker.Save(new Message());
		}

	

		[Test]
		public void TestSave()
		{
			// After the save and reload the count must grow by exactly one, for example 40 before
			// and 41 after. Save copies the new Oid and row version from the procedure's result
			// row.
			MessageCatalog.Messages = MessageBroker.Messages();
			int count = MessageCatalog.Messages.Count;
			Message m = new Message(TEST_NEW_MESSAGE);
			m = MessageBroker.Save(m);
			MessageCatalog.Messages = MessageBroker.Messages();
			Assert.AreEqual(count + 1, MessageCatalog.Messages.Count);
			Assert.IsTrue(m.Oid > 0);
			Assert.IsFalse(m.HasVersion(PersistentModel.NEW_VERSION));
		}

		[Test]
		[ExpectedException(typeof(RecordContentionException))]
		public void TestSaveContentionError()
		{
			Message m = new Message(TEST_NEW_MESSAGE);
			try
			{
				MessageCatalog.Messages = MessageBroker.Messages();
				int count = MessageCatalog.Messages.Count;
				m = MessageBroker.Save(m);
				// Reuses m's Oid with NEW_VERSION, which no longer matches the stored row, so this
				// save is expected to raise RecordContentionException. The broker then attaches a
				// freshly reloaded copy as UpdatedObject.
				Message m2 = new Message(m.Oid, TEST_MESSAGE_1, PersistentModel.NEW_VERSION);
				m2 = MessageBroker.Save(m2);
			}
			catch (RecordContentionException ex)
			{
				Assert.IsNotNull(ex.UpdatedObject);
				Message updated = ex.UpdatedObject as Message;
				Assert.AreEqual(m.Oid, updated.Oid);
				Assert.AreEqual(m.Text, updated.Text);
				Assert.IsTrue(updated.HasVersion(m.Version));
				// Rethrown so ExpectedException sees it; without this the test fails even when the
				// assertions pass.
				throw;
			}
		}
		#endregion Test Methods

		#region Helpers


		private SqlConnection CurrentConnection
		{
			get
			{
				if (i_cxn == null)
				{
					i_cxn = new SqlConnection(ConnectionString);
					i_cxn.Open();
				}//end if
				return i_cxn;
			}//end get
		}//end CurrentConnection

		private SqlTransaction NewTransaction
		{
			get
			{
				// The transaction is reused until Rollback or Commit clears it, so repeated reads
				// in one test return the same transaction.
				if (i_txn == null)
					i_txn = CurrentConnection.BeginTransaction();
				return i_txn;
			}//end get
		}//end Transaction

		/// <summary>
		/// Does nothing when no transaction is open. Otherwise it undoes all work done through the
		/// transaction and clears the field, so the next NewTransaction starts fresh.
		/// </summary>
		private void Rollback()
		{
			if (i_txn != null)
			{
				i_txn.Rollback();
				i_txn.Dispose();
				i_txn = null;
			}//end if
		}//end Rollback

		private void Commit()
		{
			if (i_txn != null)
			{
				i_txn.Commit();
				i_txn.Dispose();
				i_txn = null;
			}//end if
		}//end Commit

		private void CloseConnection()
		{
			if (i_cxn != null)
			{
				Rollback();  // Don't leave anything hanging around
				i_cxn.Close();
				i_cxn.Dispose();
				i_cxn = null;
			}//end if
		}//end CloseConnection
		#endregion Helpers
	}
}
