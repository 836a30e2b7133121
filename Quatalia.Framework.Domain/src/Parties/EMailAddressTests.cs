/*
 * Specifies by example how EMailAddress parses and validates addresses, both from one full string
 * and from a separate mail box and host. Valid cases must split into the expected MailBox and Host
 * and round-trip through AsString. Invalid cases must raise InvalidEMailAddressException from
 * either constructor, from the Text setter or from Parse. Other tests fix how equality behaves: it
 * is expected to ignore letter case and to reject strings and null. Validate is expected to turn
 * false once MailBox is emptied.
 */
using System.Web;

using NUnit.Framework;

using Quatalia.Framework.Persistence;
using Quatalia.Framework.Domain.Parties.Exceptions;
using Quatalia.Framework.Domain.Parties;

namespace Quatalia.Framework.Domain.Parties		
{
	/// <summary>
	/// Tests for the EMailAddress class.
	/// </summary>
	[TestFixture()]
	public class EMailAddressTests
	{
		#region Constants

		/// <summary>
		/// Format arguments are the expected value, the actual value, and then the full address
		/// under test.
		/// </summary>
		private const string MSG_WRONG_MAILBOX = "Wrong value for MailBox. Expected '{0}' but was '{1}'. E-Mail address: '{2}'.";
		private const string MSG_WRONG_HOST = "Wrong value for Host. Expected '{0}' but was '{1}'. E-Mail address: '{2}'.";
		/// <summary>
		/// Format arguments are the expected address, the AsString result, the mail box and the
		/// host.
		/// </summary>
		private const string MSG_WRONG_ADDRESS = "Wrong e-mail address. Expected '{0}' but was '{1}'. Mail box: '{2}', host: {3}.";
		private const string MSG_PARSED_INVALID_ADDRESS = "Parsing didn't fail for an invalid e-mail address: '{0}'";
		private const string MSG_FAILED_PARSING_VALID_ADDRESS = "Parsing failed for a valid e-mail address: '{0}'";

		#endregion
		
		#region Initialization and Cleanup
		/// <summary>
		/// The SetUp for all the e-mail address tests
		/// </summary>
		[SetUp]
		public void SetUpEMailAddressTests()
		{}

		/// <summary>
		/// The teardown for the e-mail address tests.
		/// </summary>
		[TearDown]
		public void TearDownEMailAddressTests()
		{}
		#endregion

		#region Test methods

		[Test]
		public void TestValidEMailAddresses()
		{
			// These cases fix the lower bounds: mail box and host parts of a single character must
			// be accepted, and a host may mix letters, digits and dots.
			CheckValidEMailAddressUsing("abc@def.com", "abc", "def.com");
			CheckValidEMailAddressUsing("john.smith@abc.net", "john.smith", "abc.net");
			CheckValidEMailAddressUsing("abc@def.ghi.com", "abc", "def.ghi.com");
			CheckValidEMailAddressUsing("abc@Def123.com", "abc", "Def123.com");
			CheckValidEMailAddressUsing("a@bc.com", "a", "bc.com");
			CheckValidEMailAddressUsing("ab@c.com", "ab", "c.com");
			CheckValidEMailAddressUsing("a@b.com", "a", "b.com");
		}

		[Test]
		public void TestInvalidEMailAddresses()
		{
			// One-string cases
			CheckInvalidEMailAddressUsing("");
			// Whitespace-only input must be rejected like the empty string, and so must a lone '@'
			// or a space inside the mail box.
			CheckInvalidEMailAddressUsing("   ");
			CheckInvalidEMailAddressUsing("@");
			CheckInvalidEMailAddressUsing(" @ ");
			CheckInvalidEMailAddressUsing("a b@abc.com");
			CheckInvalidEMailAddressUsing("a@b@abc.com");
			// A dot may not open or close the mail box, and the mail box may not start with a
			// digit, though digits are accepted in the host.
			CheckInvalidEMailAddressUsing(".abc@def.com");
			CheckInvalidEMailAddressUsing("abc.@def.com");
			CheckInvalidEMailAddressUsing("1abc@def.com");
			// Two-string cases
			CheckInvalidEMailAddressUsing("", "");
			// The two-string constructor must apply the same rules to each part; an '@' inside the
			// mail box is rejected, not split off.
			CheckInvalidEMailAddressUsing("   ", "    ");
			CheckInvalidEMailAddressUsing("   ", "abc.net");
			CheckInvalidEMailAddressUsing("abc", " ");
			CheckInvalidEMailAddressUsing("@", "abc.net");
			CheckInvalidEMailAddressUsing("a b", "abc.com");
			CheckInvalidEMailAddressUsing("a@b", "abc.com");
			CheckInvalidEMailAddressUsing(".abc", "def.com");
			CheckInvalidEMailAddressUsing("abc.", "def.com");
			CheckInvalidEMailAddressUsing("1abc", "def.com");
		}

		/// <summary>
		/// Tests AsString using the one string constructor.
		/// </summary>
		[Test]
		public void TestAsStringFromAddress()
		{
			// One string constructor
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			Assert.AreEqual("abc@def.com", emailAddress.AsString());
		}

		[Test]
		public void TestAsStringFromHostAndMailBox()
		{
			// Two string constructor
			EMailAddress emailAddress = new EMailAddress("abc", "def.com");
			// AsString joins the mail box and host with a single '@', which gives the same text
			// the one-string constructor takes.
			Assert.AreEqual("abc@def.com", emailAddress.AsString());
		}
		
		/// <summary>
		/// Tests setting a valid Text.
		/// </summary>
		[Test]
		public void TestSetValidEMailAddress()
		{
			EMailAddress emailAddress = new EMailAddress("abc1@def1.com");
			// Setting Text reparses the address, so both AsString and Text must reflect the new
			// value and not the one given to the constructor.
			emailAddress.Text = "abc@def.com";
			Assert.AreEqual("abc@def.com", emailAddress.AsString());
			Assert.AreEqual("abc@def.com", emailAddress.Text);
		}

		/// <summary>
		/// Tests setting an invalid Text with a missing '@'.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidEMailAddressException))]
		public void TestSetInvalidEMailAddress1()
		{
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			// The setter is expected to validate, so the missing '@' throws here and not at some
			// later use.
			emailAddress.Text = "abcdef.com";
		}

		/// <summary>
		/// Sets an invalid Text with a mail box that starts with a number.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidEMailAddressException))]
		public void TestSetInvalidEMailAddress2()
		{
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			emailAddress.Text = "1ab@cdef.com";
		}

		/// <summary>
		/// Tests setting an empty Text.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidEMailAddressException))]
		public void TestSetInvalidEMailAddress3()
		{
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			emailAddress.Text = "";
		}

		/// <summary>
		/// Sets an invalid Text with 2 '@'.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidEMailAddressException))]
		public void TestSetInvalidEMailAddress4()
		{
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			emailAddress.Text = "ase@sdfd@sdfsd.net";
		}
		/// <summary>
		/// Sets an invalid Text with a space.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidEMailAddressException))]
		public void TestSetInvalidEMailAddress5()
		{
			EMailAddress emailAddress = new EMailAddress("abc@def.com");
			emailAddress.Text = "ase sdfd@sdfsd.net";
		}
		#endregion

		#region Helper methods

		private void CheckValidEMailAddressUsing(string emailAddress, string mailBox, string host)
		{
			EMailAddress newEMail;
			try
			{
				newEMail = new EMailAddress(emailAddress);
				// An AssertionException from these checks is not caught below, since the catch
				// only handles InvalidEMailAddressException, so a wrong part fails with its own
				// message.
				Assert.AreEqual(mailBox, newEMail.MailBox, string.Format(MSG_WRONG_MAILBOX, mailBox, newEMail.MailBox, emailAddress));
				Assert.AreEqual(host, newEMail.Host, string.Format(MSG_WRONG_HOST, host, newEMail.Host, emailAddress));
			}
			catch (InvalidEMailAddressException)
			{
				Assert.Fail(string.Format(MSG_FAILED_PARSING_VALID_ADDRESS, emailAddress));
			}

			try
			{
				// Rebuilds the address from its parts, which checks both that the two-string
				// constructor accepts them and that AsString gives back the original text exactly.
				newEMail = new EMailAddress(mailBox, host);
				Assert.AreEqual(mailBox, newEMail.MailBox, string.Format(MSG_WRONG_MAILBOX, mailBox, newEMail.MailBox, emailAddress));
				Assert.AreEqual(host, newEMail.Host, string.Format(MSG_WRONG_HOST, host, newEMail.Host, emailAddress));
				Assert.AreEqual(emailAddress, newEMail.AsString(), string.Format(MSG_WRONG_ADDRESS, emailAddress, newEMail.AsString(), mailBox, host));
			}
			catch (InvalidEMailAddressException)
			{
				Assert.Fail(string.Format(MSG_FAILED_PARSING_VALID_ADDRESS, emailAddress));
			}
		}

		private void CheckInvalidEMailAddressUsing(string emailAddress)
		{
			// Only InvalidEMailAddressException counts as the expected outcome; an exception of
			// any other type escapes the catch and surfaces as a test error, not as a failure.
			bool caughtException = false;
			try
			{
				EMailAddress unused = new EMailAddress(emailAddress);
			}
			catch (InvalidEMailAddressException)
			{
				caughtException = true;
			}
			if (! caughtException)
			{
				throw new AssertionException(string.Format(MSG_PARSED_INVALID_ADDRESS, emailAddress));
			}
		}

		private void CheckInvalidEMailAddressUsing(string mailBox, string host)
		{
			bool caughtException = false;
			try
			{
				EMailAddress unused = new EMailAddress(mailBox, host);
			}
			catch (InvalidEMailAddressException)
			{
				caughtException = true;
			}
			if (! caughtException)
			{
				throw new AssertionException(string.Format(MSG_PARSED_INVALID_ADDRESS, mailBox + "@" + host));
			}
		}

		[Test]
		public void TestEquality()
		{
			// Same value
			EMailAddress emailOne = new EMailAddress("nospam@nospam.com");
			Assert.AreEqual(emailOne, emailOne);
			// Equal but different instances
			EMailAddress emailTwo = new EMailAddress("NoSpam@NoSpam.COM");
			Assert.AreEqual(emailTwo, emailTwo);
			Assert.AreEqual(emailOne, emailTwo);
			Assert.AreNotSame(emailOne, emailTwo);
			// Diferent values
			EMailAddress emailThree = new EMailAddress("different@nospam.com");
			Assert.AreNotEqual(emailOne, emailThree);
		}

		[Test]
		public void TestEqualityWithForeignObjects()
		{
			EMailAddress emailPoint = new EMailAddress("nospam@nospam.com");
			// A string with the same text must not compare equal, so Equals has to check the type
			// and not only the text.
			object equalPoint = "NoSpam@NoSpam.COM";
			Assert.AreNotEqual( emailPoint, equalPoint );
			Assert.AreNotSame( emailPoint, equalPoint ); // redundant, but better safe than sorry...
		}

		[Test]
		public void TestEqualityWithNullContactPoints()
		{
			EMailAddress emailPoint = new EMailAddress("nospam@nospam.com");
			EMailAddress nullPoint = null;
			// Equals must return false for null rather than throw.
			Assert.AreNotEqual(emailPoint, nullPoint);
			Assert.AreNotSame(emailPoint, nullPoint);
		}

		[Test]
		public void TestValidation()
		{
			EMailAddress emailPoint = new EMailAddress("nospam@nospam.com");
			Assert.IsTrue(emailPoint.Validate());
			// Assigning MailBox directly is not expected to throw; Validate is the call that
			// reports the empty mail box.
			emailPoint.MailBox = string.Empty;
			Assert.IsFalse(emailPoint.Validate());
		}

		[Test]
		public void TestParsing()
		{
			EMailAddress emailPoint = new EMailAddress("nospam@nospam.com");
			// Parse on an existing instance must accept the new address, and the check that
			// follows builds fresh instances from the same text.
			emailPoint.Parse("john.doe@company.com");
			CheckValidEMailAddressUsing("john.doe@company.com", "john.doe", "company.com");
		}

		[Test]
		[ExpectedException( typeof( InvalidEMailAddressException ) )]
		public void TestParsingInvalidAddress()
		{
			EMailAddress emailPoint = new EMailAddress("nospam@nospam.com");
			// Text with no '@' must make Parse throw.
			emailPoint.Parse("company.com");
		}
		#endregion
	}
}
