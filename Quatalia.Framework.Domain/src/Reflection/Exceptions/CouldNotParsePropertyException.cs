using System;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Reflection.Exceptions
{
	/// <summary>
	/// Exception associated with an error attempting to parse a property on a target
	/// using Reflection.
	/// </summary>
	public class CouldNotParsePropertyException : EnterpriseException
	{
		#region Constants
		/// <summary>
		/// The standard exception message
		/// </summary>
		public const string DEFAULT_EXCEPTION
			= "Property {0} count not be parsed on the target.";
		/// <summary>
		/// Key under which the property name is stored in the exception context, so handlers can
		/// read it without parsing the message.
		/// </summary>
		private const string CONTEXT_PROPERTY_NAME = "PropertyName";
		#endregion

		#region Constructors

		/// <summary>
		/// Construct an Exception with the standard message
		/// and low severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be parsed.</param>
		public CouldNotParsePropertyException(string propertyName) :
			base(string.Format(DEFAULT_EXCEPTION,propertyName),Severity.Low)
		{
            // Every constructor records the property name in the context, even when a custom
            // message leaves it out of the text.
            AddContextItem(CONTEXT_PROPERTY_NAME,propertyName);
		}

		/// <summary>
		/// Construct an Exception with the standard message
		/// and low severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be parsed.</param>
		/// <param name="innerException">The exception thrown as a result of this one.</param>
		public CouldNotParsePropertyException(string propertyName,Exception innerException) :
			base(string.Format(DEFAULT_EXCEPTION,propertyName),innerException,Severity.Low)
		{
			AddContextItem(CONTEXT_PROPERTY_NAME,propertyName);
		}

		/// <summary>
		/// Construct an Exception with the given message
		/// and low severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be parsed.</param>
		/// <param name="message">The message describing the exception.</param>
		public CouldNotParsePropertyException(string propertyName,string message) :
			base(message,Severity.Low)
		{
			// The given message replaces the standard text, so the property name is kept only in
			// the context.
			AddContextItem(CONTEXT_PROPERTY_NAME,propertyName);
		}

		/// <summary>
		/// Construct an Exception with the standard message
		/// and the given severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be parsed.</param>
		/// <param name="severity">Value describing the severity of the failure</param>
		public CouldNotParsePropertyException(string propertyName,Severity severity) :
			base(string.Format(DEFAULT_EXCEPTION,propertyName),severity)
		{
			AddContextItem(CONTEXT_PROPERTY_NAME,propertyName);
		}

		/// <summary>
		/// Construct an Exception with the given message
		/// and severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be parsed.</param>
		/// <param name="message">The message describing the exception.</param>
		/// <param name="severity">Value describing the severity of the failure</param>
		public CouldNotParsePropertyException(string propertyName,string message,Severity severity) :
			base(message,null,severity)
		{
			// Passes null as the inner exception so the overload taking message, inner exception
			// and severity is chosen.
			AddContextItem(CONTEXT_PROPERTY_NAME,propertyName);
		}
		#endregion
	}
}
