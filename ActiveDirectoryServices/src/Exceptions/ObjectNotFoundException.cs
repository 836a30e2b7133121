using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="ObjectNotFoundException"/> class represents errors raised 
	/// when an object was not found. 
	/// Generate a <see cref="ObjectNotFoundException"/> exception with a message that 
	/// describes the error.</remarks>
	[Serializable]
	public class ObjectNotFoundException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// Used only by the parameterless constructor. Overloads without a severity argument fall
		/// back to Warning, and every path ends in the three-argument constructor.
		/// </summary>
		private const string DEFAULT_MESSAGE = "An object with the specified key was not found.";

		/// <overloads>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> class.
		/// </summary>
		public ObjectNotFoundException() : this(DEFAULT_MESSAGE) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public ObjectNotFoundException(string message) : this(message, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> class 
		/// with a specified error message and severity.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotFoundException(string message, Severity severity) : this(message, null, severity) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public ObjectNotFoundException(string message, Exception innerException) : 
			this(message, innerException, Severity.Warning) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNotFoundException"/> class with 
		/// a specified error message, a reference to the inner exception that is 
		/// the cause of this exception, and the severity of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		/// <param name="severity">The severity of this exception.</param>
		public ObjectNotFoundException(string message, Exception innerException, Severity severity) : 
			base(message, innerException)
		{
			// Assigning after the base call means the caller's severity replaces anything the
			// two-argument base constructor sets. A call with only a message and severity reaches
			// here with a null inner exception.
			Severity = severity;
		}

		#endregion Constructors
	}
}
