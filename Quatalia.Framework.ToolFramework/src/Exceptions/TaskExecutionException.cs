using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.ToolFramework.Exceptions
{
	/// <summary>
	/// TaskExecutionException signals a problem that occurred while executing a particular process or step.
	/// </summary>
	public class TaskExecutionException : EnterpriseException
	{
		#region | Private Static (Constants) Members |

		/// <summary>
		/// <para>
		/// A constant value containing the default error message of 
		/// <c>"Task encountered an exception."</c> that should be applied 
		/// when an instance is created in which no specific error message 
		/// is needed or applicable.
		/// </para>
		/// </summary>
		private const string DEFAULT_ERROR_MESSAGE = "Task encountered an exception.";

		#endregion

		#region | Public (Constructors) Members |

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>TaskExecutionException</c> using the 
		/// default error message.
		/// </para>
		/// </summary>
		public TaskExecutionException() : base(DEFAULT_ERROR_MESSAGE) { }

		/// <summary>
		/// <para>Creates a new instance of <c>TaskExecutionException</c>.</para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		public TaskExecutionException(string message) : base(message) { }

		/// <summary>
		/// <para>Creates a new instance of <c>TaskExecutionException</c>.</para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="innerException">
		/// An exception that is the root cause or inner exception of the
		/// <c>TaskExecutionException</c>.
		/// </param>
		public TaskExecutionException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>TaskExecutionException</c>.  In addition 
		/// to an error message string, this constructor will allow you to specify
		/// a severity for the exception.  Setting a severity for the exception 
		/// is required for certain exception/event logging policies.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		public TaskExecutionException(string message, Severity severity) : base(message, severity) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>TaskExecutionException</c>.  In addition 
		/// to an error message string and an underlying root cause exception, 
		/// this constructor will allow you to specify
		/// a severity for the exception.  Setting a severity for the exception 
		/// is required for certain exception/event logging policies.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="innerException">
		/// An exception that is the root cause or inner exception of the
		/// <c>TaskExecutionException</c>.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		public TaskExecutionException(string message, Exception innerException, Severity severity) : base(message, innerException, severity) { }

		#endregion

		#region | Public (Other) Members |

		/// <summary>
		/// Constructor is required to meet .NET standards for serializable exceptions.
		/// </summary>
		/// <param name="info">Serialization object for the base class.</param>
		/// <param name="context">Streaming context for the base class.</param>
		public TaskExecutionException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion
	}
}
