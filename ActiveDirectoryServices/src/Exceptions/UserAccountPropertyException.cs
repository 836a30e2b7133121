using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="UserAccountPropertyException"/> class represents errors raised when an error occurred when reading or setting a UserAccountControl property. 
	/// Generate a <see cref="UserAccountPropertyException"/> exception with a message that describes the error.</remarks>
	[Serializable]
	public class UserAccountPropertyException : EnterpriseException
	{
		#region Constructors

		/// <overloads>
		/// Initializes a new instance of the <see cref="UserAccountPropertyException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountPropertyException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public UserAccountPropertyException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountPropertyException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public UserAccountPropertyException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountPropertyException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public UserAccountPropertyException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountPropertyException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public UserAccountPropertyException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// There is no parameterless constructor, so a message is always required. Overloads
			// without a severity default to Warning. Every constructor chains into this one, and
			// assigning Severity after the base call means the caller's value is final. The
			// message-and-severity overload supplies a null inner exception.
			Severity = severity;
		}

		#endregion Constructors
	}
}
