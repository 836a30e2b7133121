using System;

namespace Quatalia.Framework.Domain.Parties
{
    /// <summary>
    /// Keeps a phone number exactly as typed. Every string form returns that raw text, whether or
    /// not the base parser accepted it.
    /// </summary>
    [Serializable]
    public class UnvalidatedPhoneNumber : PhoneNumber
    {
        private string i_Text;

        /// <summary>
        /// Creates a new UnvalidatedPhoneNumber instance.
        /// </summary>
        /// <param name="text">To serve as a phone number.</param>
        /// <requires>
        /// text is not null.
        /// </requires>
        public UnvalidatedPhoneNumber(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Creates a new UnvalidatedPhoneNumber instance.
        /// </summary>
        /// <ensures>
        /// Creates a new UnvalidatedPhoneNumber with an empty phone number.
        /// </ensures>
        public UnvalidatedPhoneNumber()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Parses a phone number from the supplied text.
        /// </summary>
        /// <param name="text">Containing a phone number.</param>
        /// <requires>
        /// text cannot be null.
        /// </requires>
        public override void Parse(string text)
        {
            // base.Parse may throw on text it rejects. The catch keeps the input instead of
            // letting the exception escape.
            try
            {
                base.Parse(text);
                Text = text;
            }
            catch
            {
                // Zeroes every numeric part so no values from an earlier or partial parse remain
                // beside text that failed.
                CountryCode = 0;
                AreaCode = 0;
                Exchange = 0;
                Extension = 0;
                LineNumber = 0;
                Text = text;
            }
        }

        /// <summary>
        /// Provides the current phone number as an unformatted string.
        /// </summary>
        /// <returns>String containing an unformatted version of the phone number.</returns>
        public override string AsUnformattedString()
        {
            // Returns the raw text even when parsing succeeded, never a rebuilt number.
            return Text;
        }

        /// <summary>
        /// Provides the current phone number as a string using the US dialing plan.
        /// </summary>
        /// <returns>String containing the phone number in standard US format.</returns>
        public override string AsUSString()
        {
            return Text;
        }

        /// <summary>
        /// Provides the current phone number as a string corresponding to the international plan.
        /// </summary>
        /// <returns>String containing the phone number in a standard international format.</returns>
        public override string AsInternationalString()
        {
            return Text;
        }

        /// <summary>
        /// Provides the current phone number as a string corresponding to the international plan, using a specific delimiter.
        /// </summary>
        /// <param name="Delimiter">Character to be used as a delimiter.</param>
        /// <returns>String containing the phone number in a standard international format, using Delimiter.</returns>
        public override string AsInternationalStringUsing(char Delimiter)
        {
            return Text;
        }

        /// <summary>
        /// Initializes the current phone number instance using the supplied text.
        /// </summary>
        /// <param name="text">Containing a phone number.</param>
        /// <returns>The current instance.</returns>
        public override PhoneNumber SetPhoneNumber(string text)
        {
            // Parses the text so the numeric parts always match the stored text.
            Parse(text);
            return this;
        }

        /// <summary>
        /// Provides the current phone number as a string with extension, but with no formatting (e.g., dashes or parens.)
        /// </summary>
        /// <returns>String containing the phone number.</returns>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Provides the entire content as parsed from the text.
        /// </summary>
        public string Text
        {
            get { return i_Text; }
            set { i_Text = value; }
        }
    }
}
