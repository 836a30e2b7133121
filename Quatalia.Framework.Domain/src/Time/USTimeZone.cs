namespace Quatalia.Framework.Domain.Time
{
	using System;
	using System.Collections;
	using System.Globalization;

	/// <summary>
	/// A US time zone: its names, its standard offset from UTC and whether it observes daylight
	/// saving time, which its DaylightStrategy works out.
	/// </summary>
	[Serializable]
	public class USTimeZone : TimeZone
	{
		#region Constants
		private static readonly TimeSpan DAYLIGHT_CHANGE = new TimeSpan(-1, 0, 0);
		#endregion

		#region Instance Variables
		private string i_StandardName;
		private string i_StandardDescription;
		private string i_DaylightName;
		private string i_DaylightDescription;
		private TimeSpan i_StandardUTCOffset;
		private bool i_ObservesDaylightSavings;
		private DaylightStrategy i_Strategy;
		#endregion

		#region Constructors
		public USTimeZone(string standardName, string standardDescription, TimeSpan standardUTCOffset, bool observesDaylightSavings)
			: this(standardName, standardDescription, String.Empty, String.Empty, standardUTCOffset, observesDaylightSavings)
		{
		}

		public USTimeZone(string standardName, string standardDescription, string daylightName, string daylightDescription,
		                  TimeSpan standardUTCOffset, bool observesDaylightSavings)
		{
			i_StandardName = standardName;
			i_StandardDescription = standardDescription;
			i_DaylightName = daylightName;
			i_DaylightDescription = daylightDescription;
			i_StandardUTCOffset = standardUTCOffset;
			i_ObservesDaylightSavings = observesDaylightSavings;
			if (observesDaylightSavings)
			{
				i_Strategy = new ChangingUTCOffSetStrategy();
			}
			else
			{
				i_Strategy = new ConstantUTCOffSetStrategy();
			}
		}
		#endregion

		#region Defined Time Zones
		public static USTimeZone UniversalTimeZone()
		{
			return new USTimeZone("GMT", "Greenwich Mean Time", new TimeSpan(0, 0, 0), false);
		}

		public static USTimeZone AtlanticTimeZone()
		{
			return new USTimeZone("AST", "Atlantic Standard Time", new TimeSpan(-4, 0, 0), false);
		}

		public static USTimeZone EasternTimeZone()
		{
			return new USTimeZone("EST", "Eastern Standard Time", "EDT", "Eastern Daylight Time", new TimeSpan(-5, 0, 0), true);
		}

		public static USTimeZone EasternNoDaylightSavingsTimeZone()
		{
			return new USTimeZone("EST", "Eastern Standard Time", new TimeSpan(-5, 0, 0), false);
		}

		public static USTimeZone CentralTimeZone()
		{
			return new USTimeZone("CST", "Central Standard Time", "CDT", "Central Daylight Time", new TimeSpan(-6, 0, 0), true);
		}

		public static USTimeZone MountainTimeZone()
		{
			return new USTimeZone("MST", "Mountain Standard Time", "MDT", "Mountain Daylight Time", new TimeSpan(-7, 0, 0), true);
		}

		public static USTimeZone MountainNoDaylightSavingsTimeZone()
		{
			return new USTimeZone("MST", "Mountain Standard Time", new TimeSpan(-7, 0, 0), false);
		}

		public static USTimeZone PacificTimeZone()
		{
			return new USTimeZone("PST", "Pacific Standard Time", "PDT", "Pacific Daylight Time", new TimeSpan(-8, 0, 0), true);
		}

		public static USTimeZone AlaskanTimeZone()
		{
			return new USTimeZone("AKST", "Alaskan Standard Time", new TimeSpan(-9, 0, 0), false);
		}

		public static USTimeZone HawaiiAleutianTimeZone()
		{
			return new USTimeZone("HST", "Hawaiian-Aleutian Standard Time", new TimeSpan(-10, 0, 0), false);
		}

		public static USTimeZone SamoaTimeZone()
		{
			return new USTimeZone("SST", "Samoa Standard Time", new TimeSpan(-11, 0, 0), false);
		}

		/// <summary>
		/// The machine's zone, described by the machine's own names; it observes daylight saving
		/// when its daylight name differs from its standard name.
		/// </summary>
		public static USTimeZone LocalTimeZone()
		{
			TimeZone current = TimeZone.CurrentTimeZone;
			bool observesDaylightSavings = !current.DaylightName.Equals(current.StandardName);
			TimeSpan standardUTCOffset = current.GetUtcOffset(DateTime.Now);
			if (current.IsDaylightSavingTime(DateTime.Now))
			{
				standardUTCOffset = standardUTCOffset + DAYLIGHT_CHANGE;
			}
			return new USTimeZone(current.StandardName, current.StandardName, current.DaylightName, current.DaylightName,
			                      standardUTCOffset, observesDaylightSavings);
		}

		/// <summary>
		/// Every defined zone but the local one.
		/// </summary>
		public static ArrayList AllTimeZones()
		{
			ArrayList zones = new ArrayList();
			zones.Add(UniversalTimeZone());
			zones.Add(AtlanticTimeZone());
			zones.Add(EasternTimeZone());
			zones.Add(EasternNoDaylightSavingsTimeZone());
			zones.Add(CentralTimeZone());
			zones.Add(MountainTimeZone());
			zones.Add(MountainNoDaylightSavingsTimeZone());
			zones.Add(PacificTimeZone());
			zones.Add(AlaskanTimeZone());
			zones.Add(HawaiiAleutianTimeZone());
			zones.Add(SamoaTimeZone());
			return zones;
		}

		/// <summary>
		/// The first defined zone with the name as its standard or daylight name or description.
		/// </summary>
		public static USTimeZone TimeZoneFor(string name)
		{
			foreach (USTimeZone zone in AllTimeZones())
			{
				if (zone.IsNamed(name))
				{
					return zone;
				}
			}
			throw new Exceptions.TimeZoneNotFoundException(name);
		}

		/// <summary>
		/// As TimeZoneFor(name), among the zones that do or don't observe daylight saving.
		/// </summary>
		public static USTimeZone TimeZoneFor(string name, bool observesDaylightSavings)
		{
			foreach (USTimeZone zone in AllTimeZones())
			{
				if (zone.IsNamed(name) && (zone.ObservesDaylightSavings == observesDaylightSavings))
				{
					return zone;
				}
			}
			throw new Exceptions.TimeZoneNotFoundException(name);
		}
		#endregion

		#region Properties
		public override string StandardName
		{
			get { return i_StandardName; }
		}

		public string StandardDescription
		{
			get { return i_StandardDescription; }
		}

		public override string DaylightName
		{
			get { return i_DaylightName; }
		}

		public string DaylightDescription
		{
			get { return i_DaylightDescription; }
		}

		public TimeSpan StandardUTCOffset
		{
			get { return i_StandardUTCOffset; }
		}

		public bool ObservesDaylightSavings
		{
			get { return i_ObservesDaylightSavings; }
		}

		/// <summary>
		/// The present time on this zone's clocks.
		/// </summary>
		public DateTime Now
		{
			get { return UniversalNowPlus(UTCOffsetAt(DateTime.UtcNow)); }
		}

		private DaylightStrategy Strategy
		{
			get { return i_Strategy; }
		}
		#endregion

		#region Time Zone Methods
		public string NameFor(DateTime time)
		{
			return Strategy.TimeZoneNameFor(time, this);
		}

		public string DescriptionFor(DateTime time)
		{
			return Strategy.TimeZoneDescriptionFor(time, this);
		}

		public TimeSpan UTCOffsetFor(DateTime time)
		{
			return Strategy.UTCOffsetFor(time, this);
		}

		/// <summary>
		/// The year's switch to daylight time and back (both at 2 AM) with a delta of -1 hour, or
		/// DateTime.MinValue for both and no delta where daylight saving is not observed.
		/// </summary>
		public DaylightTime DayLightChangesFor(int year)
		{
			ChangingUTCOffSetStrategy rules = Strategy as ChangingUTCOffSetStrategy;
			if (rules == null)
			{
				return Strategy.DaylightChangesFor(year);
			}
			return new DaylightTime(rules.DaylightStartTimeFor(year), rules.StandardStartTimeFor(year), DAYLIGHT_CHANGE);
		}

		public bool IsDaylightSavingsTime(DateTime time)
		{
			return UTCOffsetFor(time) != StandardUTCOffset;
		}

		/// <summary>
		/// The time in this zone at the instant of the given time of another zone.
		/// </summary>
		public USDateTime ConvertFrom(USDateTime time)
		{
			DateTime universalTime = time.TimeZone.ToUniversalTime(time.AsDateTime());
			return new USDateTime(this, universalTime + UTCOffsetAt(universalTime));
		}

		public static string NameFor(USDateTime time)
		{
			return time.TimeZone.NameFor(time.AsDateTime());
		}

		public static string DescriptionFor(USDateTime time)
		{
			return time.TimeZone.DescriptionFor(time.AsDateTime());
		}

		public static TimeSpan UTCOffsetFor(USDateTime time)
		{
			return time.TimeZone.UTCOffsetFor(time.AsDateTime());
		}

		public static bool IsDaylightSavingTime(USDateTime time)
		{
			return time.TimeZone.IsDaylightSavingsTime(time.AsDateTime());
		}

		public static USDateTime ToUniversalTime(USDateTime time)
		{
			return new USDateTime(UniversalTimeZone(), time.TimeZone.ToUniversalTime(time.AsDateTime()));
		}
		#endregion

		#region TimeZone Overrides
		public override DaylightTime GetDaylightChanges(int year)
		{
			return DayLightChangesFor(year);
		}

		public override TimeSpan GetUtcOffset(DateTime time)
		{
			return UTCOffsetFor(time);
		}

		/// <summary>
		/// Reads the time on this zone's clocks, whatever its Kind says.
		/// </summary>
		public override DateTime ToUniversalTime(DateTime time)
		{
			return time - UTCOffsetFor(time);
		}

		/// <summary>
		/// Zones are equal when their names, offset and daylight observance are.
		/// </summary>
		public override bool Equals(object obj)
		{
			USTimeZone other = obj as USTimeZone;
			return (other != null)
				&& (StandardName == other.StandardName)
				&& (StandardDescription == other.StandardDescription)
				&& (DaylightName == other.DaylightName)
				&& (DaylightDescription == other.DaylightDescription)
				&& (StandardUTCOffset == other.StandardUTCOffset)
				&& (ObservesDaylightSavings == other.ObservesDaylightSavings);
		}

		public override int GetHashCode()
		{
			return StandardName.GetHashCode() ^ StandardUTCOffset.GetHashCode() ^ ObservesDaylightSavings.GetHashCode();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The present universal time moved by the offset; Now reads the clock through it last.
		/// </summary>
		private static DateTime UniversalNowPlus(TimeSpan offset)
		{
			return DateTime.UtcNow + offset;
		}

		/// <summary>
		/// The offset of this zone's clocks at the universal time. Daylight time starts at 2 AM
		/// standard time but ends at 2 AM daylight time, so an instant whose standard reading is in
		/// daylight time is read again in daylight time, which leaves the repeated hour standard.
		/// </summary>
		private TimeSpan UTCOffsetAt(DateTime universalTime)
		{
			DateTime standardTime = universalTime + StandardUTCOffset;
			return UTCOffsetFor(IsDaylightSavingsTime(standardTime) ? standardTime - DAYLIGHT_CHANGE : standardTime);
		}

		private bool IsNamed(string name)
		{
			return (name == StandardName) || (name == StandardDescription)
				|| (name == DaylightName) || (name == DaylightDescription);
		}
		#endregion
	}
}
