namespace Quatalia.Framework.Domain.Time
{
	using System;
	using System.Runtime.Serialization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	using Quatalia.Framework.Domain.Time.Exceptions;

	/// <summary>
	/// A date and time together with the US time zone it is read in. Its text form is
	/// "M/d/yyyy H:m:s.fff" and the zone's name for that time, e.g. "12/3/2006 5:12:23.345 CST";
	/// XML and SOAP serialization carry that text.
	/// </summary>
	[Serializable]
	public class USDateTime : ICloneable, IComparable, ISerializable, IXmlSerializable
	{
		#region Constants
		private const string DATE_TIME_FORMAT = "M/d/yyyy H:m:s.fff";
		private const string ZONE_FORMAT = "{0} {1}";
		/// <summary>
		/// In ToString(format) this stands for the zone's full name (its description).
		/// </summary>
		private const string ZONE_DESCRIPTION_PATTERN = "ZZ";
		private const string SERIALIZED_DATE = "Date";
		private const string MSG_NO_DATE_TIME = "The text '{0}' is not a US date and time.";
		#endregion

		#region Instance Variables
		private USTimeZone i_TimeZone;
		private DateTime i_DateTime;
		#endregion

		#region Constructors
		/// <summary>
		/// For XML serialization, which fills the value through ReadXml.
		/// </summary>
		public USDateTime() : this(DefaultTimeZone(), DateTime.MinValue)
		{
		}

		public USDateTime(USTimeZone timeZone, DateTime dateTime)
		{
			i_TimeZone = timeZone;
			i_DateTime = dateTime;
		}

		protected USDateTime(SerializationInfo info, StreamingContext context)
		{
			Assign(Parse(info.GetString(SERIALIZED_DATE)));
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Today's date of this machine, in the zone.
		/// </summary>
		public static USDateTime Today(USTimeZone timeZone)
		{
			return new USDateTime(timeZone, DateTime.Today);
		}

		/// <summary>
		/// The present time of this machine, in the zone.
		/// </summary>
		public static USDateTime Now(USTimeZone timeZone)
		{
			return new USDateTime(timeZone, DateTime.Now);
		}

		/// <summary>
		/// Reads a date and time followed by one optional zone name (a standard or daylight name
		/// or description, e.g. "CST" or "Central Daylight Time"); without a name the zone is
		/// Central. Throws FormatException when the text is no such value.
		/// </summary>
		public static USDateTime Parse(string text)
		{
			USTimeZone timeZone = DefaultTimeZone();
			string dateTimeText = text.Trim();
			string zoneName = String.Empty;
			foreach (USTimeZone zone in USTimeZone.AllTimeZones())
			{
				foreach (string name in new string[] { zone.StandardName, zone.StandardDescription, zone.DaylightName, zone.DaylightDescription })
				{
					if ((name.Length > zoneName.Length) && dateTimeText.EndsWith(" " + name))
					{
						zoneName = name;
					}
				}
			}
			if (zoneName.Length > 0)
			{
				timeZone = USTimeZone.TimeZoneFor(zoneName);
				dateTimeText = dateTimeText.Substring(0, dateTimeText.Length - zoneName.Length).TrimEnd();
			}
			try
			{
				return new USDateTime(timeZone, DateTime.Parse(dateTimeText));
			}
			catch (FormatException exception)
			{
				throw new FormatException(string.Format(MSG_NO_DATE_TIME, text), exception);
			}
		}

		private static USTimeZone DefaultTimeZone()
		{
			return USTimeZone.CentralTimeZone();
		}
		#endregion

		#region Properties
		public USTimeZone TimeZone
		{
			get { return i_TimeZone; }
		}

		public USDateTime Date
		{
			get { return new USDateTime(TimeZone, i_DateTime.Date); }
		}

		public int Day
		{
			get { return i_DateTime.Day; }
		}

		public DayOfWeek DayOfWeek
		{
			get { return i_DateTime.DayOfWeek; }
		}

		public int DayOfYear
		{
			get { return i_DateTime.DayOfYear; }
		}

		public int Hour
		{
			get { return i_DateTime.Hour; }
		}

		public int Millisecond
		{
			get { return i_DateTime.Millisecond; }
		}

		public int Month
		{
			get { return i_DateTime.Month; }
		}

		public int Second
		{
			get { return i_DateTime.Second; }
		}

		public int Year
		{
			get { return i_DateTime.Year; }
		}

		public long Ticks
		{
			get { return i_DateTime.Ticks; }
		}

		public TimeSpan TimeOfDay
		{
			get { return i_DateTime.TimeOfDay; }
		}
		#endregion

		#region Public Methods
		public DateTime AsDateTime()
		{
			return i_DateTime;
		}

		/// <summary>
		/// The same instant in the machine's zone.
		/// </summary>
		public USDateTime AsLocal()
		{
			return USTimeZone.LocalTimeZone().ConvertFrom(this);
		}

		public USDateTime Add(TimeSpan value)
		{
			return new USDateTime(TimeZone, i_DateTime.Add(value));
		}

		public USDateTime AddDays(double value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddDays(value));
		}

		public USDateTime AddHours(double value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddHours(value));
		}

		public USDateTime AddMilliseconds(double value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddMilliseconds(value));
		}

		public USDateTime AddMinutes(double value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddMinutes(value));
		}

		public USDateTime AddMonths(int months)
		{
			return new USDateTime(TimeZone, i_DateTime.AddMonths(months));
		}

		public USDateTime AddSeconds(double value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddSeconds(value));
		}

		public USDateTime AddTicks(long value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddTicks(value));
		}

		public USDateTime AddYears(int value)
		{
			return new USDateTime(TimeZone, i_DateTime.AddYears(value));
		}

		public USDateTime Subtract(TimeSpan value)
		{
			return new USDateTime(TimeZone, i_DateTime.Subtract(value));
		}

		/// <summary>
		/// The time between the two instants, whatever their zones.
		/// </summary>
		public TimeSpan Subtract(USDateTime value)
		{
			return AsUniversalTime().Subtract(value.AsUniversalTime());
		}

		/// <summary>
		/// Orders by instant, whatever the zones.
		/// </summary>
		public int CompareTo(object obj)
		{
			USDateTime other = obj as USDateTime;
			if (other == null)
			{
				throw new InvalidParameterException(string.Format(MSG_NO_DATE_TIME, obj));
			}
			return AsUniversalTime().CompareTo(other.AsUniversalTime());
		}

		public object Clone()
		{
			return new USDateTime(TimeZone, i_DateTime);
		}

		/// <summary>
		/// Equal when both zone and date and time are.
		/// </summary>
		public override bool Equals(object obj)
		{
			USDateTime other = obj as USDateTime;
			return (other != null) && TimeZone.Equals(other.TimeZone) && (i_DateTime == other.i_DateTime);
		}

		public override int GetHashCode()
		{
			return TimeZone.GetHashCode() ^ i_DateTime.GetHashCode();
		}

		public override string ToString()
		{
			return WithZoneName(i_DateTime.ToString(DATE_TIME_FORMAT));
		}

		/// <summary>
		/// Formats as DateTime.ToString(format) does, with "ZZ" standing for the zone's full name.
		/// </summary>
		public string ToString(string format)
		{
			string description = "'" + USTimeZone.DescriptionFor(this) + "'";
			return i_DateTime.ToString(format.Replace(ZONE_DESCRIPTION_PATTERN, description));
		}

		public string ToShortDateString()
		{
			return WithZoneName(i_DateTime.ToShortDateString());
		}

		public string ToLongDateString()
		{
			return WithZoneName(i_DateTime.ToLongDateString());
		}

		public string ToShortTimeString()
		{
			return WithZoneName(i_DateTime.ToShortTimeString());
		}

		public string ToLongTimeString()
		{
			return WithZoneName(i_DateTime.ToLongTimeString());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(SERIALIZED_DATE, ToString());
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			Assign(Parse(reader.GetAttribute(SERIALIZED_DATE)));
			reader.Skip();
		}

		/// <summary>
		/// The text form as the one attribute Date, after the xsi and xsd declarations that
		/// XmlSerializer gives a plain class (in .NET's order; Mono's XmlSerializer swaps them).
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
			writer.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
			writer.WriteAttributeString(SERIALIZED_DATE, ToString());
		}
		#endregion

		#region Private Methods
		private DateTime AsUniversalTime()
		{
			return TimeZone.ToUniversalTime(i_DateTime);
		}

		private string WithZoneName(string text)
		{
			return string.Format(ZONE_FORMAT, text, USTimeZone.NameFor(this));
		}

		private void Assign(USDateTime source)
		{
			i_TimeZone = source.TimeZone;
			i_DateTime = source.i_DateTime;
		}
		#endregion
	}
}
