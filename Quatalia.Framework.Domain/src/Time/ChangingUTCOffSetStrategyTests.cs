/*
 * NUnit fixture that checks ChangingUTCOffSetStrategy against US time zones. Before each test,
 * SetUp builds a fresh strategy, the Eastern and Alaskan zones from USTimeZone's factories, and
 * two local instants in 2006: one inside the daylight period and one outside it. The name,
 * description and offset tests pass these values, through the private properties, to the strategy
 * for each zone. The remaining tests check the yearly daylight start and end instants directly,
 * and one compares the strategy's daylight changes with those of the host machine's own time zone.
 */
using System;
using System.Globalization;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Time
{
	
	[TestFixture]
	public class ChangingUTCOffSetStrategyTests
	{
		/// <summary>
		/// Offsets are negative hours west of UTC, so Eastern is -5 in standard time and -4 in
		/// daylight time. Alaska has a single expected value because it is only queried with the
		/// standard-time date.
		/// </summary>
		private readonly TimeSpan EASTERN_TIME_STANDARD_UTC_OFFSET = new TimeSpan(-5, 0, 0);
		private readonly TimeSpan EASTERN_TIME_DAYLIGHT_UTC_OFFSET = new TimeSpan(-4, 0, 0);
		private readonly TimeSpan ALASKAN_TIME_ZONE_UTC_OFFSET = new TimeSpan(-9, 0, 0);

		private const string EASTERN_TIME_ZONE_STANDARD_NAME = "EST";
		private const string EASTERN_TIME_ZONE_STANDARD_DESCRIPTION = "Eastern Standard Time";

		private const string EASTERN_TIME_ZONE_DAYLIGHT_NAME = "EDT";
		private const string EASTERN_TIME_ZONE_DAYLIGHT_DESCRIPTION = "Eastern Daylight Time";

		private const string ALASKAN_TIME_ZONE_STANDARD_NAME = "AKST";
		private const string ALASKAN_TIME_ZONE_STANDARD_DESCRIPTION = "Alaskan Standard Time";

		/// <summary>
		/// Backing fields for the private properties below. SetUp reassigns all of them before
		/// every test, so no test sees values left by another.
		/// </summary>
		private ChangingUTCOffSetStrategy i_Strategy;
		private USTimeZone i_EasternTimeZone;
		private USTimeZone i_AlaskanTime;
		private DateTime i_DaylightTime;
		private DateTime i_StandardTime;

		public ChangingUTCOffSetStrategyTests()
		{
		}

		[SetUp]
		public void SetUpChangingUTCOffSetStrategyTests()
		{
			Strategy = new ChangingUTCOffSetStrategy();
			EasternTimeZone = USTimeZone.EasternTimeZone();
			AlaskanTime = USTimeZone.AlaskanTimeZone();
			// May 1 falls after the first Sunday of April, when 2006 daylight time began, so
			// Eastern should resolve to EDT at -4. February 22 falls before that start, so it
			// should resolve to EST at -5.
			DaylightTime = new DateTime(2006, 5, 1, 11, 0, 0);
			StandardTime = new DateTime(2006, 2, 22, 13, 0, 0);
		}

		[TearDown]
		public void TearDownChangingUTCOffSetStrategyTests()
		{
		}

		private ChangingUTCOffSetStrategy Strategy
		{
			get
			{
				return i_Strategy;
			}
			set
			{
				i_Strategy = value;
			}
		}

		private USTimeZone EasternTimeZone
		{
			get
			{
				return i_EasternTimeZone;
			}
			set
			{
				i_EasternTimeZone = value;
			}
		}

		private USTimeZone AlaskanTime
		{
			get
			{
				return i_AlaskanTime;
			}
			set
			{
				i_AlaskanTime = value;
			}
		}

		private DateTime DaylightTime
		{
			get
			{
				return i_DaylightTime;
			}
			set
			{
				i_DaylightTime = value;
			}
		}

		private DateTime StandardTime
		{
			get
			{
				return i_StandardTime;
			}
			set
			{
				i_StandardTime = value;
			}
		}

		[Test]
		public void TestTimeZoneDescriptionFor()
		{
			string actual = Strategy.TimeZoneDescriptionFor(DaylightTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_DAYLIGHT_DESCRIPTION, actual);

			actual = Strategy.TimeZoneDescriptionFor(StandardTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_DESCRIPTION, actual);

			// Alaska is checked only at the standard-time date. Its daylight name and description
			// are not covered here.
			actual = Strategy.TimeZoneDescriptionFor(StandardTime, AlaskanTime);
			Assert.AreEqual(ALASKAN_TIME_ZONE_STANDARD_DESCRIPTION, actual);

		}

		[Test]
		public void TestTimeZoneNameFor()
		{
			string actual = Strategy.TimeZoneNameFor(DaylightTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_DAYLIGHT_NAME, actual);

			actual = Strategy.TimeZoneNameFor(StandardTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_NAME, actual);

			actual = Strategy.TimeZoneNameFor(StandardTime, AlaskanTime);
			Assert.AreEqual(ALASKAN_TIME_ZONE_STANDARD_NAME, actual);

		}

		[Test]
		public void TestUTCOffsetFor()
		{
			TimeSpan actual = Strategy.UTCOffsetFor(DaylightTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_DAYLIGHT_UTC_OFFSET, actual);

			actual = Strategy.UTCOffsetFor(StandardTime, EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_STANDARD_UTC_OFFSET, actual);

			actual = Strategy.UTCOffsetFor(StandardTime, AlaskanTime);
			Assert.AreEqual(ALASKAN_TIME_ZONE_UTC_OFFSET, actual);

		}

		[Test]
		public void TestDaylightChangesFor()
		{
			// Here DaylightTime names the System.Globalization type, not this class's DateTime
			// property, because lookup in a type position does not consider properties.
			DaylightTime actual = Strategy.DaylightChangesFor(2007);

			// The expected value comes from the local zone of the machine running the test. It
			// matches only when that zone follows the same daylight rules as the strategy, such as
			// a US zone that observes daylight saving.
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			DaylightTime expected = currentTimeZone.GetDaylightChanges(2007);

			Assert.AreEqual(expected.Start, actual.Start, "Start Date is different");
			Assert.AreEqual(expected.End, actual.End, "End Date is different");
		}

		[Test]
		public void TestDaylightStartTimeFor()
		{
			DateTime expectedStartTime;
			ChangingUTCOffSetStrategy changingUTCOffSetStrategy = new ChangingUTCOffSetStrategy();
			// DateTime.Parse uses the current culture, so these strings are read month first only
			// under a culture that orders the month before the day. For 2004 to 2006 the expected
			// start is the first Sunday of April. From 2007 on it is the second Sunday of March,
			// for example March 11 in 2007. Every start is at 2:00 AM local time.
			expectedStartTime = DateTime.Parse("04/04/2004 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2004));
			expectedStartTime = DateTime.Parse("04/03/2005 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2005));
			expectedStartTime = DateTime.Parse("04/02/2006 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2006));
			expectedStartTime = DateTime.Parse("03/11/2007 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2007));
			expectedStartTime = DateTime.Parse("03/09/2008 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2008));
			expectedStartTime = DateTime.Parse("03/08/2009 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2009));
			expectedStartTime = DateTime.Parse("03/14/2010 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.DaylightStartTimeFor(2010));
		}


		[Test]
		public void TestStandardStartTimeFor()
		{
			DateTime expectedStartTime;
			ChangingUTCOffSetStrategy changingUTCOffSetStrategy = new ChangingUTCOffSetStrategy();
			// The expected end of daylight time is the last Sunday of October up to 2006 and the
			// first Sunday of November from 2007 on, for example November 4 in 2007. Each is at
			// 2:00 AM and parsed with the same culture dependence as the start dates.
			expectedStartTime = DateTime.Parse("10/31/2004 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2004));
			expectedStartTime = DateTime.Parse("10/30/2005 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2005));
			expectedStartTime = DateTime.Parse("10/29/2006 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2006));
			expectedStartTime = DateTime.Parse("11/04/2007 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2007));
			expectedStartTime = DateTime.Parse("11/02/2008 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2008));
			expectedStartTime = DateTime.Parse("11/01/2009 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2009));
			expectedStartTime = DateTime.Parse("11/07/2010 2:00AM");
			Assert.AreEqual(expectedStartTime, changingUTCOffSetStrategy.StandardStartTimeFor(2010));
		}

	}



}
