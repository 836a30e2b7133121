namespace Quatalia.Framework.Domain.Time
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Daylight strategy of a zone that keeps standard time all year.
	/// </summary>
	[Serializable]
	public class ConstantUTCOffSetStrategy : DaylightStrategy
	{
		public override string TimeZoneNameFor(DateTime time, USTimeZone timeZone)
		{
			return timeZone.StandardName;
		}

		public override string TimeZoneDescriptionFor(DateTime time, USTimeZone timeZone)
		{
			return timeZone.StandardDescription;
		}

		public override TimeSpan UTCOffsetFor(DateTime time, USTimeZone timeZone)
		{
			return timeZone.StandardUTCOffset;
		}

		/// <summary>
		/// No changes: start and end are DateTime.MinValue, with a zero delta.
		/// </summary>
		public override DaylightTime DaylightChangesFor(int year)
		{
			return new DaylightTime(DateTime.MinValue, DateTime.MinValue, TimeSpan.Zero);
		}
	}
}
