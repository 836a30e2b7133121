using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Persistence.Exceptions
{
	/// <summary>
	/// The exception that is thrown when some information about an instantiation of a search
	/// for an object is missing.
	/// </summary>
	[Serializable]
	public class ObjectNotFoundException : EnterpriseException
	{
		/// <summary>
		/// Used by the parameterless constructor.
		/// </summary>
		private const string DEFAULT_MESSAGE = "An object with the specified key was not found.";
		#region Constructors

		/// <summary>
		/// Parameterless Constructor - Uses a default message
		/// </summary><remarks>
		/// Calls constructor that accepts a message with: 
		/// "An object with the specified key was not found."
		/// as the string for the message parameter.
		/// </remarks>
		public ObjectNotFoundException() : this(DEFAULT_MESSAGE)
		{
		}

		/// <summary>
		/// Message Constructor
		/// </summary><remarks>
		/// Calls constructor that accepts a message and a severity with: 
		/// severity: 'Informational'. 
		/// </remarks>
		public ObjectNotFoundException(string message) : this(message, Severity.Informational)
		{
		}

		/// <summary>
		/// Message and Severity Constructor
		/// </summary><remarks>
		/// Calls constructor that accepts a message, an innerException and a severity with: 
		/// innnerException: null
		/// </remarks>
		public ObjectNotFoundException(string message, Severity severity) : this(message, null, severity)
		{
		}

		/// <summary>
		/// Message and Inner Exception Constructor
		/// </summary><remarks>
		/// Calls constructor that accepts a message, an innerException, and a severity with: 
		/// severity: 'Informational'
		/// </remarks>
		public ObjectNotFoundException(string message, Exception innerException) : this(message, innerException, Severity.Informational)
		{
		}

		/// <summary>
		/// Message, Inner Exception and Severity Constructor
		/// </summary>
		public ObjectNotFoundException(string message, Exception innerException, Severity severity) : base(message, innerException)
		{
			// Every constructor except the serialization one chains here, so Severity is
			// Informational unless a severity is passed in.
			Severity = severity;
		}

		/// <summary>
		/// Serialization Constructor
		/// </summary>
		public ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion
	}
}
