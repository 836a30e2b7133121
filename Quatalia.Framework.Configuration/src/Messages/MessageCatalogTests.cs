/*
 * Unit tests for MessageCatalog that work purely in memory. Each test starts from an empty catalog
 * created in SetUp and adds messages built with Message's constructors. The tests then check the
 * count, lookup by Oid through both MessageWith and the indexer, replacement on Add, and removal.
 * They also check the MessageNotFoundException raised for a missing key, which records that key in
 * its context.
 */
using System;
using System.Data.SqlClient;

using NUnit.Framework;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Configuration.Messages;
using Quatalia.Framework.Configuration.Messages.Exceptions;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Configuration.Messages
{
	[TestFixture]
	[Serializable]
	public class MessageCatalogTests
	{

		private const long		TEST_OID             = 10;
		private const long		TEST_OID_DOES_NOT_EXISTS  = 999;
		private const int       TIMESTAMP_LENGTH     = 8;
		private const string    TEST_MESSAGE_1       = "Add Note";      
		private const string    TEST_MESSAGE_5       = "Unable to save a note.";  
		private const string    MESSAGE_TEXT         = "No results were available for your search.";  
		private MessageCatalog	i_Catalog;
		private Message			i_MessageWithAll;
		/// <summary>
		/// An eight-byte, zero-filled version value; TIMESTAMP is a second eight-byte value with
		/// distinct bytes.
		/// </summary>
		private byte[]			NEW_TIMESTAMP        = new byte[TIMESTAMP_LENGTH];
		private byte[]			TIMESTAMP            = new byte[]{1, 2, 3, 4, 5, 6, 7, 8};
		public MessageCatalogTests() {
		}
		public MessageCatalog Catalog
		{
			get { return i_Catalog;  }
			set { i_Catalog = value; }
		}
		public Message MessageWithAll
		{
			get { return i_MessageWithAll;  }
			set { i_MessageWithAll = value; }
		}


		#region SetUp & TearDown

		[SetUp]
		public void SetUpMessageCatalogTests()
		{
			Catalog = new MessageCatalog();
		}

		[TearDown]
		public void TearDownMessageCatalogTests()
		{
			Catalog = null;
		}
		#endregion SetUp & TearDown

		#region Test Constructors / Properties

		[Test]
		public void TestConstructors()
		{
			Catalog = new MessageCatalog();
			Assert.AreEqual(0, Catalog.Count);

			MessageWithAll = new Message(TEST_OID, MESSAGE_TEXT, TIMESTAMP);
			Assert.AreEqual(MessageWithAll.Oid, 10);
			Assert.AreEqual(MessageWithAll.Text, MESSAGE_TEXT);
		
		} // TestConstructors()

		[Test]
		public void TestProperties()
		{
			MessageCatalog catalog = new MessageCatalog();
			Assert.AreEqual(0, Catalog.Count);
			Assert.IsTrue(catalog.GetType() == Catalog.GetType());
			Assert.AreEqual(typeof(MessageCatalog), catalog.GetType());
		} // TestProperties()

		#endregion Test Constructors

		#region Testing Behavior

		[Test]
		public void TestAddingMessages()
		{
			Catalog = new MessageCatalog();
			Assert.AreEqual(0, Catalog.Count);
			Message message = new Message(TEST_MESSAGE_1);
			Catalog.Add(message);
			Assert.AreEqual(1, Catalog.Count);
			Assert.AreEqual(message.Text, Catalog[0].Text);
            

			// test updating a value
			Message message2 = new Message(TEST_MESSAGE_5);
			// Both messages come from the text-only constructor. The test expects the second Add
			// to replace the first entry, leaving the count at 1 and index 0 holding the newer
			// text.
			Catalog.Add(message2);
			Assert.AreEqual(1, Catalog.Count);
			Assert.AreEqual(message2.Text, Catalog[0].Text);

		}


		[Test]
		public void TestRemovindMessages()
		{
			// Runs TestAddingMessages first, so the catalog holds one message whose text is
			// TEST_MESSAGE_5.
			TestAddingMessages();
			Assert.AreEqual(1, Catalog.Count);

			Message message = new Message(TEST_OID, TEST_MESSAGE_1, PersistentModel.NEW_VERSION);
			// This message has Oid 10 and isn't in the catalog, so Remove must leave the count
			// unchanged rather than throw.
			Catalog.Remove(message);
			Assert.AreEqual(1, Catalog.Count);

			Catalog.Add(message);
			Assert.AreEqual(2, Catalog.Count);
           
			Catalog.Remove(message);
			Assert.AreEqual(1, Catalog.Count);

			Message message2  = new Message(TEST_MESSAGE_1);
			// message2's text differs from the stored entry's, yet it removes that entry, so
			// removal must match on something other than Text.
			Catalog.Remove(message2);
			Assert.AreEqual(0, Catalog.Count);
		}


		[Test]
		public void TestMessageWith()
		{
			Assert.AreEqual(0, Catalog.Count);

			Message message = new Message(TEST_OID, TEST_MESSAGE_1, NEW_TIMESTAMP);
			Catalog.Add(message);
			// Lookup is by Oid; the returned message must carry the same text and version as the
			// one added.
			Message messageRetval = Catalog.MessageWith(message.Oid);
			Assert.AreEqual(message.Oid, messageRetval.Oid);
			Assert.AreEqual(message.Text, messageRetval.Text);
			Assert.IsTrue(messageRetval.HasVersion(message.Version));       
        }


		[Test]
		public void TestIndexer()
		{
			Assert.AreEqual(0, Catalog.Count);


			Message message = new Message(TEST_OID, TEST_MESSAGE_1, NEW_TIMESTAMP);
			Catalog.Add(message);
			// Same check as TestMessageWith, made through the long-keyed indexer.
			Message messageRetval = Catalog[message.Oid];
			Assert.AreEqual(message.Oid, messageRetval.Oid);
			Assert.AreEqual(message.Text, messageRetval.Text);
			Assert.IsTrue(messageRetval.HasVersion(message.Version));       
        }
		#endregion Behavior Tests

		#region Error Path Tests
		
		[Test]
		[ExpectedException(typeof(MessageNotFoundException))]
		public void TestMessageWithNotFound()
		{
			Assert.AreEqual(0, Catalog.Count);
			Message message = new Message(TEST_OID, TEST_MESSAGE_1, NEW_TIMESTAMP);
			Catalog.Add(message);
			try
			{
				// Oid 999 is absent, so MessageWith must throw. The catch checks that the entry
				// under Message.CONTEXT_OID holds "999", then rethrows for ExpectedException.
				Message messageRetval = Catalog.MessageWith(MessageCatalogTests.TEST_OID_DOES_NOT_EXISTS);
			}
			catch (MessageNotFoundException ex)
			{
				Assert.AreEqual(MessageCatalogTests.TEST_OID_DOES_NOT_EXISTS.ToString(),ex.Context[Message.CONTEXT_OID]);
				throw;
			}
		}

		[Test]
		[ExpectedException(typeof(MessageNotFoundException))]
		public void TestIndexerNotFound()
		{
			Assert.AreEqual(0, Catalog.Count);
			Message message = new Message(TEST_OID, TEST_MESSAGE_1, NEW_TIMESTAMP);
			Catalog.Add(message);
			try
			{
				// The indexer must fail the same way as MessageWith, recording the missing key in
				// its string form.
				Message messageRetval = Catalog[MessageCatalogTests.TEST_OID_DOES_NOT_EXISTS];
			}
			catch (MessageNotFoundException ex)
			{
				Assert.AreEqual(MessageCatalogTests.TEST_OID_DOES_NOT_EXISTS.ToString(), ex.Context[Message.CONTEXT_OID]);
				throw;
			}

		}


		#endregion Error Path Tests
        

    }

}
