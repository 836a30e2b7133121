/*
 * Exception raised when a social security number is rejected, built on EnterpriseException. Each
 * message-based constructor chains to the three-argument one, defaulting to DEFAULT_MESSAGE, no
 * inner exception and Severity.Low. The SerializationInfo constructor lets the serializable
 * exception be rebuilt after deserialization.
 */
using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Parties.Exceptions
{
    [Serializable]
    public class InvalidSSNException : EnterpriseException
    {
        public const string DEFAULT_MESSAGE = "The supplied social security number is not valid.";
        public const string CONTEXT_SSN = "SSN";

        public InvalidSSNException()
            : this(DEFAULT_MESSAGE)
        {
        }

        public InvalidSSNException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Without an explicit severity, Severity.Low is passed on.
        /// </summary>
        public InvalidSSNException(string message, Exception innerException)
            : this(message, innerException, Severity.Low)
        {
        }

        public InvalidSSNException(string message, Severity severity)
            : this(message, null, severity)
        {
        }

        public InvalidSSNException(string message, Exception innerException, Severity severity)
            : base(message, innerException, severity)
        {
        }

        public InvalidSSNException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
