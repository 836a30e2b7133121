/*
 * NUnit tests for SSN. They check that int and dashed-string construction give the same nine-digit
 * text, that short numbers are zero-padded in both formats, and that a ten-digit number throws
 * InvalidSSNException. SetUp rebuilds the full and short instances before every test.
 */
using NUnit.Framework;

using Quatalia.Framework.Domain.Parties.Exceptions;

namespace Quatalia.Framework.Domain.Parties
{
    [TestFixture]
    public class SSNTests
    {
        #region Constants
        private const int FULL_SSN = 123456789;
        /// <summary>
        /// Eight digits, used to check that the missing leading zero is padded back.
        /// </summary>
        private const int SHORT_SSN = 23456789;
        /// <summary>
        /// Ten digits, one more than SSN accepts.
        /// </summary>
        private const int INVALID_SSN = 1234567890;
        private const string FORMATTED_FULL_SSN = "123-45-6789";
        private const string FORMATTED_SHORT_SSN = "023-45-6789";
        private const string UNFORMATTED_FULL_SSN = "123456789";
        private const string UNFORMATTED_SHORT_SSN = "023456789";
        #endregion 

        #region Instance Variables
        private SSN i_FullSSN;
        private SSN i_InvalidSSN;
        private SSN i_ShortSSN;
        #endregion

        #region Private Properties
        private SSN FullSSN
        {
            get { return i_FullSSN; }
            set { i_FullSSN = value; }
        }

        private SSN InvalidSSN
        {
            get { return i_InvalidSSN; }
            set { i_InvalidSSN = value; }
        }

        private SSN ShortSSN
        {
            get { return i_ShortSSN; }
            set { i_ShortSSN = value; }
        }
        #endregion

        #region Test Initialization / Cleanup
        /// <summary>
        /// Runs before each test, so TestDisplayString sees fresh instances from the int constants.
        /// </summary>
        [SetUp]
        public void Initialize()
        {
            FullSSN  = new SSN(FULL_SSN);
            ShortSSN = new SSN(SHORT_SSN);
        }
        #endregion

        #region Tests
        [Test]
        public void TestConstructors()
        {
            //integer full social
            FullSSN = new SSN(FULL_SSN);
            Assert.IsTrue(FullSSN.AsUnformattedString() == UNFORMATTED_FULL_SSN);
            
            //string full social
            FullSSN = new SSN(FORMATTED_FULL_SSN);
            // Parsing the dashed string must yield the same digits as the int constructor.
            Assert.IsTrue(FullSSN.AsUnformattedString() == UNFORMATTED_FULL_SSN);
            
            //integer short social
            ShortSSN = new SSN(SHORT_SSN);
            Assert.IsTrue(ShortSSN.AsUnformattedString() == UNFORMATTED_SHORT_SSN);

            //string short social
            ShortSSN = new SSN(FORMATTED_SHORT_SSN);
            // The string form parses to 23456789, so padding must restore the zero.
            Assert.IsTrue(ShortSSN.AsUnformattedString() == UNFORMATTED_SHORT_SSN);            
        }

        [Test]
        public void TestDisplayString()
        {
            Assert.IsTrue(FullSSN.AsFormattedString() == FORMATTED_FULL_SSN);
            Assert.IsTrue(FullSSN.AsUnformattedString() == UNFORMATTED_FULL_SSN);
     
            // Padding happens before the dashes are inserted, giving "023-45-6789".
            Assert.IsTrue(ShortSSN.AsFormattedString() == FORMATTED_SHORT_SSN);        
            Assert.IsTrue(ShortSSN.AsUnformattedString() == UNFORMATTED_SHORT_SSN);
        }        

        [Test]
        [ExpectedException(typeof(InvalidSSNException))]
        public void TestInvalidSSN()
        {
            // The constructor throws before the assignment, so InvalidSSN stays unset.
            InvalidSSN = new SSN(INVALID_SSN);
        }
        #endregion
    }
}
