using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.ToolFramework.Exceptions
{
	/// <summary>
	/// Exception to be thrown in the case an IToolTask fails while executing.
	/// </summary>
	/// <pattern>Extension of EnterpriseException</pattern>
	public class TaskExecutionException : EnterpriseException
	{
		/// <summary>Default message.</summary>
		private const string DEFAULT_ERROR_MESSAGE = "Task encountered an exception.";

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TaskExecutionException()
			: base(DEFAULT_ERROR_MESSAGE)
		{
		}

		/// <summary>
		/// Constructor that assigns an error message.
		/// </summary>
		/// <param name="message">The error message describing this exception.</param>
		public TaskExecutionException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Constructor that takes an error message and inner exception
		/// and assigns them.
		/// </summary>
		/// <param name="message">The error message describing this exception.</param>
		/// <param name="innerException">The inner exception assigned to this exception.</param>
		public TaskExecutionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Constructor that takes an error message and a severity
		/// and assigns them.
		/// </summary>
		/// <param name="message">The error message describing this exception.</param>
		/// <param name="severity">The severity of this exception.</param>
		public TaskExecutionException(string message, Severity severity)
			: base(message, severity)
		{
		}

		/// <summary>
		/// Constructor that takes an error message, inner exception and severity
		/// and assigns them.
		/// </summary>
		/// <param name="message">The error message describing this exception.</param>
		/// <param name="innerException">The inner exception assigned to this exception.</param>
		/// <param name="severity">The severity of this exception.</param>
		public TaskExecutionException(string message,
													Exception innerException,
													Severity severity)
			: base(message, innerException, severity)
		{
		}
		#endregion Constructors

		#region Serialization

		/// <summary>
		/// Initializes a new instance of the TaskExecutionException class.
		/// </summary>
		/// <param name="info">A System.Runtime.Serialization.SerializationInfo object containing the serialized object data associated with the exception.</param>
		/// <param name="context">A System.Runtime.Serialization.StreamingContext object containing the contextual information about the source or destination.</param>
		/// <exception cref="ArgumentNullException">The info parameter is null.</exception>
		/// <exception cref="SerializationException">The class name is null or System.Exception.HResult is zero (0).</exception>
		public TaskExecutionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}

		#endregion Serialization
	}
}
