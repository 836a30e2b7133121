namespace Quatalia.Framework.Logging.Exceptions
{
	#region Namespace Imports

	using System;
	using System.Runtime.Serialization;
	using Quatalia.Framework.Domain.Exceptions;

	#endregion

	/// <summary>
	/// Implements Application Logging Service exceptions.
	/// </summary>
	[Serializable]
	public partial class ApplicationLogServiceException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// Constructs an instance of ApplicationLogServiceException type.
		/// </summary>
		public ApplicationLogServiceException(string message) : base(message)
		{}

		/// <summary>
		/// Constructs an instance of ApplicationLogServiceException type.
		/// </summary>
		public ApplicationLogServiceException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Constructs an instance of ApplicationLogServiceException type.
		/// </summary>
		protected ApplicationLogServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Constructs an instance of ApplicationLogServiceException type.
		/// </summary>
		public ApplicationLogServiceException(string message, Severity severity) : base(message, severity)
		{}

		/// <summary>
		/// Constructs an instance of ApplicationLogServiceException type.
		/// </summary>
		public ApplicationLogServiceException(string message, Exception innerException, Severity severity) : base(message, innerException, severity)
		{}
		#endregion
	}
}
