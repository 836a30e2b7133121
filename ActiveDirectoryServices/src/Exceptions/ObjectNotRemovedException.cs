using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="ObjectNotRemovedException"/> class represents errors raised when an object was not removed. 
	/// Generate a <see cref="ObjectNotRemovedException"/> exception with a message that describes the error.</remarks>
	[Serializable]
	public class ObjectNotRemovedException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// The parameterless constructor uses this text. Any overload that omits severity uses
		/// Warning, and all overloads chain down to the final constructor, which is the only place
		/// Severity is set.
		/// </summary>
		private const string DEFAULT_MESSAGE = "An object was not removed.";

		/// <overloads>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> class.
		/// </summary>
		public ObjectNotRemovedException() : this(DEFAULT_MESSAGE) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public ObjectNotRemovedException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotRemovedException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public ObjectNotRemovedException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotRemovedException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotRemovedException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// The base constructor takes only message and inner exception. Setting Severity
			// afterwards ensures the value given here wins. The message-and-severity overload
			// passes a null inner exception.
			Severity = severity;
		}

		#endregion Constructors
	}
}
