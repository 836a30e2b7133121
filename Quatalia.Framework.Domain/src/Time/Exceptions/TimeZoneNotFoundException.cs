/*
 * Signals that no US time zone carries the name asked for. It raises a low-severity exception
 * whose message and context both hold that name, and it can be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Time.Exceptions
{
	/// <summary>
	/// Thrown by USTimeZone.TimeZoneFor when no defined zone carries the name asked for.
	/// </summary>
	[Serializable]
	public class TimeZoneNotFoundException : EnterpriseException
	{
		#region Constants
		private const string DEFAULT_MESSAGE = "No US time zone is named {0}.";
		private const string CONTEXT_NAME = "TimeZone.Name";
		#endregion

		#region Constructors
		public TimeZoneNotFoundException(string name) : base(string.Format(DEFAULT_MESSAGE, name), Severity.Low)
		{
			// Keeps the raw name under the TimeZone.Name key, next to the formatted message.
			AddContextItem(CONTEXT_NAME, name);
		}

		public TimeZoneNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
