/*
 * NUnit tests for UnvalidatedPhoneNumber covering an XML round trip of its text, its setter and
 * string accessors, and parsing. An international number with an extension must split into its
 * country, area, exchange, line and extension parts and pass Validate. The irregular dotted input
 * must keep its text, leave every part at zero and fail Validate.
 */
using System.Xml.Serialization;
using System.IO;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Parties
{
    [TestFixture]
    public class UnvalidatedPhoneNumberTests
    {

        #region Constants
// ReSharper disable InconsistentNaming
        private const int COUNTRY_CODE = 44;
        /// <summary>
        /// Each part constant matches one segment of INT_PHONE_NUMBER_EXT: +44, 123, 555, 9876 and
        /// x1111.
        /// </summary>
        private const int AREA_CODE = 123;
        private const int EXCHANGE = 555;
        private const int LINE_NUMBER = 9876;
        private const int NUMBER = 5559876;
        private const int EXTENSION = 1111;
        /// <summary>
        /// Value expected for every part after parsing input that cannot be split.
        /// </summary>
        private const int EMPTY = 0;
        private const string UNFORMATTED_PHONE_NUMBER = "97.2...5.77...6.806";
        private const string FORMATTER_PHONE_NUMBER = "(000)000-0000";
        private const string INT_PHONE_NUMBER_EXT = "+44.123.555.9876x1111";
// ReSharper restore InconsistentNaming
        #endregion

        #region Test Initialization / Cleanup
        [SetUp]
        public void SetUpUnvalidatedPhoneNumberTests()
        {
        }

        [TearDown]
        public void TearDownUnvalidatedPhoneNumberTests()
        {
        }
        #endregion

        #region Test
        // ReSharper disable InconsistentNaming
        [Test]
        public void TestXmlSerialization()
        {
            // Serializes to an in-memory string and reads it back with the same XmlSerializer, so
            // only Text is compared.
            UnvalidatedPhoneNumber number = new UnvalidatedPhoneNumber(UNFORMATTED_PHONE_NUMBER);        

            XmlSerializer serializer = new XmlSerializer(typeof(UnvalidatedPhoneNumber));

            TextWriter writer = new StringWriter();

            serializer.Serialize(writer, number);

            string serializedNumber = writer.ToString();

            writer.Close();

            TextReader reader = new StringReader(serializedNumber);

            UnvalidatedPhoneNumber deserialized = serializer.Deserialize(reader) as UnvalidatedPhoneNumber;

            reader.Close();

            Assert.IsTrue(number.Text == deserialized.Text);
        }

        [Test]
        public void TestProperties()
        {
            UnvalidatedPhoneNumber number = new UnvalidatedPhoneNumber();
            // SetPhoneNumber's result is cast back to UnvalidatedPhoneNumber to read Text, so the
            // call must return that type.
            string actualPhoneNumber = ((UnvalidatedPhoneNumber)number.SetPhoneNumber(UNFORMATTED_PHONE_NUMBER)).Text;
            
            Assert.IsTrue(actualPhoneNumber == UNFORMATTED_PHONE_NUMBER);
            Assert.IsTrue(number.AsUnformattedString()==UNFORMATTED_PHONE_NUMBER, "Unformatted Numbers do not match.");
            // The US format accessor must hand back the raw text unchanged for this input.
            Assert.IsTrue(number.AsUSString()==UNFORMATTED_PHONE_NUMBER, "Number formatted.");
        }
    
        [Test]
        public void TestParsingAndValidation()
        {
            UnvalidatedPhoneNumber number = new UnvalidatedPhoneNumber();
            
            // Parse keeps the original text and fills the numeric parts checked below.
            number.Parse(INT_PHONE_NUMBER_EXT);
            
            Assert.AreEqual(INT_PHONE_NUMBER_EXT, number.Text);
            Assert.AreEqual(COUNTRY_CODE, number.CountryCode);
            Assert.AreEqual(AREA_CODE, number.AreaCode);
            Assert.AreEqual(EXCHANGE, number.Exchange);
            Assert.AreEqual(LINE_NUMBER, number.LineNumber);
            Assert.AreEqual(EXTENSION, number.Extension);
            // Validate passes once every part has been parsed.
            Assert.IsTrue(number.Validate());
        }

        [Test]
        public void TestParsingAndValidatingInvalidPhoneNumber()
        {
            UnvalidatedPhoneNumber number = new UnvalidatedPhoneNumber();
            
            // This input cannot be split, so every part stays at EMPTY and Validate fails.
            number.Parse(UNFORMATTED_PHONE_NUMBER);
            
            Assert.AreEqual(UNFORMATTED_PHONE_NUMBER, number.Text);
            Assert.AreEqual(EMPTY, number.CountryCode);
            Assert.AreEqual(EMPTY, number.AreaCode);
            Assert.AreEqual(EMPTY, number.Exchange);
            Assert.AreEqual(EMPTY, number.Extension);
            Assert.AreEqual(EMPTY, number.LineNumber);
            Assert.IsFalse(number.Validate());
        }
        // ReSharper restore InconsistentNaming
        #endregion
    }
}
