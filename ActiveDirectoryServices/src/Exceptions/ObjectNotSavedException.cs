using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="ObjectNotSavedException"/> class represents errors raised when an object was not saved.
	/// Generate a <see cref="ObjectNotSavedException"/> exception with a message that describes the error.</remarks>
	[Serializable]
	public class ObjectNotSavedException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// Text for the parameterless constructor. Overloads that take no severity default to
		/// Warning. Every constructor funnels into the three-argument one, so Severity is assigned
		/// in exactly one spot.
		/// </summary>
		private const string DEFAULT_MESSAGE = "An object was not saved.";

		/// <overloads>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> class.
		/// </summary>
		public ObjectNotSavedException() : this(DEFAULT_MESSAGE) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public ObjectNotSavedException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotSavedException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public ObjectNotSavedException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotSavedException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotSavedException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// Severity is set after the base constructor runs, so the argument here is the final
			// value. The message-and-severity overload arrives with a null inner exception.
			Severity = severity;
		}

		#endregion Constructors
	}
}
