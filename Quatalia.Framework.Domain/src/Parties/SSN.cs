/*
 * Holds a social security number as an int of at most nine digits. It renders the number
 * zero-padded, either plain or grouped 3-2-4 with dashes. String input is stripped of dashes
 * before parsing.
 */
using System;

using Quatalia.Framework.Domain.Parties.Exceptions;

namespace Quatalia.Framework.Domain.Parties
{
    [Serializable]
    public class SSN
    {
        #region Constants
        private const int MAXIMUM_DIGITS = 9;
        private const string INVALID_SSN = "Social Security Numbers must be 9 digits or less.";
        #endregion

        #region Instance Variables
        private int i_Value; 
        #endregion

        #region Public Methods
        public string AsFormattedString()
        {
            string unformattedString = AsUnformattedString();

            // Inserting at index 5 first keeps index 3 valid: "123456789" becomes "12345-6789",
            // then "123-45-6789".
            return unformattedString.Insert(5, "-").Insert(3, "-");
        }

        public string AsUnformattedString()
        {
            // Restores the leading zeros the int loses, e.g. 23456789 becomes "023456789".
            return Value.ToString().PadLeft(MAXIMUM_DIGITS, '0');
        }
        #endregion

        #region Private Properties
        private int Value
        {
            get        
            { 
                return i_Value;
            }
            set
            {
                i_Value = value;
            }
        }
        #endregion

        #region Constructors
        public SSN()
            : this(0)
        {}

        /// <summary>
        /// "023-45-6789" loses its dashes and parses to 23456789. int.Parse throws on any other
        /// non-digit text.
        /// </summary>
        public SSN(string SSN)
            : this(int.Parse(SSN.Replace("-", "")))
        {}

        public SSN(int SSN)
        {
            // Counts the characters of the decimal text: 1234567890 has ten, so it is rejected.
            if (SSN.ToString().Length > MAXIMUM_DIGITS)
            {
                throw new InvalidSSNException(INVALID_SSN);
            }
            
            Value = SSN;
        }
        #endregion
    }
}
