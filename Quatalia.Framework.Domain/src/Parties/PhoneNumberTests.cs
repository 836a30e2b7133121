/*
 * Exercises PhoneNumber: building it from strings and from separate parts, rendering it as US,
 * international and unformatted text, writing its properties, equality, validation and parsing.
 * SetUp rebuilds seven fixture numbers before every test, so a test that changes one, such as
 * TestWriteProperties, leaves the others unaffected. The constants at the end supply both the
 * input strings and their numeric parts. Expected outputs are rebuilt from those parts rather than
 * stored as literals.
 */
namespace Quatalia.Framework.Domain.Parties
{
	using System;
	using System.IO;
	using System.Xml.Serialization;

	using Quatalia.Framework.Domain.Parties.Exceptions;

	using NUnit.Framework;

	/// <summary>
	/// Summary description for PhoneNumberTests.
	/// </summary>
	[TestFixture]
	public class PhoneNumberTests
	{
		/// <summary>
		/// A default-constructed number whose parts the tests expect to be zero;
		/// TestWriteProperties writes into it.
		/// </summary>
		private PhoneNumber				i_Empty;
		private string					i_EventLog;
		private PhoneNumber				i_PhoneString;
		private PhoneNumber				i_PhoneNumberDelimited;
		private PhoneNumber				i_PhoneNumberInternational;
		private PhoneNumber				i_PhoneNumberInternationalExtension;
		private PhoneNumber				i_PhoneNumberParsed;
		private PhoneNumber				i_PhoneNumberUS;

		/// <summary>
		/// Setup the test.
		/// </summary>
		[SetUp]
		public void SetUpPhoneNumberTests()
		{
			Empty						= new PhoneNumber();
			PhoneString					= new PhoneNumber(PHONE_NUMBER_STRING);
			PhoneNumberDelimited		= new PhoneNumber(PHONE_NUMBER);
			PhoneNumberUS				= new PhoneNumber(US_PHONE_NUMBER_EXT);
			PhoneNumberInternational	= new PhoneNumber(INT_PHONE_NUMBER);
			PhoneNumberInternationalExtension
										= new PhoneNumber(INT_PHONE_NUMBER_EXT);
			// The parts are passed in the order country code, area code, exchange, line number and
			// extension (44, 123, 555, 9876, 1111); this instance is the reference for the
			// read-property checks.
			PhoneNumberParsed			= new PhoneNumber(COUNTRY_CODE, AREA_CODE, EXCHANGE, LINE_NUMBER, EXTENSION);
		}

		/// <summary>
		/// Reset after the test.
		/// </summary>
		[TearDown]
		public void TearDownPhoneNumberTests()
		{
		}

		/// <summary>
		/// Verify the various test constructors.
		/// </summary>
		[Test]
		public void TestConstructors()
		{
			// An empty PhoneNumber reports 0 for every part, EMPTY being 0.
			Assert.IsTrue(Empty.CountryCode == EMPTY);
			Assert.IsTrue(Empty.AreaCode == EMPTY);
			Assert.IsTrue(Empty.Exchange == EMPTY);
			Assert.IsTrue(Empty.LineNumber == EMPTY);
			Assert.AreEqual(EMPTY, Empty.Extension, "");

			Assert.AreEqual(COUNTRY_CODE, PhoneNumberParsed.CountryCode, "");
			Assert.IsTrue(PhoneNumberParsed.AreaCode == AREA_CODE);
			Assert.IsTrue(PhoneNumberParsed.Exchange == EXCHANGE);
			Assert.IsTrue(PhoneNumberParsed.LineNumber == LINE_NUMBER);
			Assert.IsTrue(PhoneNumberParsed.Extension == EXTENSION);

			// try the individual constructors.
			Assert.IsTrue(PhoneString.AsUSString() == PHONE_NUMBER);
			// A bare ten-digit string and a parenthesised one both render to the same US form
			// "(123)555-9876", with no space after the parenthesis.
			Assert.IsTrue(PhoneNumberDelimited.AsUSString() == PHONE_NUMBER);
			Assert.IsTrue(PhoneNumberInternational.AsInternationalString() == INT_PHONE_NUMBER);
			// A number parsed from "+1...x1111" renders back to the identical international
			// string, so the country code and extension survive parsing.
			Assert.IsTrue(PhoneNumberUS.AsInternationalString() == US_PHONE_NUMBER_EXT);
			Assert.IsTrue(PhoneNumberInternationalExtension.AsInternationalString() == INT_PHONE_NUMBER_EXT);
			
			// NOTE: it's not important for the constructors to test all
			// possible parsing solutions.  This is tested in the parsing
			// unit test.
			
			PhoneNumber pn123 = new PhoneNumber(PHONE_NUMBER_SPACE);
			// The space after the area code is tolerated: "(123) 555-9876" yields 123, 555 and
			// 9876.
			Assert.IsTrue(pn123.AreaCode == AREA_CODE);
			Assert.IsTrue(pn123.Exchange == EXCHANGE);
			Assert.IsTrue(pn123.LineNumber == LINE_NUMBER);

			// This overload takes the seven-digit NUMBER 5559876 as one value, and the test
			// expects it split into exchange 555 and line number 9876.
			pn123 = new PhoneNumber(US_COUNTRY_CODE, AREA_CODE,
				NUMBER, EXTENSION);
			Assert.IsTrue(pn123.CountryCode == US_COUNTRY_CODE);
			Assert.IsTrue(pn123.AreaCode == AREA_CODE);
			Assert.IsTrue(pn123.Exchange == EXCHANGE);
			Assert.IsTrue(pn123.LineNumber == LINE_NUMBER);
		}

		/// <summary>
		/// Test that a custom display format is properly set and that
		/// the return string is correctly formatted.
		/// </summary>
		[Test]
		public void TestCustomDisplayString()
		{
			// The international form places this separator between its parts.
			string decimalSeparator = ".";

			//check if string formatting is empty or display string is not formatted
			string expectedString = "(" +
				EMPTY + EMPTY + EMPTY + ")" +
				EMPTY + EMPTY + EMPTY + "-" +
				EMPTY + EMPTY + EMPTY + EMPTY;
			// With every part zero, the US form pads each field: the expected text is
			// "(000)000-0000", with three zeros for the area code and the exchange and four for
			// the line number.
			Assert.IsTrue(expectedString == Empty.AsUSString());

			expectedString = "(" + AREA_CODE + ")" + EXCHANGE + "-" + LINE_NUMBER;
			Assert.IsTrue(expectedString == PhoneString.AsUSString());
			expectedString = "(" + AREA_CODE + ")" + EXCHANGE + "-" + LINE_NUMBER;
			Assert.IsTrue(expectedString == PhoneNumberDelimited.AsUSString());
			// The international form is "+country.area.exchange.line", here "+44.123.555.9876",
			// with no "x" suffix because this number was given no extension.
			expectedString = "+" + COUNTRY_CODE + decimalSeparator + AREA_CODE
				+ decimalSeparator + EXCHANGE + decimalSeparator + LINE_NUMBER;
			Assert.IsTrue(expectedString == PhoneNumberInternational.AsInternationalString());
			// A nonzero extension is appended after "x", giving "+44.123.555.9876x1111".
			expectedString = "+" + COUNTRY_CODE + decimalSeparator + AREA_CODE
				+ decimalSeparator + EXCHANGE + decimalSeparator + LINE_NUMBER +"x" + EXTENSION;
			Assert.IsTrue(expectedString == PhoneNumberParsed.AsInternationalString());
			// The literal 1 is the US country code, so PhoneNumberUS is expected to render as
			// "+1.123.555.9876x1111".
			expectedString = "+" + 1 + decimalSeparator + AREA_CODE
				+ decimalSeparator + EXCHANGE + decimalSeparator + LINE_NUMBER +"x" + EXTENSION;
			Assert.IsTrue(expectedString == PhoneNumberUS.AsInternationalString());
			expectedString = "+" + COUNTRY_CODE + decimalSeparator + AREA_CODE
				+ decimalSeparator + EXCHANGE + decimalSeparator + LINE_NUMBER + "x" + EXTENSION;
			Assert.IsTrue(expectedString == PhoneNumberInternationalExtension.AsInternationalString());
			// The unformatted form is expected to be the bare digits "1235559876", the same as
			// PhoneString's input; the message reports both strings on failure.
			Assert.AreEqual(PHONE_NUMBER_STRING, PhoneString.AsUnformattedString(), string.Format(INVALID_FORMAT, PHONE_NUMBER_STRING, PhoneString.AsUnformattedString()));
		}

		/// <summary>
		/// Verify that all the read-only properties are reflecting
		/// the item they're reading.
		/// </summary>
		[Test]
		public void TestReadProperties()
		{
			Assert.IsTrue(PhoneNumberParsed.CountryCode == COUNTRY_CODE);
			Assert.IsTrue(PhoneNumberParsed.AreaCode == AREA_CODE);
			Assert.IsTrue(PhoneNumberParsed.Exchange == EXCHANGE);
			Assert.IsTrue(PhoneNumberParsed.LineNumber == LINE_NUMBER);
			Assert.IsTrue(PhoneNumberParsed.Extension == EXTENSION);
		}

		/// <summary>
		/// Test to see if the object can be serialized.
		/// </summary>
		[Test]
		public void TestXmlSerialization()
		{
			// XmlSerializer needs PhoneNumber to be public with a parameterless constructor; the
			// test passes as long as Serialize does not throw, and the XML is only printed.
			PhoneNumber contactPoint = PhoneString;
			XmlSerializer xml = new XmlSerializer(typeof(PhoneNumber));
			TextWriter stringWriter = new StringWriter();

			xml.Serialize(stringWriter, contactPoint);
			Console.WriteLine(stringWriter.ToString());
			stringWriter.Close();
		}

		/// <summary>
		/// Verify that all the properties are writing and the object Changes
		/// event is firing corally.
		/// </summary>
		[Test]
		public void TestWriteProperties()
		{
			// Subscribing before the writes makes PhoneNumberChanged print one line for each
			// property set, passing the aspect name, the old value and the new value.
			Empty.ChangedListeners += new Quatalia.Framework.Domain.Changed(PhoneNumberChanged);

			Empty.CountryCode					= COUNTRY_CODE;
			Empty.AreaCode						= AREA_CODE;
			Empty.Exchange						= EXCHANGE;
			Empty.LineNumber					= LINE_NUMBER;
			Empty.Extension					= EXTENSION;

			Assert.IsTrue(Empty.CountryCode == COUNTRY_CODE);
			Assert.IsTrue(Empty.AreaCode == AREA_CODE);
			Assert.IsTrue(Empty.Exchange == EXCHANGE);
			Assert.IsTrue(Empty.LineNumber == LINE_NUMBER);
			Assert.IsTrue(Empty.Extension == EXTENSION);

			string eventMessage = "";
			eventMessage += "COUNTRY_CODE changed from  to 44\n";
			eventMessage += "AREA_CODE changed from  to 123\n";
			eventMessage += "Exchange changed from  to 555\n";
			eventMessage += "LINE_NUMBER changed from  to 9876\n";
			eventMessage += "Extension changed from  to 1111\n";
		}

		/// <summary>
		/// Verify that the == operator is overloaded correctly.
		/// </summary>
		[Test]
		public void TestEquality()
		{
			// The spaced US form and the bare digit string are expected to compare equal while
			// staying distinct objects; the +44 number must differ from both.
			PhoneNumber	phoneNumber			= new PhoneNumber(PHONE_NUMBER_SPACE);
			PhoneNumber	phoneNumberSame		= new PhoneNumber(PHONE_NUMBER_STRING);
			PhoneNumber	phoneNumberDiff		= new PhoneNumber(INT_PHONE_NUMBER);

			Assert.AreEqual(phoneNumber, phoneNumber);
			Assert.AreEqual(phoneNumberSame, phoneNumberSame);
			Assert.AreEqual(phoneNumber, phoneNumberSame);
			Assert.AreNotSame(phoneNumber, phoneNumberSame);
			Assert.AreNotEqual(phoneNumber, phoneNumberDiff);
		}

		/// <summary>
		/// Make sure no foreign objects get passed.
		/// </summary>
		[Test]
		public void TestEqualityWithForeignObjects()
		{
			PhoneNumber phoneNumber		= new PhoneNumber(PHONE_NUMBER_STRING);
			string phoneNumberDiff		= PHONE_NUMBER_STRING;

			// A string holding the same digits must not equal the PhoneNumber, so equality does
			// not reduce to comparing text.
			Assert.AreNotEqual(phoneNumber, phoneNumberDiff);
			Assert.AreNotSame(phoneNumber, phoneNumberDiff);
		}

		/// <summary>
		/// Make sure the operator doesn't break down if we pass a null
		/// contact point.
		/// </summary>
		[Test]
		public void TestEqualityWithNullContactPoints()
		{
			PhoneNumber phoneNumber		= new PhoneNumber(PHONE_NUMBER_STRING);
			PhoneNumber phoneNumberDiff	= null;
			// Comparing with a null PhoneNumber must give not-equal rather than throw.
			Assert.AreNotEqual(phoneNumber, phoneNumberDiff);
			Assert.AreNotSame(phoneNumber, phoneNumberDiff);
		}

		/// <summary>
		/// Test the validation method.
		/// </summary>
		[Test]
		public void TestValidation()
		{
			PhoneNumber cp				= new PhoneNumber(PHONE_NUMBER_STRING);
			Assert.IsTrue(cp.Validate());

			// An area code of 0 makes the number invalid.
			cp.AreaCode					= 0;
			Assert.IsFalse(cp.Validate());

			// A fresh instance is needed here because the zero area code would otherwise keep
			// Validate false and hide the checks that follow.
			cp							= new PhoneNumber(PHONE_NUMBER_STRING);
			Assert.IsTrue(cp.Validate());

			cp.Exchange					= 0;
			// A zero exchange, extension or line number still passes validation.
			Assert.IsTrue(cp.Validate());

			cp.Extension				= 0;
			Assert.IsTrue(cp.Validate());

			cp.LineNumber				= 0;
			Assert.IsTrue(cp.Validate());

			// Exchange, extension and line number are already 0 and still passed, so this failure
			// comes from the zero country code.
			cp.CountryCode				= 0;
			Assert.IsFalse(cp.Validate());
		}

		/// <summary>
		/// Test the parsing.
		/// </summary>
		[Test]
		public void TestParsing()
		{
			PhoneNumber	contact			= new PhoneNumber();
			// Parsing the ten-digit US form, which has no country code, is expected to give
			// country code 1 and extension 0.
			contact.Parse(PHONE_NUMBER_SPACE);

			Assert.AreEqual(US_COUNTRY_CODE, contact.CountryCode, "");
			Assert.AreEqual(AREA_CODE, contact.AreaCode, "");
			Assert.AreEqual(EXCHANGE, contact.Exchange, "");
			Assert.AreEqual(LINE_NUMBER, contact.LineNumber, "");
			Assert.AreEqual(EMPTY, contact.Extension, "");

			// just one more few combos...
			contact						= new PhoneNumber();
			// The full international form with an extension fills all five parts: 44, 123, 555,
			// 9876 and 1111.
			contact.Parse(INT_PHONE_NUMBER_EXT);

			Assert.AreEqual(COUNTRY_CODE, contact.CountryCode, "");
			Assert.AreEqual(AREA_CODE, contact.AreaCode, "");
			Assert.AreEqual(EXCHANGE, contact.Exchange, "");
			Assert.AreEqual(LINE_NUMBER, contact.LineNumber, "");
			Assert.AreEqual(EXTENSION, contact.Extension, "");
		}

		/// <summary>
		/// Make sure it throws an exception if you pass the wrong
		/// information in.
		/// </summary>
		[Test]
		[ExpectedException(typeof(UnrecognizedPhoneNumberException))]
		public void TestParsingInvalidphoneNumber()
		{
			PhoneNumber	contact			= new PhoneNumber();
			// Text that is not a phone number makes Parse throw UnrecognizedPhoneNumberException,
			// and the ExpectedException attribute turns that into a pass.
			contact.Parse("company.com");
		}

		/// <summary>
		/// Called when the phoneNumber object publishes the Changed event.
		/// </summary>
		/// <param name="aspect"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		private void PhoneNumberChanged(string aspect, object oldValue, object newValue)
		{
			// ToString is called on both values, so the handler relies on the event never passing
			// null.
			Console.WriteLine(aspect + " changed from " + oldValue.ToString()
				+ " to " + newValue.ToString());
		}

		#region Accessors

		/// <summary>
		/// Private wrappers over the fixture fields; SetUp and the tests go through these rather
		/// than the fields directly.
		/// </summary>
		private PhoneNumber Empty
		{
			get { return i_Empty; }
			set { i_Empty = value; }
		}

		private string EventLog
		{
			get { return i_EventLog; }
			set { i_EventLog = value; }
		}

		private PhoneNumber PhoneNumberDelimited
		{
			get { return i_PhoneNumberDelimited; }
			set { i_PhoneNumberDelimited = value; }
		}

		private PhoneNumber PhoneString
		{
			get { return i_PhoneString; }
			set { i_PhoneString = value; }
		}

		private PhoneNumber PhoneNumberInternational
		{
			get { return i_PhoneNumberInternational; }
			set { i_PhoneNumberInternational = value; }
		}

		private PhoneNumber PhoneNumberInternationalExtension
		{
			get { return i_PhoneNumberInternationalExtension; }
			set { i_PhoneNumberInternationalExtension = value; }
		}

		private PhoneNumber PhoneNumberParsed
		{
			get { return i_PhoneNumberParsed; }
			set { i_PhoneNumberParsed = value; }
		}

		private PhoneNumber PhoneNumberUS
		{
			get { return i_PhoneNumberUS; }
			set { i_PhoneNumberUS = value; }
		}

		#endregion Accessors

		#region Constants

		/// <summary>
		/// The numeric parts match the digits in the string constants below, so expected strings
		/// can be rebuilt from them; for example 123, 555 and 9876 give "(123)555-9876".
		/// </summary>
		private const int				COUNTRY_CODE					= 44;
		private const int				US_COUNTRY_CODE					= 1;
		private const int				AREA_CODE						= 123;
		private const int				EXCHANGE						= 555;
		private const int				LINE_NUMBER						= 9876;
		/// <summary>
		/// EXCHANGE and LINE_NUMBER run together, for the four-argument constructor.
		/// </summary>
		private const int				NUMBER							= 5559876;
		private const int				EXTENSION						= 1111;
		/// <summary>
		/// Zero stands for an absent part; a number parsed without "x" is expected to have this as
		/// its extension.
		/// </summary>
		private const int				EMPTY							= 0;
		private const string			PHONE_NUMBER_SPACE				= "(123) 555-9876";
		private const string			PHONE_NUMBER_STRING				= "1235559876";
		private const string			PHONE_NUMBER					= "(123)555-9876";
		private const string			US_PHONE_NUMBER_EXT				= "+1.123.555.9876x1111";
		private const string			INT_PHONE_NUMBER				= "+44.123.555.9876";
		private const string			INT_PHONE_NUMBER_EXT			= "+44.123.555.9876x1111";

		/// <summary>
		/// A composite format in which {0} is the expected string and {1} the actual one.
		/// </summary>
		private const string			INVALID_FORMAT					= "Invalid format string.  Expected {0} but was {1}.";

		#endregion Constants
	}
}
