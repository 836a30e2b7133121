using System;

namespace Quatalia.Framework.Domain.Parties
{
    /// <summary>
    /// Keeps an e-mail address exactly as typed. AsString and Text return that raw text even when
    /// the base parser rejects it.
    /// </summary>
    [Serializable]
    public class UnvalidatedEMailAddress : EMailAddress
    {
        private string i_Text;

        /// <summary>
        /// Creates a new instance of <code>UnvalidatedEMailAddress</code>.
        /// </summary>
        /// <param name="address">The email address.</param>
        /// <requires>address is not null.</requires>
        public UnvalidatedEMailAddress(string address)
            :base(address)
        {
            // Empty.
        }

        /// <summary>
        /// Creates a new instance of <code>UnvalidatedEMailAddress</code>.
        /// </summary>
       public UnvalidatedEMailAddress()
            :this(string.Empty)
        {
            // Empty.
        }

        /// <summary>
        /// Provides the email address as a string.
        /// </summary>
        /// <returns>String containing the email address.</returns>
        public override string AsString()
        {
            // Returns the raw text, not an address rebuilt from MailBox and Host.
            return Text;
        }
 
        /// <summary>
        /// Parses the email address from the supplied string.
        /// </summary>
        /// <param name="text">Containing email address.</param>
        /// <requires>Text is not null.</requires>
        public override void Parse(string text)
        {
            // If base.Parse throws, MailBox and Host are cleared so no partial address remains,
            // and the input is still kept in Text.
            try
            {
                base.Parse(text);
                Text = text;
            }
            catch
            {
                MailBox = string.Empty;
                Host = string.Empty;
                Text = text;
            }
        }

        /// <summary>
        /// Provides the entire content as parsed from the text.
        /// </summary>
        public override string Text
        {
            get { return i_Text; }
            set { i_Text = value; }
        }
    }
}
