/*
 * Reports broker load and save failures; every constructor passes its message, inner exception,
 * severity and context unchanged to EnterpriseException, and RecordContentionException derives
 * from it.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Persistence.Exceptions
{
	/// <summary>
	/// The exception that is thrown when a broker fails to load or save persistent state.
	/// </summary>
	[Serializable]
	public class PersistenceException : EnterpriseException
	{
		#region Constructors

		public PersistenceException(string message) : base(message) { }

		public PersistenceException(string message, Severity severity) : base(message, severity) { }

		/// <summary>
		/// The context table goes to the base as given, with no copy or null check here.
		/// </summary>
		public PersistenceException(string message, Severity severity, Hashtable context) : base(message, severity, context) { }

		/// <summary>
		/// RecordContentionException builds through this constructor, keeping the SqlException that
		/// AbstractBroker caught as the inner exception.
		/// </summary>
		public PersistenceException(string message, Exception innerException) : base(message, innerException) { }

		public PersistenceException(string message, Exception innerException, Severity severity) : base(message, innerException, severity) { }

		public PersistenceException(string message, Exception innerException, Severity severity, Hashtable context) : base(message, innerException, severity, context) { }

		// This constructor is needed for serialization.
		public PersistenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion Constructors
	}
}
