/*
 * Defines the exception thrown when a contact point holds nothing under a requested key.
 * Constructors chain toward the three-argument one, each supplying defaults for what its caller
 * omits, and only that one calls EnterpriseException.
 */
using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Parties.Exceptions
{
	/// <summary>
	/// Thrown by ContactPoint when a contact URI is read under a key it does not hold.
	/// </summary>
	[Serializable]
	public class ContactURINotFoundException : EnterpriseException
	{
		public const string DEFAULT_MESSAGE = "The requested contact URI was not found on the contact point.";

		public ContactURINotFoundException()
			: this(DEFAULT_MESSAGE)
		{
		}

		public ContactURINotFoundException(string message)
			: this(message, null)
		{
		}

		/// <summary>
		/// Severity is set to Low here, so the parameterless, message-only and message-with-inner
		/// constructors all end at Low.
		/// </summary>
		public ContactURINotFoundException(string message, Exception innerException)
			: this(message, innerException, Severity.Low)
		{
		}

		public ContactURINotFoundException(string message, Severity severity)
			: this(message, null, severity)
		{
		}

		public ContactURINotFoundException(string message, Exception innerException, Severity severity)
			: base(message, innerException, severity)
		{
		}

		public ContactURINotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
