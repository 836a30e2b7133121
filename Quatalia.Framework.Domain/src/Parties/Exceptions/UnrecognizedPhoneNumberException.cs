/*
 * Defines the exception for text that cannot be read as a phone number. Constructors chain toward
 * the three-argument one, which alone calls EnterpriseException; a missing message becomes
 * DEFAULT_MESSAGE and a missing inner exception becomes null.
 */
using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Parties.Exceptions
{
	/// <summary>
	/// Thrown by PhoneNumber.Parse for text that is not a phone number.
	/// </summary>
	[Serializable]
	public class UnrecognizedPhoneNumberException : EnterpriseException
	{
		public const string DEFAULT_MESSAGE = "The supplied text is not a recognized phone number.";

		public UnrecognizedPhoneNumberException()
			: this(DEFAULT_MESSAGE)
		{
		}

		public UnrecognizedPhoneNumberException(string message)
			: this(message, null)
		{
		}

		public UnrecognizedPhoneNumberException(string message, Exception innerException)
			: this(message, innerException, Severity.Low)
		{
		}

		public UnrecognizedPhoneNumberException(string message, Severity severity)
			: this(message, null, severity)
		{
		}

		public UnrecognizedPhoneNumberException(string message, Exception innerException, Severity severity)
			: base(message, innerException, severity)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data and goes straight to EnterpriseException, so
		/// none of the chain's defaults apply.
		/// </summary>
		public UnrecognizedPhoneNumberException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
