/*
 * Exception for a rejected e-mail address. Every constructor chains to the last one, which always
 * passes the fixed default message to the base. When an address is given, it is stored as a
 * context item under the "EMail" key. Severity is Low unless another is passed.
 */
namespace Quatalia.Framework.Domain.Parties.Exceptions {
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class InvalidEMailAddressException : Domain.Exceptions.EnterpriseException {
        public const string DEFAULT_MESSAGE = "The supplied e-mail address is not valid";
        public const string CONTEXT_KEY = "EMail";

        /// <summary>
        /// Passes the default message in the email position, so the context item under the key
        /// holds that message text.
        /// </summary>
        public InvalidEMailAddressException() : this(DEFAULT_MESSAGE) {}

        public InvalidEMailAddressException(string email) : this(email, null) {}

        public InvalidEMailAddressException(string email, Exception innerException) : this(email, innerException, Domain.Exceptions.Severity.Low) {}

        public InvalidEMailAddressException(string email, Quatalia.Framework.Domain.Exceptions.Severity severity) : this(email, null, severity) {}

        /// <summary>
        /// The email never becomes the exception message; it only goes into context, and a null
        /// email adds no entry.
        /// </summary>
        public InvalidEMailAddressException(string email, Exception innerException, Quatalia.Framework.Domain.Exceptions.Severity severity) : base(InvalidEMailAddressException.DEFAULT_MESSAGE, innerException, severity) {
            if (email != null) {
                AddContextItem(CONTEXT_KEY, email);
            }
        }

#pragma warning disable 628
        /// <summary>
        /// Rebuilds the exception during deserialization through the base serialization
        /// constructor.
        /// </summary>
        public InvalidEMailAddressException(SerializationInfo info, StreamingContext context) : base(info, context) {}
#pragma warning restore 628
    }
}
