using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Time.Exceptions
{
	/// <summary>
	/// Thrown when a time object is handed a parameter of the wrong kind, e.g. DateRange.CompareTo
	/// with something that is not a DateRange.
	/// </summary>
	[Serializable]
	public class InvalidParameterException : EnterpriseException
	{
		#region Constructors
		public InvalidParameterException(string message) : base(message, Severity.Low)
		{
		}

		public InvalidParameterException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
