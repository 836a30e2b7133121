namespace Quatalia.Framework.Domain.Time
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Daylight strategy of a zone that observes US daylight saving time: one hour ahead from
	/// 2 AM on the first Sunday of April to 2 AM on the last Sunday of October until 2006, and
	/// from the second Sunday of March to the first Sunday of November from 2007.
	/// </summary>
	[Serializable]
	public class ChangingUTCOffSetStrategy : DaylightStrategy
	{
		#region Constants
		private const int FIRST_RULES_CHANGE_YEAR = 2007;
		private const int SWITCH_HOUR = 2;
		private static readonly TimeSpan DAYLIGHT_DELTA = new TimeSpan(1, 0, 0);
		private static readonly TimeSpan ONE_SECOND = new TimeSpan(0, 0, 1);
		#endregion

		#region Public Methods
		public override string TimeZoneNameFor(DateTime time, USTimeZone timeZone)
		{
			return IsDaylightTime(time) ? timeZone.DaylightName : timeZone.StandardName;
		}

		public override string TimeZoneDescriptionFor(DateTime time, USTimeZone timeZone)
		{
			return IsDaylightTime(time) ? timeZone.DaylightDescription : timeZone.StandardDescription;
		}

		public override TimeSpan UTCOffsetFor(DateTime time, USTimeZone timeZone)
		{
			return IsDaylightTime(time) ? timeZone.StandardUTCOffset + DAYLIGHT_DELTA : timeZone.StandardUTCOffset;
		}

		/// <summary>
		/// The year's changes as the machine's own zone reports them under Mono: the end is the
		/// last second of daylight time, and the delta is the hour gained.
		/// </summary>
		public override DaylightTime DaylightChangesFor(int year)
		{
			return new DaylightTime(DaylightStartTimeFor(year), StandardStartTimeFor(year) - ONE_SECOND, DAYLIGHT_DELTA);
		}

		/// <summary>
		/// 2 AM on the day daylight time starts.
		/// </summary>
		public DateTime DaylightStartTimeFor(int year)
		{
			if (year < FIRST_RULES_CHANGE_YEAR)
			{
				return SundayOnOrAfter(new DateTime(year, 4, 1, SWITCH_HOUR, 0, 0));
			}
			return SundayOnOrAfter(new DateTime(year, 3, 8, SWITCH_HOUR, 0, 0));
		}

		/// <summary>
		/// 2 AM on the day standard time starts again.
		/// </summary>
		public DateTime StandardStartTimeFor(int year)
		{
			if (year < FIRST_RULES_CHANGE_YEAR)
			{
				return SundayOnOrAfter(new DateTime(year, 10, 25, SWITCH_HOUR, 0, 0));
			}
			return SundayOnOrAfter(new DateTime(year, 11, 1, SWITCH_HOUR, 0, 0));
		}
		#endregion

		#region Private Methods
		private bool IsDaylightTime(DateTime time)
		{
			return (DaylightStartTimeFor(time.Year) <= time) && (time < StandardStartTimeFor(time.Year));
		}

		private static DateTime SundayOnOrAfter(DateTime day)
		{
			return day.AddDays((7 - (int)day.DayOfWeek) % 7);
		}
		#endregion
	}
}
