using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="MultipleObjectsFoundException"/> class represents errors raised 
	/// when an multiple objects were found with the specified key. 
	/// Generate a <see cref="MultipleObjectsFoundException"/> exception with a message that 
	/// describes the error.</remarks>
	[Serializable]
	public class MultipleObjectsFoundException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// The parameterless constructor passes this message on. Every overload that takes no
		/// severity uses Warning. All overloads end in the last constructor, so the severity is set
		/// in one place.
		/// </summary>
		private const string DEFAULT_MESSAGE = "Multiple objects were found with the specified key.";

		/// <overloads>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> class.
		/// </summary>
		public MultipleObjectsFoundException() : this(DEFAULT_MESSAGE) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public MultipleObjectsFoundException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public MultipleObjectsFoundException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public MultipleObjectsFoundException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectsFoundException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public MultipleObjectsFoundException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// Severity is assigned after the two-argument base constructor has run, so the value
			// passed in is always the one the exception keeps. The message-and-severity overload
			// arrives here with a null inner exception, and the parameterless one with
			// DEFAULT_MESSAGE and Warning.
			Severity = severity;
		}

		#endregion Constructors
	}
}
