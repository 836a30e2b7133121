namespace Quatalia.Framework.Domain.Time;

using System;
using System.Collections;
using Quatalia.Framework.Domain.Exceptions;

/// <summary>
/// Custom comparison methods for DateRange to DateRange objects.
/// </summary>
[Serializable()]
public class DateRangeComparer : IComparer
{
	private const string SORTING_ERROR = "Unknown type combination encountered while comparing: {0} vs {1}";

	/// <summary>
	/// Compares objects.  Supports comparison between DateRange and other DateRange objects, and DateRange and DateTime objects.
	/// </summary>
	/// <param name="x">Object to compare</param>
	/// <param name="y">Object to compare</param>
	/// <returns>An indication of the results of the comparison: &lt;0 if x less than y, >0 if x greater than y, and 0 if x equals y.</returns>
	public int Compare(Object x, Object y)
	{
		// A null on either side counts as equal to anything, rather than ordering first or last.
		if(x == null || y == null)
			return 0;
		
		// check for combinations of supported types.
		if(x is DateRange) // we only support DateRange on the left when comparing to DateRange or DateTime
			return this.CompareDateRangeTo((DateRange)x, y);
		else if(y is DateRange) // we only support DateRange on the left when comparing to DateRange or DateTime
			return (this.CompareDateRangeTo((DateRange)y, x) * -1); // reverse the result, because we flipped the order on the method call.
		else
			throw new EnterpriseException(string.Format(SORTING_ERROR, x.GetType().ToString(), y.GetType().ToString()));
	}

	/// <summary>
	/// Only a DateRange paired with a DateRange or DateTime is supported; any other type on the
	/// right throws.
	/// </summary>
	private int CompareDateRangeTo(DateRange x, Object y)
	{
		// check for combinations of supported types.
		if(y is DateRange)
			return this.CompareDateRangeToDateRange(x, (DateRange)y);
		else if(y is DateTime)
			return this.CompareDateRangeToDateTime(x, (DateTime)y);
		else
			throw new EnterpriseException(string.Format(SORTING_ERROR, x.GetType().ToString(), y.GetType().ToString()));
	}

	private int CompareDateRangeToDateRange(DateRange x, DateRange y)
	{
		return x.CompareTo(y);
	}

	private int CompareDateRangeToDateTime(DateRange x, DateTime y)
	{
		// Both bounds are inclusive: a date equal to StartDate or EndDate gives 0. A range that
		// ends before the date sorts first, and one that starts after it sorts last.
		if(x.EndDate < y)
			return -1;
		else if(x.StartDate > y)
			return 1;
		else
			return 0;
	}
}
