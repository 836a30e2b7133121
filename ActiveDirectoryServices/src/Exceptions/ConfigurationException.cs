using System;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions
{
	/// <summary>
	/// Represents errors that occur during application execution.
	/// </summary>
	/// <remarks>The <see cref="ConfigurationException"/> class represents errors raised when reading from the configuration.
	/// Generate a <see cref="ConfigurationException"/> exception with a message that describes the error. </remarks>
	[Serializable]
	public class ConfigurationException : EnterpriseException
	{
		#region Constructors

		/// <overloads>
		/// Initializes a new instance of the <see cref="ConfigurationException"/> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationException"/> 
		/// class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public ConfigurationException(string message) : base(message, Severity.Error) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationException"/> 
		/// class with a specified error message and a reference to the inner 
		/// exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. </param>
		public ConfigurationException(string message, Exception innerException) : 
			base(message, innerException, Severity.Error) {}

		#endregion Constructors
	}
}
