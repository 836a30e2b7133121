using System;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Reflection.Exceptions
{
	/// <summary>
	/// Exception associated with an error attempting to assign a value to a property on a target
	/// using Reflection.
	/// </summary>
	[Serializable]
	public class CouldNotAssignPropertyException : EnterpriseException
	{
		#region Constants
		/// <summary>
		/// Key under which the property name is stored in the exception context.
		/// </summary>
		private const string CONTEXT_PROPERTY_NAME = "PropertyName";
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an Exception with the given message and low severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be assigned.</param>
		/// <param name="message">The message describing the exception.</param>
		public CouldNotAssignPropertyException(string propertyName, string message) :
			base(message, Severity.Low)
		{
			AddContextItem(CONTEXT_PROPERTY_NAME, propertyName);
		}

		/// <summary>
		/// Construct an Exception with the given message, the failure that caused it and low
		/// severity.
		/// </summary>
		/// <param name="propertyName">The name of the property which could not be assigned.</param>
		/// <param name="message">The message describing the exception.</param>
		/// <param name="innerException">The exception that made the assignment fail.</param>
		public CouldNotAssignPropertyException(string propertyName, string message, Exception innerException) :
			base(message, innerException, Severity.Low)
		{
			AddContextItem(CONTEXT_PROPERTY_NAME, propertyName);
		}
		#endregion
	}
}
