/*
 * Raised when a message key is missing from the catalog. The constructors chain down to the
 * three-argument one, supplying the default text, Information severity and no inner exception
 * where the caller gives none.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Configuration.Messages.Exceptions
{
	/// <summary>MessageNotFoundException</summary>
	[Serializable()]
	public class MessageNotFoundException : EnterpriseException
	{
	
		#region Exception Messages

		private const string	DEFAULT_MESSAGE             = "A message with the specified key was not found in the message catalog.";
		/// <summary>
		/// Context key name offered to callers; nothing in this class writes an entry under it.
		/// </summary>
		public const  string	CONTEXT_OID           = "Message.OID";
		#endregion Exception Messages

		#region Constructors

		public MessageNotFoundException() : this(DEFAULT_MESSAGE)
		{
		}

		public MessageNotFoundException(string message) : this(message, Severity.Information)
		{
		}

		public MessageNotFoundException(string message, Severity severity) : this(message, null, severity) 
		{
		}

		public MessageNotFoundException(string message, Exception innerException) : this (message, innerException, Severity.Information)
		{
		}

		/// <summary>
		/// The base call here takes no severity, so it is assigned afterwards; every constructor
		/// except the serialization one ends here.
		/// </summary>
		public MessageNotFoundException(string message, Exception innerException, Severity severity) : base(message, innerException)
		{ 
			this.Severity = severity;
		}

		// This constructor is needed for serialization.
		public MessageNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion Constructors

	}
}
