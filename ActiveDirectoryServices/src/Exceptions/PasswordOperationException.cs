using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="PasswordOperationException"/> class represents errors raised when a password operation failed. 
	/// Generate a <see cref="PasswordOperationException"/> exception with a message that describes the error.</remarks>
	[Serializable]
	public class PasswordOperationException : EnterpriseException
	{
		#region Constructors

		/// <overloads>
		/// Initializes a new instance of the <see cref="PasswordOperationException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordOperationException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public PasswordOperationException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordOperationException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public PasswordOperationException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordOperationException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public PasswordOperationException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordOperationException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public PasswordOperationException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// This type has no default message and no parameterless constructor, so every instance
			// needs an explicit message. Overloads without a severity use Warning. All
			// constructors end here, and Severity is assigned after the two-argument base call, so
			// the value passed in is the one kept. A message-and-severity call reaches here with a
			// null inner exception.
			Severity = severity;
		}

		#endregion Constructors
	}
}
