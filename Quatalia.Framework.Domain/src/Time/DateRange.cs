using System;
using System.Collections;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Time.Exceptions;

namespace Quatalia.Framework.Domain.Time
{
	/// <summary>
	/// A span of time from a start to an end date, never ending before it starts.
	/// </summary>
	[Serializable]
	public class DateRange : IComparable
	{
		#region Constants
		private const string MSG_END_BEFORE_START = "The end date {1} of a date range may not lie before its start date {0}.";
		private const string MSG_SPLIT_OUTSIDE = "The split point {0} does not lie inside the date range {1}.";
		private const string MSG_NOT_A_DATE_RANGE = "A date range can only be compared with another date range, not with {0}.";
		private const string RANGE_FORMAT = "{0} - {1}";
		#endregion

		#region Instance Variables
		private DateTime i_StartDate;
		private DateTime i_EndDate;
		#endregion

		#region Constructors
		/// <summary>
		/// A zero-length range at midnight today.
		/// </summary>
		public DateRange() : this(DateTime.Today, DateTime.Today)
		{
		}

		public DateRange(DateTime startDate, DateTime endDate)
		{
			CheckOrder(startDate, endDate);
			i_StartDate = startDate;
			i_EndDate = endDate;
		}

		/// <summary>
		/// The whole calendar month, quarter or year holding the date, from its first day to its
		/// last day (both at midnight).
		/// </summary>
		public DateRange(DateTime date, PeriodTypes periodType)
		{
			int months = (int)periodType;
			int firstMonth = ((date.Month - 1) / months) * months + 1;
			i_StartDate = new DateTime(date.Year, firstMonth, 1);
			i_EndDate = i_StartDate.AddMonths(months).AddDays(-1);
		}
		#endregion

		#region Properties
		public DateTime StartDate
		{
			get { return i_StartDate; }
			set
			{
				CheckOrder(value, i_EndDate);
				i_StartDate = value;
			}
		}

		public DateTime EndDate
		{
			get { return i_EndDate; }
			set
			{
				CheckOrder(i_StartDate, value);
				i_EndDate = value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The range that stands for no time at all.
		/// </summary>
		public static DateRange Empty()
		{
			return new DateRange(DateTime.MinValue, DateTime.MinValue);
		}

		/// <summary>
		/// True when the time lies strictly between the start and the end.
		/// </summary>
		public bool Contains(DateTime time)
		{
			return (StartDate < time) && (time < EndDate);
		}

		/// <summary>
		/// Cuts the range at the time into two ranges that meet there; the time must lie inside.
		/// </summary>
		public DateRange[] Split(DateTime time)
		{
			if (!Contains(time))
			{
				throw new EnterpriseException(string.Format(MSG_SPLIT_OUTSIDE, time, this));
			}
			return new DateRange[] { new DateRange(StartDate, time), new DateRange(time, EndDate) };
		}

		/// <summary>
		/// The range from the earlier start to the later end of both ranges.
		/// </summary>
		public DateRange JoinWith(DateRange other)
		{
			DateTime start = (StartDate < other.StartDate) ? StartDate : other.StartDate;
			DateTime end = (EndDate > other.EndDate) ? EndDate : other.EndDate;
			return new DateRange(start, end);
		}

		/// <summary>
		/// The range between two ranges: zero length when they abut, Empty() when they overlap.
		/// </summary>
		public DateRange GapBetween(DateRange other)
		{
			if (Overlaps(other))
			{
				return Empty();
			}
			DateRange lower = (CompareTo(other) < 0) ? this : other;
			DateRange higher = (lower == this) ? other : this;
			return new DateRange(lower.EndDate, higher.StartDate);
		}

		/// <summary>
		/// True when one range ends where the other starts.
		/// </summary>
		public bool Abuts(DateRange other)
		{
			return (EndDate == other.StartDate) || (other.EndDate == StartDate);
		}

		public bool IsZeroLength()
		{
			return StartDate == EndDate;
		}

		/// <summary>
		/// A period is complete once its end lies before today.
		/// </summary>
		public bool IsCompletePeriod()
		{
			return EndDate < DateTime.Today;
		}

		/// <summary>
		/// One range per calendar month touched, each cut to this range's start and end.
		/// </summary>
		public ArrayList MonthsInRange()
		{
			ArrayList months = new ArrayList();
			DateTime monthStart = new DateTime(StartDate.Year, StartDate.Month, 1);
			while (monthStart <= EndDate)
			{
				DateTime monthEnd = monthStart.AddMonths(1).AddDays(-1);
				months.Add(new DateRange(
					(monthStart < StartDate) ? StartDate : monthStart,
					(monthEnd > EndDate) ? EndDate : monthEnd));
				monthStart = monthStart.AddMonths(1);
			}
			return months;
		}

		/// <summary>
		/// Orders by start date, then by end date.
		/// </summary>
		public int CompareTo(object obj)
		{
			DateRange other = obj as DateRange;
			if (other == null)
			{
				throw new InvalidParameterException(string.Format(MSG_NOT_A_DATE_RANGE, obj));
			}
			int result = StartDate.CompareTo(other.StartDate);
			return (result != 0) ? result : EndDate.CompareTo(other.EndDate);
		}

		public override bool Equals(object obj)
		{
			DateRange other = obj as DateRange;
			return (other != null) && (StartDate == other.StartDate) && (EndDate == other.EndDate);
		}

		public override int GetHashCode()
		{
			return StartDate.GetHashCode() ^ EndDate.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(RANGE_FORMAT, StartDate, EndDate);
		}
		#endregion

		#region Private Methods
		private bool Overlaps(DateRange other)
		{
			return (other.StartDate < EndDate) && (StartDate < other.EndDate);
		}

		private void CheckOrder(DateTime startDate, DateTime endDate)
		{
			if (endDate < startDate)
			{
				throw new EnterpriseException(string.Format(MSG_END_BEFORE_START, startDate, endDate));
			}
		}
		#endregion
	}
}
