namespace Quatalia.Framework.Domain.Time
{
    using System;
	using System.Globalization;

	#region Base Class

	/// <summary>
	/// Base class or objects that need to know about daylight saving.
	/// </summary>
	[Serializable]
	public abstract class DaylightStrategy
	{
		public abstract string TimeZoneNameFor(DateTime time, USTimeZone timeZone);
		public abstract string TimeZoneDescriptionFor(DateTime time, USTimeZone timeZone);
        public abstract TimeSpan UTCOffsetFor(DateTime time, USTimeZone timeZone);
        /// <summary>
        /// DaylightChangesFor receives only the year, while the other members also receive the zone
        /// they serve.
        /// </summary>
        public abstract DaylightTime DaylightChangesFor(int year);
	}
	#endregion
}
