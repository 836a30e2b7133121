namespace Quatalia.Framework.Logging.Exceptions
{
	#region Namespace Imports

	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	using Quatalia.Framework.Domain.Exceptions;

	#endregion

	/// <summary>
	/// Raised by ExceptionWriter when handlers failed to log an exception and
	/// ThrowExceptionsWhenLogging is set; its context names each failed handler with its error.
	/// </summary>
	[Serializable]
	public class ExceptionWritingException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// Constructs an instance of ExceptionWritingException type.
		/// </summary>
		public ExceptionWritingException(string message, Hashtable failures) : base(message, Severity.Low, failures)
		{}

		/// <summary>
		/// Constructs an instance of ExceptionWritingException type.
		/// </summary>
		protected ExceptionWritingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
		#endregion
	}
}
