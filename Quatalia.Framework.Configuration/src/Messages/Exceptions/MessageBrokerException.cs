/*
 * Carries failures from the message broker's database calls as a PersistenceException, so handlers
 * for persistence errors also catch it. Each constructor forwards its arguments unchanged to the
 * matching base constructor.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Configuration.Messages.Exceptions
{
	/// <summary>MessageBrokerException</summary>
	[Serializable()]
	public  class MessageBrokerException : PersistenceException
	{

		#region Exception Messages

		/// <summary>
		/// MessageBroker.Messages fills {0} with the caught exception's Message text and wraps that
		/// exception with Critical severity.
		/// </summary>
		public const string ERR_ALL_MESSAGES = "Application has failed to retrieve messages for the message catalog: {0}.";
        /// <summary>
        /// MessageBroker.Save uses this the same way for any failure except
        /// RecordContentionException, which it rethrows as is instead of wrapping.
        /// </summary>
        public const string ERR_SAVE_MESSAGE = "Application has failed to save message: {0}.";
        #endregion Exception Messages

		#region Constructors

		public MessageBrokerException(string message) : base(message) { }

		public MessageBrokerException(string message, Severity severity) : base(message, severity) { }

		public MessageBrokerException(string message, Severity severity, Hashtable context) : base(message, severity, context) { }

		public MessageBrokerException(string message, Exception innerException) : base(message, innerException) { }

		public MessageBrokerException(string message, Exception innerException, Severity severity) : base(message, innerException, severity) { }

		public MessageBrokerException(string message, Exception innerException, Severity severity, Hashtable context) : base(message, innerException, severity, context) { }

		// This constructor is needed for serialization.
		public MessageBrokerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion Constructors
	}
}
