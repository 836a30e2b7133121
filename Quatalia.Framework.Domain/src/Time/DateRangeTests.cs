/*
 * NUnit fixture that pins down DateRange behaviour: its constructors, the ordering rule between
 * StartDate and EndDate, snapping a date to the month, quarter or year that contains it, and
 * listing the months in a range. It also covers the range operations Contains, Split, CompareTo,
 * JoinWith, GapBetween and Abuts. Most tests build ranges relative to DateTime.Today, so they hold
 * whatever day they run. They expect EnterpriseException where a range would end before it starts
 * or a split would leave an empty piece. SetUp and TearDown are empty, and each test builds its
 * own ranges.
 */
using System;
using Quatalia.Framework.Domain.Exceptions;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Time
{
	/// <summary>
	/// Summary description for DateRangeTests.
	/// </summary>
	[TestFixture]
	public class DateRangeTests
	{
		#region Constants
		/// <summary>
		/// Assertion messages that NUnit shows when a check fails; they carry no test data.
		/// </summary>
		private const string EMPTY_DATERANGE        = "Empty DateRange";
		private const string DATERANGE_START_END    = "Date Range with Start and End Dates";
		private const string DATERANGE_PERIOD_TYPES = "Date Range with Period Types";
		private const string START_DATE             = "StartDate Property";
		private const string END_DATE               = "EndDate Property";
		#endregion

		#region Initialization and Cleanup
		[SetUp]
		public void SetUpDateRangeTests()
		{
		}

		[TearDown]
		public void TearDownDateRangeTests()
		{
		}
		#endregion

		#region Constructors
		[Test]
		public void TestEmptyConstructor()
		{
			// A range built with no arguments is expected to start and end at midnight today, so
			// its two ends are equal.
			DateRange range = new DateRange();
			Assert.AreEqual(range.StartDate,DateTime.Today,EMPTY_DATERANGE);
			Assert.AreEqual(range.EndDate,DateTime.Today,EMPTY_DATERANGE);
		}

		[Test]
		public void TestStartEndConstructor()
		{
			DateRange range = new DateRange(DateTime.Today,DateTime.Today.AddDays(1));
			TimeSpan dayUnit = new TimeSpan(1,0,0,0);
			// Start should be exactly one day before end, checked by subtracting a 24-hour
			// TimeSpan from EndDate.
			Assert.AreEqual(range.StartDate,range.EndDate.Subtract(dayUnit),DATERANGE_START_END);			
		}

		[Test]
		[ExpectedException(typeof( EnterpriseException ))]		
		public void TestInvalidStartEndConstructor()
		{
			// An end one day before the start must be rejected with EnterpriseException; the
			// ExpectedException attribute fails the test if the constructor returns normally.
			DateRange range = new DateRange(DateTime.Today,DateTime.Today.AddDays(-1));			
		}

		[Test]
		public void TestDatePeriodTypeConstructor()
		{
			// Fixed dates in a leap year, so the February case can check that the month ends on
			// the 29th.
			DateTime         firstOfYearTwoThousandFour   = new DateTime(2004,1,1);
			DateTime         firstOfFebruaryTwoThousandFour   = new DateTime(2004,2,1);			
			DateTime         twelfthOfFebuaryTwoThousandFour   = new DateTime(2004,2,12);			
			DateTime         twentyNinthOfFebruaryTwoThousandFour  = new DateTime(2004,2,29);
			DateTime         thirtyFirstOfMarchTwoThousandFour    = new DateTime(2004,3,31);
			DateTime         firstOfAprilTwoThousandFour  = new DateTime(2004,4,1);			
			DateTime         seventhOfAprilTwoThousandFour  = new DateTime(2004,4,7);			
			DateTime         thirtiethOfAprilTwoThousandFour  = new DateTime(2004,4,30);
			DateTime         thirtiethOfJuneTwoThousandFour   = new DateTime(2004,6,30);
			DateTime         firstOfJulyTwoThousandFour   = new DateTime(2004,7,1);
			DateTime         fourthOfJulyTwoThousandFour   = new DateTime(2004,7,4);
			DateTime         thirtiethOfSeptemberTwoThousandFour   = new DateTime(2004,9,30);
			DateTime         firstOfOctoberTwoThousandFour   = new DateTime(2004,10,1);
			DateTime         eighthOfDecemberTwoThousandFour   = new DateTime(2004,12,8);
			DateTime         thirtyFirstOfDecemberTwoThousandFour  = new DateTime(2004,12,31);
			DateTime         firstOfYearTwoThousandFive   = new DateTime(2005,1,1);			
			DateTime         thirtyFirstOfMarchTwoThousandFive = new DateTime(2005,3,31);

			// With PeriodTypes.Month the range snaps to the whole month containing the date: the
			// first of February gives the first through the 29th. EndDate is expected to be the
			// last day at midnight, not the first of the next month.
			DateRange       range = new DateRange(firstOfFebruaryTwoThousandFour, PeriodTypes.Month);

			Assert.AreEqual(firstOfFebruaryTwoThousandFour,range.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(twentyNinthOfFebruaryTwoThousandFour,range.EndDate,DATERANGE_PERIOD_TYPES);

			// A mid-month date must give the same month as its first day does.
			range = new DateRange(twelfthOfFebuaryTwoThousandFour, PeriodTypes.Month);

			Assert.AreEqual(firstOfFebruaryTwoThousandFour,range.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(twentyNinthOfFebruaryTwoThousandFour,range.EndDate,DATERANGE_PERIOD_TYPES);

			range = new DateRange(firstOfAprilTwoThousandFour, PeriodTypes.Month);

			Assert.AreEqual(firstOfAprilTwoThousandFour,range.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfAprilTwoThousandFour,range.EndDate,DATERANGE_PERIOD_TYPES);

			// The last day of a 30-day month maps back to that same month, which checks the upper
			// edge.
			range = new DateRange(thirtiethOfAprilTwoThousandFour, PeriodTypes.Month);

			Assert.AreEqual(firstOfAprilTwoThousandFour,range.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfAprilTwoThousandFour,range.EndDate,DATERANGE_PERIOD_TYPES);

			// A quarter taken from a late February date is expected to run from January 1 to March
			// 31 of the same year.
			DateRange       yearRange = new DateRange( twentyNinthOfFebruaryTwoThousandFour,
				                                       PeriodTypes.Quarter);

			Assert.AreEqual(firstOfYearTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfMarchTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange( twentyNinthOfFebruaryTwoThousandFour,
				PeriodTypes.Quarter);

			// Guards against the quarter being taken from the following year: start and end must
			// not land on the same dates one year later.
			Assert.IsFalse(firstOfYearTwoThousandFive == yearRange.StartDate);
			Assert.IsFalse(thirtyFirstOfMarchTwoThousandFive == yearRange.EndDate);

			// The first and last day of each quarter are tried in turn so both edges of every
			// quarter boundary are covered; for example, March 31 stays in the first quarter while
			// April 1 opens the second.
			yearRange = new DateRange(firstOfYearTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfYearTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfMarchTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange(thirtyFirstOfMarchTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfYearTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfMarchTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange(seventhOfAprilTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfAprilTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfJuneTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange(firstOfAprilTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfAprilTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfJuneTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange(thirtiethOfJuneTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfAprilTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfJuneTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange( fourthOfJulyTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfJulyTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfSeptemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);
                
			yearRange = new DateRange( firstOfJulyTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfJulyTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfSeptemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange( thirtiethOfSeptemberTwoThousandFour , PeriodTypes.Quarter);

			Assert.AreEqual(firstOfJulyTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtiethOfSeptemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange( eighthOfDecemberTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfOctoberTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);
                
			yearRange = new DateRange( firstOfOctoberTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfOctoberTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			yearRange = new DateRange( thirtyFirstOfDecemberTwoThousandFour, PeriodTypes.Quarter);

			Assert.AreEqual(firstOfOctoberTwoThousandFour,yearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,yearRange.EndDate,DATERANGE_PERIOD_TYPES);

			// PeriodTypes.Year covers January 1 to December 31 for any day of the year, including
			// the leap day and both year ends.
			DateRange fullYearRange = new DateRange(twentyNinthOfFebruaryTwoThousandFour,PeriodTypes.Year);

			Assert.AreEqual(firstOfYearTwoThousandFour,fullYearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,fullYearRange.EndDate,DATERANGE_PERIOD_TYPES);

			fullYearRange = new DateRange( firstOfYearTwoThousandFour, PeriodTypes.Year);
			Assert.AreEqual(firstOfYearTwoThousandFour,fullYearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,fullYearRange.EndDate,DATERANGE_PERIOD_TYPES);

			fullYearRange = new DateRange( thirtyFirstOfDecemberTwoThousandFour, PeriodTypes.Year);
			Assert.AreEqual(firstOfYearTwoThousandFour,fullYearRange.StartDate,DATERANGE_PERIOD_TYPES);
			Assert.AreEqual(thirtyFirstOfDecemberTwoThousandFour,fullYearRange.EndDate,DATERANGE_PERIOD_TYPES);
		}
		#endregion

		#region Properties Test
		[Test]
		public void TestProperties()
		{
			DateTime weekAgo = DateTime.Today.AddDays(-7);

			DateRange range = new DateRange();

			// Start is moved back before End is set; the default range is today to today, so
			// lowering the start first keeps the start no later than the end at every step.
			range.StartDate = weekAgo;
			range.EndDate = DateTime.Today;

			Assert.AreEqual(weekAgo,range.StartDate,START_DATE);
			Assert.AreEqual(DateTime.Today,range.EndDate,END_DATE);
		}

		[Test]
		[ExpectedException(typeof( EnterpriseException ))]
		public void TestInvalidStartDate()
		{
			DateRange range = new DateRange();
			// Moving the start past the current end, which is today, must throw, so the StartDate
			// setter checks the new value against EndDate.
			range.StartDate = DateTime.Today.AddDays(1);
		}

		[Test]
		[ExpectedException(typeof( EnterpriseException ))]
		public void TestInvalidEndDate()
		{
			DateRange range = new DateRange();
			// Likewise, the EndDate setter must reject an end earlier than the current start.
			range.EndDate = DateTime.Today.AddDays(-1);
		}


		[Test]
		public void TestMonthsInRange()
		{
			// MonthsInRange returns an ArrayList of DateRange values, one per calendar month
			// touched; entries are cast back to DateRange to read their dates.
			System.Collections.ArrayList monthList = new System.Collections.ArrayList();
			DateTime singleMonthStart = new DateTime(2005,1,2);
			DateTime singleMonthEnd = new DateTime(2005,1,5);

			DateRange singleMonth = new DateRange(singleMonthStart,singleMonthEnd);

			monthList = singleMonth.MonthsInRange();

			// A range inside one month yields exactly one entry, whose start and end months match
			// the input.
			Assert.IsTrue(monthList.Count == 1);
			Assert.AreEqual(singleMonthStart.Month,((DateRange)monthList[0]).StartDate.Month);
			// Reversing the list puts the last month first, so index 0 can be used to check the
			// final entry's EndDate.
			monthList.Reverse();
			Assert.AreEqual(singleMonthEnd.Month,((DateRange)monthList[0]).EndDate.Month);


			singleMonthStart = new DateTime(2004,5,22);
			singleMonthEnd = new DateTime(2005,11,5);

			singleMonth = new DateRange(singleMonthStart,singleMonthEnd);

			// From May of one year to November of the next: May to December is 8 months and
			// January to November is 11, so 19 entries are expected.
			monthList = singleMonth.MonthsInRange();

			Assert.IsTrue(monthList.Count == 19,string.Format("Expected 19 months but was {0}",monthList.Count));
			// Only month numbers are compared for the first and last entries, not days.
			Assert.AreEqual(singleMonthStart.Month,((DateRange)monthList[0]).StartDate.Month);
			monthList.Reverse();
			Assert.AreEqual(singleMonthEnd.Month,((DateRange)monthList[0]).EndDate.Month);



		}


		#endregion

		#region Completeness Test
		[Test]
		public void TestIsCompletePeriod()
		{
			DateRange range =
				new DateRange(DateTime.Today.AddDays(-7),DateTime.Today);

			// The test expects a week ending today to be incomplete, and the same range with its
			// end moved two days earlier to be complete.
			Assert.IsTrue(!range.IsCompletePeriod());

			range.EndDate = range.EndDate.AddDays(-2);

			Assert.IsTrue(range.IsCompletePeriod());
		}
		#endregion

		#region Length Test
		
		[Test]
		public void TestIsZeroLength()
		{
			DateTime now = DateTime.Today;
			// Built from the same tick count so start and end are exactly equal; the 5 ms
			// difference below must already count as non-zero length.
			DateTime sameNow = new DateTime(now.Ticks);

			DateRange range = new DateRange(now,sameNow);

			Assert.IsTrue(range.IsZeroLength(),"Zero range length has not been identified");

			range = new DateRange(now,sameNow.AddMilliseconds(5));

			Assert.IsFalse(range.IsZeroLength(),"Zero range length has been wrongly identified");

		}
		#endregion

		#region ContainsTest
		[Test]
		public void TestContains()
		{
			DateRange range =
				new DateRange(DateTime.Today.AddDays(-7),DateTime.Today);

			DateTime testTime = DateTime.Today.AddDays(-1);
			// Contains is expected to exclude both ends: a day inside the range is contained, but
			// EndDate and StartDate themselves are not.
			Assert.IsTrue(range.Contains(testTime),"Range does not contain time");

			testTime = range.EndDate;
			Assert.IsFalse(range.Contains(testTime),"Range contains time which is over the end");

			testTime = range.StartDate;
			Assert.IsFalse(range.Contains(testTime),"Range contains time which is under the start");
		}
		#endregion

		#region SplitIntoTest

		[Test]
		public void TestValidNonEmptySplit()
		{
			DateRange range =
				new DateRange(DateTime.Today.AddDays(-7),DateTime.Today);

			DateTime splitPoint = DateTime.Today.AddDays(-1);

			// Splitting at a point strictly inside gives two ranges that share the split point,
			// the first ending and the second starting there.
			DateRange[] splits = range.Split(splitPoint);

			Assert.AreEqual(2,splits.Length,
				"Wrong number of split ranges returned");

			Assert.AreEqual(range.StartDate,splits[0].StartDate,
				"Wrong first range start time");

			Assert.AreEqual(splitPoint,splits[0].EndDate,
				"Wrong first range end time");

			Assert.AreEqual(splitPoint,splits[1].StartDate,
				"Wrong second range start time");

			Assert.AreEqual(range.EndDate,splits[1].EndDate,
				"Wrong second range end time");
		}

		[Test]
		public void TestSplitWithEmptyIntervals()
		{
			DateRange range =
				new DateRange(DateTime.Today.AddDays(-7),DateTime.Today);

			// Splitting at either boundary would leave one empty piece and must throw
			// EnterpriseException.
			DateTime splitPoint = range.StartDate;

			// Each boundary is tried in its own try block rather than through ExpectedException,
			// so a missing throw on either end fails the test.
			try
			{
				range.Split(splitPoint);
				Assert.Fail("No exception thrown for splitting with empty first range");
			}
			catch(EnterpriseException)
			{
				//yep this is what we expect
			}

			splitPoint = range.EndDate;

			try
			{
				range.Split(splitPoint);
				Assert.Fail("No exception thrown for splitting with empty second range");
			}
			catch(EnterpriseException)
			{
				//yep this is what we expect
			}
		}

		[Test]
		public void TestSplitWithSplitPointOutside()
		{
			DateRange range =
				new DateRange(DateTime.Today.AddDays(-7),DateTime.Today);

			DateTime splitPoint = range.StartDate;

			try
			{
				range.Split(splitPoint);
				Assert.Fail("No exception thrown for splitting at too early a time");
			}
			catch(EnterpriseException)
			{
				//yep this is what we expect
			}

			splitPoint = range.EndDate;

			try
			{
				range.Split(splitPoint);
				Assert.Fail("No exception thrown for splitting at too late a time");
			}
			catch(EnterpriseException)
			{
				//yep this is what we expect
			}
		}

		#endregion

		#region CompareToTest

		[Test]
		public void TestCompareTo()
		{
			DateRange early =
				new DateRange(DateTime.Today.AddDays(-3),DateTime.Today.AddDays(-2));

			DateRange late =
				new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);

			// CompareTo orders by start first: an earlier start gives -1, equal ranges give 0 and
			// a later start gives 1, and these exact values are asserted.
			int result = early.CompareTo(late);
			Assert.AreEqual(-1,result);

			early = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);
			late =  new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);
			result = early.CompareTo(late);
			Assert.AreEqual(0,result);

			early = new DateRange(DateTime.Today.AddDays(1),DateTime.Today.AddDays(2));
			late = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);
			result = early.CompareTo(late);
			Assert.AreEqual(1,result);

			// With equal starts the end decides: ending two days after today beats ending today,
			// so 1 is expected.
			early = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today.AddDays(2));
			late = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);
			result = early.CompareTo(late);
			Assert.AreEqual(1,result);

			// Same start with an end at +2 versus +3 days, so the first range is smaller and -1 is
			// expected.
			early = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today.AddDays(2));
			late = new DateRange(DateTime.Today.AddDays(-1),DateTime.Today.AddDays(3));
			result = early.CompareTo(late);
			Assert.AreEqual(-1,result);

			
		}

		[Test]
		[ExpectedException(typeof(Quatalia.Framework.Domain.Time.Exceptions.InvalidParameterException))]
		public void TestInvalidCompareTo()
		{
			DateRange early =
				new DateRange(DateTime.Today.AddDays(-3),DateTime.Today.AddDays(-2));

			// A DateTime is passed instead of a DateRange, which must raise
			// InvalidParameterException from the Time.Exceptions namespace.
			early.CompareTo(DateTime.Today);

		}
		#endregion

		#region JoinWithTest

		[Test]
		public void TestJoinWith()
		{
			DateRange range1 =
				new DateRange(DateTime.Today.AddDays(-3),DateTime.Today.AddDays(-2));

			DateRange range2 =
				new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);

			// JoinWith is called both ways to show it is symmetric. The result runs from the
			// earlier start to the later end, so ranges from three days ago and from yesterday
			// join into one that spans the day between.
			DateRange joinedRange1 = range1.JoinWith(range2);
			DateRange joinedRange2 = range2.JoinWith(range1);


			Assert.AreEqual(joinedRange1.StartDate,joinedRange2.StartDate);
			Assert.AreEqual(joinedRange1.EndDate,joinedRange2.EndDate);

			Assert.AreEqual(range1.StartDate,joinedRange1.StartDate);
			Assert.AreEqual(range2.EndDate,joinedRange1.EndDate);

			// Nested ranges with the same start join into the longer one, -1 to +2 days.
			range1 =
				new DateRange(DateTime.Today.AddDays(-1),DateTime.Today.AddDays(2));

			range2 =
				new DateRange(DateTime.Today.AddDays(-1),DateTime.Today);

			joinedRange1 = range1.JoinWith(range2);
			joinedRange2 = range2.JoinWith(range1);


			Assert.AreEqual(joinedRange1.StartDate,joinedRange2.StartDate);
			Assert.AreEqual(joinedRange1.EndDate,joinedRange2.EndDate);

			Assert.AreEqual(DateTime.Today.AddDays(-1),joinedRange1.StartDate);
			Assert.AreEqual(DateTime.Today.AddDays(2),joinedRange1.EndDate);


			// Overlapping ranges of -1..+3 and +1..+4 days join to -1..+4.
			range1 =
				new DateRange(DateTime.Today.AddDays(1),DateTime.Today.AddDays(4));

			range2 =
				new DateRange(DateTime.Today.AddDays(-1),DateTime.Today.AddDays(3));

			joinedRange1 = range1.JoinWith(range2);
			joinedRange2 = range2.JoinWith(range1);


			Assert.AreEqual(joinedRange1.StartDate,joinedRange2.StartDate);
			Assert.AreEqual(joinedRange1.EndDate,joinedRange2.EndDate);

			Assert.AreEqual(DateTime.Today.AddDays(-1),joinedRange1.StartDate);
			Assert.AreEqual(DateTime.Today.AddDays(4),joinedRange1.EndDate);
		}
		#endregion

		#region GapBetweenTest
		[Test]
		public void TestGapBetween()
		{
			DateTime now = DateTime.Today;

			DateRange oneRange = new DateRange(now.AddHours(-6),now.AddHours(-1));
			DateRange abuttingRange = new DateRange(now.AddHours(-1),now);

			// Ranges that meet one hour before midnight today have a zero-length gap.
			DateRange gap = oneRange.GapBetween(abuttingRange);
			Assert.IsTrue(gap.IsZeroLength());

			oneRange = new DateRange(now.AddHours(-6),now.AddHours(-1));
			abuttingRange = new DateRange(now.AddHours(-2),now);

			// When the ranges overlap by an hour there is no gap, and the result is expected to
			// equal DateRange.Empty().
			gap = oneRange.GapBetween(abuttingRange);
			Assert.AreEqual(DateRange.Empty(),gap);



		}
		#endregion

		#region AbutsTest
		[Test]
		public void TestAbuts()
		{
			DateTime now = DateTime.Today;

			DateRange oneRange = new DateRange(now.AddHours(-6),now.AddHours(-1));
			DateRange abuttingRange = new DateRange(now.AddHours(-1),now);

			// Abuts is called on the later range with the earlier one as argument; the earlier
			// range ends exactly where the later one begins.
			bool abuts = abuttingRange.Abuts(oneRange);
			Assert.IsTrue(abuts);
		}
		#endregion
	}
}
