/*
 * NUnit fixture checking that ConstantUTCOffSetStrategy gives standard-time answers all year for
 * the US Eastern zone. It expects the standard name, the standard description and a
 * five-hour-behind offset both for a May time and for a February time. It also expects
 * DaylightChangesFor to report no daylight changes. SetUp builds a fresh strategy, zone and two
 * sample times before every test, and the tests read them through private properties.
 */
using System;
using System.Globalization;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Time
{
	/// <summary>
	/// Summary description for ConstantUTCOffSetStrategyTests.
	/// </summary>
	[TestFixture]
	public class ConstantUTCOffSetStrategyTests
	{
		#region Special Cases
		/// <summary>
		/// Held in a field rather than a constant because a TimeSpan cannot be declared const; it
		/// is five hours behind UTC.
		/// </summary>
		private TimeSpan  EASTERN_TIME_STANDARD_UTC_OFFSET       = new TimeSpan(-5,0,0);
		private const string      EASTERN_TIME_ZONE_STANDARD_NAME       = "EST";
		private const string      EASTERN_TIME_ZONE_STANDARD_DESCRIPTION = 
			"Eastern Standard Time";
		#endregion

		#region Initialization and Cleanup
		private ConstantUTCOffSetStrategy i_Strategy;
        private USTimeZone                i_EasternTimeZone;
        private DateTime                  i_DaylightTime;
        private DateTime                  i_StandardTime;

		[SetUp]
		public void SetUpConstantUTCOffSetStrategyTests()
		{
			Strategy = new ConstantUTCOffSetStrategy();
			EasternTimeZone = USTimeZone.EasternTimeZone();
			// A time in early May, when the Eastern zone would normally observe daylight saving;
			// the tests still expect standard-time results for it.
			DaylightTime = new DateTime(2006,05,01,11,0,0);
			// A time in late February, inside standard time, used as the control case.
			StandardTime = new DateTime(2006,02,22,13,0,0);
		}
		
		[TearDown]
		public void TearDownConstantUTCOffSetStrategyTests()
		{
		}
		#endregion

		#region Public Methods to Test

		[Test]
		public void TestTimeZoneDescriptionFor()
		{
			string description = Strategy.TimeZoneDescriptionFor(DaylightTime,
				EasternTimeZone);
			// Even for the daylight-period time the expected text is the standard description.
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_DESCRIPTION,description);

			string standardTimeDescription = Strategy.TimeZoneDescriptionFor(StandardTime,
				EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_DESCRIPTION,standardTimeDescription);
		}

		[Test]
		public void TestTimeZoneNameFor()
		{
			string name = Strategy.TimeZoneNameFor(DaylightTime,
				EasternTimeZone);
			// The short name is expected to stay at the standard abbreviation for the May time as
			// well.
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_NAME,name);

			string standardTimeName = Strategy.TimeZoneNameFor(StandardTime,
				EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_NAME,standardTimeName);
		}

		[Test]
		public void TestUTCOffsetFor()
		{
			TimeSpan offset = Strategy.UTCOffsetFor(DaylightTime,
				EasternTimeZone);
			// The offset for the May time must equal the standard offset, not an hour less behind
			// UTC.
			Assert.AreEqual(EASTERN_TIME_STANDARD_UTC_OFFSET,offset);

			TimeSpan standardTimeOffset = Strategy.UTCOffsetFor(StandardTime,
				EasternTimeZone);
			Assert.AreEqual(EASTERN_TIME_STANDARD_UTC_OFFSET,standardTimeOffset);
		}

		[Test]
		public void TestDaylightChangesFor()
		{
			System.Globalization.DaylightTime changes = Strategy.DaylightChangesFor(2006);
			// No daylight rule is expected to come back as a DaylightTime whose start and end are
			// DateTime.MinValue and whose delta is zero, compared field by field below.
			System.Globalization.DaylightTime definedChanges = new System.Globalization.DaylightTime(DateTime.MinValue,DateTime.MinValue,new TimeSpan(0,0,0));

			Assert.AreEqual(definedChanges.Start,changes.Start,"Start Date is different");
			Assert.AreEqual(definedChanges.End,changes.End,"End Date is different");
			Assert.AreEqual(definedChanges.Delta,changes.Delta,"Delta is different");
		}
		#endregion

		#region Properties

		/// <summary>
		/// Private wrappers over the fields that SetUp fills in; they add no logic.
		/// </summary>
		private ConstantUTCOffSetStrategy Strategy
		{
			set{i_Strategy = value;}
			get{return i_Strategy;}
		}

		private USTimeZone EasternTimeZone
		{
			set
			{
				i_EasternTimeZone = value;
			}
			get
			{
				return i_EasternTimeZone;
			}
		}

		private DateTime DaylightTime
		{
			set
			{
				i_DaylightTime = value;
			}
			get
			{
				return i_DaylightTime;
			}
		}

        private DateTime StandardTime
		{
			set
			{
				i_StandardTime = value;
			}
			get
			{
				return i_StandardTime;
			}
		}
		#endregion

	}
}
