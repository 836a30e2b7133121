/*
 * Checks that Message builds with the right oid, text and version, that its properties can be set
 * afterwards, and that a null Text is stored as an empty string. SetUp builds three fresh messages
 * before each test and TearDown drops them, so the tests share no state. Version checks go through
 * HasVersion.
 */
using System;
using NUnit.Framework;

namespace Quatalia.Framework.Configuration.Messages
{
	/// <summary>
	/// Test the methods of the <see cref="Message" /> class.
	/// </summary>
	[Serializable]
	[TestFixture]
	public class MessageTests
	{
		#region Private Constants

		private const long TEST_OID = 10;
		private const int TIMESTAMP_LENGTH = 8;
		/// <summary>
		/// An instance field rather than a constant, because C# does not allow an array constant;
		/// it is passed as the timestamp to the three-argument constructor and assigned to Version.
		/// </summary>
		private byte[] TEST_TIMESTAMP = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
		/// <summary>
		/// Failure text for the HasVersion assertions: {0} takes the expected version and {1} the
		/// version found.
		/// </summary>
		private const string MSG_INVALID_TIMESTAMP = "Timestamp comparisons failed.  Expected {0} but found {1}.";
		private const string TEST_MESSAGE_TEXT = "Test Message";

		#endregion

		#region Private Properties

		/// <summary>
		/// object used to test handling out messages with no content
		/// </summary>
		private Message EmptyMessage
		{
			get { return i_EmptyMessage; }
			set { i_EmptyMessage = value; }
		}
		Message i_EmptyMessage;

		/// <summary>
		/// object used to test handling messages when only the text value is set
		/// </summary>
		private Message MessageWithText
		{
			get { return i_MessageWithText; }
			set { i_MessageWithText = value; }
		}
		Message i_MessageWithText;

		/// <summary>
		/// object used to test handling messages when all values are set
		/// </summary>
		private Message MessageWithAll
		{
			get { return i_MessageWithAll; }
			set { i_MessageWithAll = value; }
		}
		Message i_MessageWithAll;

		#endregion

		#region Test Setup/TearDown methods

		/// <summary>
		/// SetUp for all MessageTests tests.
		/// </summary>
		[SetUp]
		public void SetUpMessageTests()
		{
			// Rebuilt before every test, because TestProperties changes EmptyMessage in place. The
			// parameterless constructor chains to Message(string.Empty) and on to the
			// three-argument constructor with NEW_OID and NEW_VERSION.
			EmptyMessage = new Message();
			MessageWithText = new Message( TEST_MESSAGE_TEXT );
			MessageWithAll = new Message( TEST_OID, TEST_MESSAGE_TEXT, TEST_TIMESTAMP );
		}

		/// <summary>
		/// TearDown for all MessageTests tests.
		/// </summary>
		[TearDown]
		public void TearDownMessageTests()
		{
			// Clearing the references means no test can see a message left over from an earlier
			// one.
			EmptyMessage = null;
			MessageWithText = null;
			MessageWithAll = null;
		}

		#endregion

		#region Test Methods

		/// <summary>
		/// Test basic construction of various Message objects.
		/// </summary>
		[Test]
		public void TestConstructors()
		{
			// A message made without an oid or timestamp should carry the NEW_OID and NEW_VERSION
			// defaults passed down by the constructor chain.
			Assert.AreEqual( Persistence.PersistentModel.NEW_OID, EmptyMessage.Oid );
			Assert.AreEqual( String.Empty, EmptyMessage.Text );
			Assert.AreEqual( true, EmptyMessage.HasVersion( Persistence.PersistentModel.NEW_VERSION ), 
				string.Format( MSG_INVALID_TIMESTAMP, Persistence.PersistentModel.NEW_VERSION, EmptyMessage.Version ) );

			Assert.AreEqual( Persistence.PersistentModel.NEW_OID, MessageWithText.Oid );
			Assert.AreEqual( TEST_MESSAGE_TEXT, MessageWithText.Text );
			Assert.AreEqual( true, EmptyMessage.HasVersion( Persistence.PersistentModel.NEW_VERSION ),
				string.Format( MSG_INVALID_TIMESTAMP, Persistence.PersistentModel.NEW_VERSION, EmptyMessage.Version ) );
			
			// The three-argument constructor hands the oid and timestamp to the base class and
			// assigns the text through the Text setter.
			Assert.AreEqual( TEST_OID, MessageWithAll.Oid );
			Assert.AreEqual( TEST_MESSAGE_TEXT, MessageWithAll.Text );
			Assert.AreEqual( true, MessageWithAll.HasVersion( TEST_TIMESTAMP ),
				string.Format( MSG_INVALID_TIMESTAMP, Persistence.PersistentModel.NEW_VERSION, MessageWithAll.Version ) );
		}

		/// <summary>
		/// Test the various physical properties of the Message object.
		/// </summary>
		[Test]
		public void TestProperties()
		{
			Assert.AreEqual( Persistence.PersistentModel.NEW_OID, EmptyMessage.Oid );
			Assert.AreEqual( String.Empty, EmptyMessage.Text );
			// These assertions expect DisplayString and PrintString to follow Text, while ToString
			// gives the type's full name instead of the text.
			Assert.AreEqual( String.Empty, EmptyMessage.DisplayString );
			Assert.AreEqual( String.Empty, EmptyMessage.PrintString );
			Assert.AreEqual( EmptyMessage.GetType().FullName, EmptyMessage.ToString() );
			Assert.AreEqual( true, EmptyMessage.HasVersion( Persistence.PersistentModel.NEW_VERSION ),
				string.Format( MSG_INVALID_TIMESTAMP, Persistence.PersistentModel.NEW_VERSION, EmptyMessage.Version ) );

			// Assigning oid, text and version after construction must give the same readings as
			// passing them to the constructor.
			EmptyMessage.Oid = TEST_OID;
			EmptyMessage.Text = TEST_MESSAGE_TEXT;
			EmptyMessage.Version = TEST_TIMESTAMP;

			Assert.AreEqual( TEST_OID, EmptyMessage.Oid );
			Assert.AreEqual( TEST_MESSAGE_TEXT, EmptyMessage.Text );
			Assert.AreEqual( TEST_MESSAGE_TEXT, EmptyMessage.DisplayString );
			Assert.AreEqual( TEST_MESSAGE_TEXT, EmptyMessage.PrintString );
			Assert.AreEqual( true, EmptyMessage.HasVersion( TEST_TIMESTAMP ), 
				string.Format( MSG_INVALID_TIMESTAMP, Persistence.PersistentModel.NEW_VERSION, MessageWithAll.Version ) );
		}

		/// <summary>
		/// Verify the proper working of the <see cref="Message.Text" /> properties.
		/// </summary>
		[Test]
		public void TestTextWithNull()
		{
			Message myMessage = new Message();

			Assert.AreEqual( Persistence.PersistentModel.NEW_OID, myMessage.Oid );
			Assert.AreEqual( String.Empty, myMessage.Text );
			Assert.AreEqual( String.Empty, myMessage.DisplayString );
			Assert.AreEqual( String.Empty, myMessage.PrintString );
			Assert.AreEqual( myMessage.GetType().FullName, myMessage.ToString() );
						 
			// The Text setter turns null into string.Empty, so Text, DisplayString and PrintString
			// all read as empty rather than null.
			myMessage.Text = null;
			Assert.AreEqual( String.Empty, myMessage.Text );
			Assert.AreEqual( String.Empty, myMessage.DisplayString );
			Assert.AreEqual( String.Empty, myMessage.PrintString );
			Assert.AreEqual( myMessage.GetType().FullName, myMessage.ToString() );

			// A non-null value is stored unchanged, which shows the null case leaves later
			// assignments working.
			myMessage.Text = TEST_MESSAGE_TEXT;
			Assert.AreEqual( TEST_MESSAGE_TEXT, myMessage.Text );
			Assert.AreEqual( TEST_MESSAGE_TEXT, myMessage.DisplayString );
			Assert.AreEqual( TEST_MESSAGE_TEXT, myMessage.PrintString );
			Assert.AreEqual( myMessage.GetType().FullName, myMessage.ToString() );
		}

		#endregion
	}
}
