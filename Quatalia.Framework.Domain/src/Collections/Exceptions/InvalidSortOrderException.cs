/*
 * Exception for an invalid sort order; each constructor only forwards its message, severity,
 * context table or inner exception to EnterpriseException, and the constructors that take no
 * message supply a default that names the two SortOrder values.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Collections.Exceptions
{
	[Serializable]
	public class InvalidSortOrderException : EnterpriseException
	{
		#region [ Constants ]
		private const string DEFAULT_MESSAGE = "An invalid sort expression was used.  Try using Ascending or Descending.";
		#endregion

		#region [ Constructors/Destructors ]
		public InvalidSortOrderException() : base(DEFAULT_MESSAGE) {}
		public InvalidSortOrderException(string message) : base(message) { }
		/// <summary>
		/// Chains through the message-and-severity constructor instead of calling the base
		/// directly, so the default message is paired with the caller's severity.
		/// </summary>
		public InvalidSortOrderException(Severity severity) 
			: this(DEFAULT_MESSAGE, severity) { }
		public InvalidSortOrderException(string message, Severity severity) 
			: base(message, severity) { }
		public InvalidSortOrderException(string message, Severity severity, Hashtable context) 
			: base(message, severity, context) { }
		public InvalidSortOrderException(string message, Exception innerException) 
			: base(message, innerException) { }
		public InvalidSortOrderException(string message, Exception innerException, Severity severity) 
			: base(message, innerException, severity) { }
		public InvalidSortOrderException(string message, Exception innerException, Severity severity, 
			Hashtable context) : base(message, innerException, severity, context) { }
		/// <summary>
		/// Deserialization constructor, used when a serialized instance is rebuilt; it has to stay
		/// alongside the Serializable attribute for that round trip to work.
		/// </summary>
		public InvalidSortOrderException( SerializationInfo info, StreamingContext context ) 
			: base( info, context) { }
		#endregion
	}
}
