/*
 * NUnit tests for USTimeZone and USDateTime covering zone lookup by name, the fixed zone
 * factories, the constructors, conversion to UTC and between zones, per-instant names, offsets and
 * daylight windows, and equality. Before every test, SetUp stores two 2006 reference instants, one
 * in standard time and one in daylight time, and most instance tests read them through the private
 * StandardTime and DaylightTime properties. Many checks come in pairs: an instance method taking a
 * plain DateTime, and a static overload taking a USDateTime that carries its own zone. Results
 * depend on year-specific daylight windows, so the expected dates are tied to 2006 and 2024.
 */
namespace Quatalia.Framework.Domain.Time
{

	using System;
	using System.Collections;
	using System.Globalization;
	using NUnit.Framework;

	/// <summary>
	///  Test class for TimeZone
	/// </summary>
	[TestFixture]
	public class USTimeZoneTests
	{

		#region Constants

        /// <summary>
        /// Expected abbreviations and descriptions that the zone factories and lookups must report;
        /// each pair is compared verbatim against StandardName, StandardDescription, DaylightName
        /// or DaylightDescription.
        /// </summary>
        private const String UNIVERSAL_TIME_ZONE_STANDARD_NAME = "GMT";
        private const String UNIVERSAL_TIME_ZONE_STANDARD_DESCRIPTION = "Greenwich Mean Time";
        private const String CENTRAL_TIME_ZONE_STANDARD_NAME = "CST";
        private const String CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION = "Central Standard Time";
        private const String CENTRAL_TIME_ZONE_DAYLIGHT_NAME = "CDT";
        private const String CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION = "Central Daylight Time";
        private const String ATLANTIC_TIME_ZONE_STANDARD_NAME = "AST";
        private const String ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION = "Atlantic Standard Time";
        private const String EASTERN_TIME_ZONE_STANDARD_NAME = "EST";
        private const String EASTERN_TIME_ZONE_STANDARD_DESCRIPTION = "Eastern Standard Time";
        private const String EASTERN_TIME_ZONE_DAYLIGHT_NAME = "EDT";
        private const String EASTERN_TIME_ZONE_DAYLIGHT_DESCRIPTION = "Eastern Daylight Time";
        private const String MOUNTAIN_TIME_ZONE_STANDARD_NAME = "MST";
        private const String MOUNTAIN_TIME_ZONE_STANDARD_DESCRIPTION = "Mountain Standard Time";
        private const String MOUNTAIN_TIME_ZONE_DAYLIGHT_NAME = "MDT";
        private const String MOUNTAIN_TIME_ZONE_DAYLIGHT_DESCRIPTION = "Mountain Daylight Time";
        private const String PACIFIC_TIME_ZONE_STANDARD_NAME = "PST";
        private const String PACIFIC_TIME_ZONE_STANDARD_DESCRIPTION = "Pacific Standard Time";
        private const String PACIFIC_TIME_ZONE_DAYLIGHT_NAME = "PDT";
        private const String PACIFIC_TIME_ZONE_DAYLIGHT_DESCRIPTION = "Pacific Daylight Time";
        private const String ALASKAN_TIME_ZONE_STANDARD_NAME = "AKST";
        private const String ALASKAN_TIME_ZONE_STANDARD_DESCRIPTION = "Alaskan Standard Time";
        private const String HAWAII_TIME_ZONE_STANDARD_NAME = "HST";
        private const String HAWAII_TIME_ZONE_STANDARD_DESCRIPTION = "Hawaiian-Aleutian Standard Time";
        private const String SAMOA_TIME_ZONE_STANDARD_NAME = "SST";
        private const String SAMOA_TIME_ZONE_STANDARD_DESCRIPTION = "Samoa Standard Time";
        /// <summary>
        /// Expected daylight name and description for zones built without daylight saving;
        /// TestConstructors checks the same values against String.Empty.
        /// </summary>
        private const String NO_DAYLIGHT_NAME = "";
        private const String NO_DAYLIGHT_DESCRIPTION = "";
        /// <summary>
        /// Passed as the second argument of TimeZoneFor, so a lookup matches on daylight observance
        /// as well as on the name string.
        /// </summary>
        private const bool OBSERVES_DAY_LIGHT_SAVINGS = true;
        private const bool DOES_NOT_OBSERVE_DAY_LIGHT_SAVINGS = false;
        /// <summary>
        /// Whole-hour standard offsets from UTC. Only the Hawaii, Samoa and Universal tests build
        /// their expected TimeSpan from these constants; the other tests write the hours inline.
        /// </summary>
        private const int UNIVERSAL_TIME_ZONE_UTC_OFFSET = 0;
        private const int ATLANTIC_TIME_ZONE_UTC_OFFSET = -4;
        private const int EASTERN_TIME_ZONE_UTC_OFFSET = -5;
        private const int CENTRAL_TIME_ZONE_UTC_OFFSET = -6;
        private const int MOUNTAIN_TIME_ZONE_UTC_OFFSET = -7;
        private const int PACIFIC_TIME_ZONE_UTC_OFFSET = -8;
        private const int ALASKAN_TIME_ZONE_UTC_OFFSET = -9;
        private const int HAWAII_TIME_ZONE_UTC_OFFSET = -10;
        private const int SAMOA_TIME_ZONE_UTC_OFFSET = -11;
        /// <summary>
        /// Format string whose {0} placeholder receives the name of the method whose result had the
        /// wrong item count.
        /// </summary>
        private const string MSG_WRONG_NUMBER_OF_ITEMS = "Expecting Different Number of items for <{0}>";

		#endregion

		#region Set-up and Tear-down

        /// <summary>
        /// Backing fields for the private StandardTime and DaylightTime properties; SetUp reassigns
        /// them before every test.
        /// </summary>
        private DateTime i_StandardTime;
        private DateTime i_DaylightTime;

        /// <summary>
        /// Sets up Time zones for testing
        /// </summary>
        [SetUp]
        public void SetUpUSTimeZoneTests()
        {
			// Note that this value returned in 2006 so assumes no time change for test.
            StandardTime = new DateTime(2006, 2, 1, 6, 0, 0);  // this day is in standard time.
            // May 1, 2006 falls inside the 2006 daylight window that TestDaylightChangesFor
            // expects (April 2 to October 29), while February 1 falls outside it.
            DaylightTime = new DateTime(2006, 5, 1, 6, 0, 0);  // this day is in daylight savings time.
        }

        /// <summary>
        /// Clean-up (Nothing to Clean up)
        /// </summary>
        [TearDown]
        public void TearDownUSTimeZoneTests()
        {
        }
        #endregion

		#region Tests

		#region Static Methods

        /// <summary>
        /// Checks the static window test against the Central 2006 change dates, at both edges of
        /// the window.
        /// </summary>
        [Test]
        public void TestIsDaylightSavingTimeZone()
        {
            // At 1:00 on October 29 the window has not yet closed, so the result must be true.
            bool isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 10, 29, 1, 0, 0), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsTrue(isDaylightzone);
            // 1:59:59 is the last second before the 2:00 end, and it still counts as daylight
            // time.
            isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 10, 29, 1, 59, 59), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsTrue(isDaylightzone);
            // The end instant itself is excluded: at exactly 2:00 the result must already be
            // false, so the window behaves as ending just before its End value.
            isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 10, 29, 2, 0, 0), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsFalse(isDaylightzone);
            isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 10, 29, 3, 0, 0), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsFalse(isDaylightzone);
            // April 2 is the start day; by 3:00 daylight time is in effect, while 1:00 on the same
            // day is still standard. The 2:00 start instant itself is not checked here.
            isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 04, 02, 3, 0, 0), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsTrue(isDaylightzone);
            isDaylightzone = USTimeZone.IsDaylightSavingTime(new DateTime(2006, 04, 02, 1, 0, 0), USTimeZone.CentralTimeZone().DayLightChangesFor(2006));
            Assert.IsFalse(isDaylightzone);
        }

        /// <summary>
        /// Tests to make sure the proper exception is thrown when an invalid string is passed in.
        /// </summary>
        [ExpectedException(typeof(Quatalia.Framework.Domain.Time.Exceptions.TimeZoneNotFoundException))]
        [Test]
        public void TestTimeZoneForInvalidTimeZone()
        {
            // "CST" exists only as a zone that observes daylight saving, so asking for it with the
            // non-observing flag must raise TimeZoneNotFoundException instead of returning a zone.
            USTimeZone zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_NAME, DOES_NOT_OBSERVE_DAY_LIGHT_SAVINGS);
        }

        /// <summary>
        /// Tests to make sure the proper exception is thrown when an invalid string is passed in.
        /// </summary>
        [ExpectedException(typeof(Quatalia.Framework.Domain.Time.Exceptions.TimeZoneNotFoundException))]
        [Test]
        public void TestTimeZoneForInvalidTimeZoneByName()
        {
            // A string that matches no abbreviation or description must raise
            // TimeZoneNotFoundException.
            USTimeZone zone = USTimeZone.TimeZoneFor("XXX");
        }

        /// <summary>
        /// Tests to make sure the proper time zone is returned given a proper input value.
        /// </summary>
        [Test]
        public void TestTimeZoneForValidTimeZone()
        {
            // Any of the four strings (standard or daylight, abbreviation or description) must
            // resolve to the same zone, whose StandardName is the standard abbreviation.
            USTimeZone zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_NAME, OBSERVES_DAY_LIGHT_SAVINGS);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, OBSERVES_DAY_LIGHT_SAVINGS);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_DAYLIGHT_NAME, OBSERVES_DAY_LIGHT_SAVINGS);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION, OBSERVES_DAY_LIGHT_SAVINGS);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);   
        } 

        /// <summary>
        /// Tests to make sure the proper time zone is returned given a proper input value.
        /// </summary>
        [Test]
        public void TestTimeZoneForValidTimeZoneByName()
        {
            // The same four-way matching as the overload with the observance flag, here using the
            // single-argument TimeZoneFor.
            USTimeZone zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_NAME);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_DAYLIGHT_NAME);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);
            zone = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zone.StandardName);   
        } 

        /// <summary>
        /// Verifies that AllTimeZones() method works correctly 
        /// </summary>
        [Test]
        public void TestAllTimeZones()
        {
            // The expected count of 11 equals the number of fixed factory zones tested below, that
            // is every factory except LocalTimeZone.
            ArrayList collection = USTimeZone.AllTimeZones();
            Assert.AreEqual(11, collection.Count, string.Format(MSG_WRONG_NUMBER_OF_ITEMS, "AllTimeZones"));
        }

		#endregion

		#region Defined times zones

        /// <summary>
        /// Tests the Atlantic zone.  It shouldn't observe day light savings
        /// </summary>
        [Test]
        public void TestAtlanticTimeZone()
        {
            // Atlantic is built without daylight saving, so its daylight name and description must
            // be the empty expected values.
            USTimeZone target = USTimeZone.AtlanticTimeZone();
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(-4, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Eastern time zone definition 
        /// </summary>
        [Test]
        public void TestEasternTimeZone()
        {
            // Daylight name and description are not asserted here; only the standard fields, the
            // observance flag and the offset are checked.
            USTimeZone target = USTimeZone.EasternTimeZone();
            Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(true, target.ObservesDaylightSavings);
            Assert.AreEqual(new TimeSpan(-5, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Eastern No Daylight Saving Time Zone
        /// </summary>
        [Test]
        public void TestEasternNoDaylightSavingsTimeZone()
        {
            // Shares Eastern's abbreviation, description and offset, and differs only in the
            // observance flag. That flag is what lets TimeZoneFor tell the two apart.
            USTimeZone target = USTimeZone.EasternNoDaylightSavingsTimeZone();
            Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(EASTERN_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(-5, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Central time zone definition 
        /// </summary>
        [Test]
        public void TestCentralTimeZone()
        {
            // Central is the zone the window, name and description tests rely on, so its
            // observance flag must be true.
            USTimeZone target = USTimeZone.CentralTimeZone();
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(true, target.ObservesDaylightSavings);
            Assert.AreEqual(new TimeSpan(-6, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Mountain time zone definition 
        /// </summary>
        [Test]
        public void TestMountainTimeZone()
        {
            // Mountain with daylight saving; TestUTCOffSetFor checks that its offset moves from -7
            // to -6 hours in May.
            USTimeZone target = USTimeZone.MountainTimeZone();
            Assert.AreEqual(MOUNTAIN_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(MOUNTAIN_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(true, target.ObservesDaylightSavings);
            Assert.AreEqual(new TimeSpan(-7, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Mountain No Daylight Savings Time zone definition 
        /// </summary>
        [Test]
        public void TestMountainNoDaylightSavingsTimeZone()
        {
            // The non-observing Mountain variant keeps the standard name, description and -7 hour
            // offset, but reports no daylight name.
            USTimeZone target = USTimeZone.MountainNoDaylightSavingsTimeZone();
            Assert.AreEqual(MOUNTAIN_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(MOUNTAIN_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(-7, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Pacific time zone definition 
        /// </summary>
        [Test]
        public void TestPacificTimeZone()
        {
            // Pacific observes daylight saving; TestDaylightChangesFor uses it for the 2006 window
            // dates.
            USTimeZone target = USTimeZone.PacificTimeZone();
            Assert.AreEqual(PACIFIC_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(PACIFIC_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(true, target.ObservesDaylightSavings);
            Assert.AreEqual(new TimeSpan(-8, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Alaskan time zone definition; 
        /// </summary>
        [Test]
        public void TestAlaskanTimeZone()
        {
            // The expected values here treat Alaskan as a zone without daylight saving, with empty
            // daylight names and a fixed -9 hour offset.
            USTimeZone target = USTimeZone.AlaskanTimeZone();
            Assert.AreEqual(ALASKAN_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(ALASKAN_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(-9, 0, 0), target.StandardUTCOffset); 
        }
    
        /// <summary>
        /// Tests the Hawaii time zone definition; 
        /// </summary>
        [Test]
        public void TestHawaiiAleutianTimeZone()
        {
            // Hawaii-Aleutian is the fixed -10 hour source zone in
            // TestConvertFromAcrossDaylightChanges, so it must not observe daylight saving.
            USTimeZone target = USTimeZone.HawaiiAleutianTimeZone();
            Assert.AreEqual(HAWAII_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(HAWAII_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(HAWAII_TIME_ZONE_UTC_OFFSET, 0, 0), target.StandardUTCOffset);
        }

        /// <summary>
        /// Tests the Samoa Time zone definition; 
        /// </summary>
        [Test]
        public void TestSamoaTimeZone()
        {
            // Samoa is a fixed -11 hour zone with no daylight window; TestDaylightChangesFor
            // relies on it for the empty-window case.
            USTimeZone target = USTimeZone.SamoaTimeZone();
            Assert.AreEqual(SAMOA_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(SAMOA_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(SAMOA_TIME_ZONE_UTC_OFFSET, 0, 0), target.StandardUTCOffset); 
        }


        /// <summary>
        /// Verifies that the correct values are set for the local time zone; 
        /// </summary>
        [Test]
        public void TestLocalTimeZone()
        {
            // Results depend on the machine running the test: they are compared against the zone
            // that System.TimeZone reports for the host.
            USTimeZone zone = USTimeZone.LocalTimeZone();
            TimeZone currentZone = TimeZone.CurrentTimeZone;
            // The host counts as observing daylight saving when its daylight name differs from its
            // standard name.
            bool hasDayLight = !currentZone.DaylightName.Equals(currentZone.StandardName)  ;
            // The host's standard name is matched against StandardDescription, not StandardName,
            // and both sides are trimmed before comparing.
            Assert.AreEqual(currentZone.StandardName.Trim(),zone.StandardDescription.Trim());
            Assert.AreEqual(hasDayLight, zone.ObservesDaylightSavings);
        }

        /// <summary>
        /// Tests the Universal time zone definition; 
        /// </summary>
        [Test]
        public void TestUniversalTimeZone()
        {
            // The UTC zone, with zero offset and no daylight saving. The static USDateTime
            // ToUniversalTime overload returns values in this zone.
            USTimeZone target = USTimeZone.UniversalTimeZone();
            Assert.AreEqual(UNIVERSAL_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(UNIVERSAL_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(NO_DAYLIGHT_NAME, target.DaylightName);
            Assert.AreEqual(NO_DAYLIGHT_DESCRIPTION, target.DaylightDescription);
            Assert.AreEqual(new TimeSpan(UNIVERSAL_TIME_ZONE_UTC_OFFSET, 0, 0), target.StandardUTCOffset);
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Verifies that the 2 constructors work properly and all values are persisted 
        /// </summary>
        [Test]
        public void TestConstructors()
        {
            // The four-argument constructor takes no daylight strings, so both daylight properties
            // must come back as String.Empty.
            USTimeZone target = new USTimeZone(ATLANTIC_TIME_ZONE_STANDARD_NAME, ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION, new TimeSpan(-4, 0, 0), false);
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_NAME, target.StandardName);
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION, target.StandardDescription);
            Assert.AreEqual(new TimeSpan(-4, 0, 0), target.StandardUTCOffset);
            Assert.AreEqual(false, target.ObservesDaylightSavings);
            Assert.AreEqual(String.Empty, target.DaylightDescription);
            Assert.AreEqual(String.Empty, target.DaylightName);

            // The six-argument constructor must store each string in the matching property, with
            // no swapping of names and descriptions.
            USTimeZone target2 = new USTimeZone(CENTRAL_TIME_ZONE_STANDARD_NAME, CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, CENTRAL_TIME_ZONE_DAYLIGHT_NAME, CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION, new TimeSpan(-6, 0, 0), true);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, target2.StandardName);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, target2.StandardDescription);
            Assert.AreEqual(CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION, target2.DaylightDescription);
            Assert.AreEqual(CENTRAL_TIME_ZONE_DAYLIGHT_NAME, target2.DaylightName);
            Assert.AreEqual(new TimeSpan(-6, 0, 0), target2.StandardUTCOffset);
            Assert.AreEqual(true, target2.ObservesDaylightSavings);
        }
        #endregion
        #region Standard methods Methods

        /// <summary>
        /// This test verifies that the Standard Time Zone Methods or properties will function properly
        /// </summary>
        [Test]
        public void TestToUniversalTimeInDaylightSavings()
        {
            // 6:00 on May 1 in Eastern daylight time is UTC-4, so converting adds four hours and
            // gives 10:00.
            USTimeZone zone = USTimeZone.EasternTimeZone();
            DateTime time = zone.ToUniversalTime(DaylightTime);
            DateTime expectedTime = new DateTime(2006, 5, 1, 10, 0, 0);
            Assert.AreEqual(expectedTime, time);
        }

        [Test]
        public void TestToUniversalTimeInDaylightSavingsWithUsDateTime()
        {
            // The static overload reads the zone from the USDateTime itself. The expected result
            // is 10:00 tagged with UniversalTimeZone, and the comparison goes through USDateTime
            // equality.
            USDateTime zoneTime = new USDateTime(USTimeZone.EasternTimeZone(), DaylightTime);
            USDateTime time = USTimeZone.ToUniversalTime(zoneTime);
            USDateTime expected = new USDateTime(
                USTimeZone.UniversalTimeZone(), new DateTime(2006, 5, 1, 10, 0, 0));
            Assert.AreEqual(expected, time);
        }

        /// <summary>
        /// This test verifies that the Standard Time Zone Methods or properties will function properly
        /// </summary>
        [Test]
        public void TestToUniversalTimeInStandardTimeZone()
        {
            // 6:00 on February 1 is Eastern standard time, UTC-5, so converting adds five hours
            // and gives 11:00.
            USTimeZone zone = USTimeZone.EasternTimeZone();
            DateTime time = zone.ToUniversalTime(StandardTime);
            DateTime expectedTime = new DateTime(2006, 2, 1, 11, 0, 0);
            Assert.AreEqual(expectedTime, time);
        }

        #endregion
        #region TimeZone specific Methods

        /// <summary>
        /// Tests the specific NameFor funcionality.
        /// </summary>
        [Test]
        public void TestNameFor()
        {
            // The same zone reports a different abbreviation depending on whether the instant
            // falls inside that year's daylight window.
            USTimeZone zone = USTimeZone.CentralTimeZone();
            string zoneName = zone.NameFor(StandardTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zoneName);
            zoneName = zone.NameFor(DaylightTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_DAYLIGHT_NAME, zoneName);

            // For a zone without daylight saving, even a date inside the usual daylight window
            // gets the standard abbreviation.
            USTimeZone tz = USTimeZone.AtlanticTimeZone();
            zoneName = tz.NameFor(StandardTime);
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_NAME, zoneName);
            zoneName = tz.NameFor(DaylightTime);
            // Daylightsavings doesn't observer in Atlantic zone.
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_NAME, zoneName);

            // The static overload takes its zone from the USDateTime, so a Central value on
            // February 1 yields "CST".
            USDateTime usTime = new USDateTime(USTimeZone.CentralTimeZone(), StandardTime);
            zoneName = USTimeZone.NameFor(usTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_NAME, zoneName, "Wrong standard name for USDateTime");
        }

        /// <summary>
        /// Tests the specific DescriptionFor funcionality.
        /// </summary>
        [Test]
        public void TestDescriptionFor()
        {
            // Mirrors TestNameFor for the long descriptions: Central switches to its daylight
            // description in May, Atlantic never does.
            USTimeZone zone = USTimeZone.CentralTimeZone();
            string desc = zone.DescriptionFor(StandardTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, desc);
            desc = zone.DescriptionFor(DaylightTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_DAYLIGHT_DESCRIPTION, desc);

            USTimeZone tz = USTimeZone.AtlanticTimeZone();
            desc = tz.DescriptionFor(StandardTime);
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION, desc);
            desc = tz.DescriptionFor(DaylightTime);
            // Daylightsavings doesn't observer in Atlantic zone.
            Assert.AreEqual(ATLANTIC_TIME_ZONE_STANDARD_DESCRIPTION, desc);

            // The static overload on a USDateTime resolves the description from the value's own
            // zone and instant.
            USDateTime usTime = new USDateTime(USTimeZone.CentralTimeZone(), StandardTime);
            desc = USTimeZone.DescriptionFor(usTime);
            Assert.AreEqual(CENTRAL_TIME_ZONE_STANDARD_DESCRIPTION, desc, "Wrong standard description for USDateTime");
        }     
        
        /// <summary>
        /// Tests the specific UTCOffsetFor funcionality.
        /// </summary>
        [Test]
        public void TestUTCOffSetFor()
        {
            // Mountain reports -7 hours on February 1 and -6 hours on May 1, because daylight
            // saving moves the offset one hour toward UTC.
            USTimeZone zone = USTimeZone.MountainTimeZone();
            TimeSpan uTCOffset = zone.UTCOffsetFor(StandardTime);
            Assert.AreEqual(new TimeSpan(-7, 0, 0), uTCOffset);
            TimeSpan uTCOffset2 = zone.UTCOffsetFor(DaylightTime);
            Assert.AreEqual(new TimeSpan(-6, 0, 0), uTCOffset2);

            // The non-observing Eastern zone keeps -5 hours on both dates.
            USTimeZone zone2 = USTimeZone.EasternNoDaylightSavingsTimeZone();
            uTCOffset = zone2.UTCOffsetFor(StandardTime);
            Assert.AreEqual(new TimeSpan(-5, 0, 0), uTCOffset);
            uTCOffset2 = zone2.UTCOffsetFor(DaylightTime);
            Assert.AreEqual(new TimeSpan(-5, 0, 0), uTCOffset2);

            // The static overload on a USDateTime uses the value's own zone, here Mountain on a
            // standard-time date, so it gives -7 hours.
            USDateTime usTime = new USDateTime(USTimeZone.MountainTimeZone(), StandardTime);
            Assert.AreEqual(new TimeSpan(-7, 0, 0), USTimeZone.UTCOffsetFor(usTime), "Wrong UTCOffset for USDateTime");
        }

        /// <summary>
        /// Tests the specific DayLightChangesFor funcionality.
        /// </summary>
        [Test]
        public void TestDaylightChangesFor()
        {
            // Test for a zone that doesn't observe Daylight Savings
            USTimeZone zone = USTimeZone.SamoaTimeZone();
            // A zone without daylight saving returns an empty window: Start and End both
            // DateTime.MinValue and a zero Delta.
            DaylightTime value = zone.DayLightChangesFor(2005);
            Assert.AreEqual(DateTime.MinValue, value.Start);
            Assert.AreEqual(DateTime.MinValue, value.End);
            Assert.AreEqual(new TimeSpan(0, 0, 0), value.Delta);

            // The 2006 window starts at 2:00 on the first Sunday of April and ends at 2:00 on the
            // last Sunday of October, with Delta expected as minus one hour.
            USTimeZone zone2 = USTimeZone.PacificTimeZone();
            DaylightTime value2 = zone2.DayLightChangesFor(2006);
            Assert.AreEqual(new DateTime(2006, 4, 2, 2, 0, 0), value2.Start);
            Assert.AreEqual(new DateTime(2006, 10, 29, 2, 0, 0), value2.End);
            Assert.AreEqual(new TimeSpan(-1, 0, 0), value2.Delta);
        }    
        #endregion
        #region Instance Specific Methods

        /// <summary>
        /// Tests the specific IsDaylightSavingsTime logic in the each zone.  If a zone should observe daylight 
        /// savings, this test makes sure that Daylight Savings is in effect if a particular day and deterimened to 
        /// be daylight sacings and standard if not.
        /// 
        /// If a zone should NOT observe daylight savings, then the method should always return false.
        /// </summary>
        [Test]
        public void TestIsDaylightSavingsTimeZone()
        {
            // Test time zone that does not observe daylight savings.
            USTimeZone zone = USTimeZone.HawaiiAleutianTimeZone();
            // A non-observing zone must answer false for both reference dates, including the May
            // date.
            bool daylight = zone.IsDaylightSavingsTime(DaylightTime);
            bool standard = zone.IsDaylightSavingsTime(StandardTime);
            Assert.IsFalse(daylight);
            Assert.IsFalse(standard);

            // An observing zone must answer true for May 1 and false for February 1.
            USTimeZone zone2 = USTimeZone.CentralTimeZone();
            daylight = zone2.IsDaylightSavingsTime(DaylightTime);
            standard = zone2.IsDaylightSavingsTime(StandardTime);
            Assert.IsTrue(daylight);
            Assert.IsFalse(standard);

            // do the same thing with the USDateTime instance
            USDateTime usTime = new USDateTime(USTimeZone.HawaiiAleutianTimeZone(), DaylightTime);
            // Hawaii-Aleutian on May 1 is still false, because the static overload takes daylight
            // observance from the zone carried by the USDateTime.
            Assert.IsFalse(USTimeZone.IsDaylightSavingTime(usTime), "Wrong result for USDateTime");
        }

        [Test]
        public void TestConvertFromWithUsDateTime()
        {
            // 6:00 EST is 11:00 UTC, which is 0:00 in Samoa (UTC-11), so the converted wall clock
            // is six hours behind the source.
            USDateTime easternTime = new USDateTime(USTimeZone.EasternTimeZone(), StandardTime);
            USTimeZone samoaZone = USTimeZone.SamoaTimeZone();
            USDateTime samoaTime = samoaZone.ConvertFrom(easternTime);
            Assert.AreEqual(new TimeSpan(-6, 0, 0),
                samoaTime.AsDateTime().Subtract(easternTime.AsDateTime()), "Wrong ConversionFrom");
        }

        [Test]
        public void TestConvertFromAcrossDaylightChanges()
        {
            // Daylight time starts at 2 AM standard time and ends at 2 AM daylight time, so the
            // hour from 1 AM comes twice in November: 06:30Z and 07:30Z both read 1:30.
            USTimeZone hawaii = USTimeZone.HawaiiAleutianTimeZone();
            // Hawaii stays at UTC-10 all year, so each source time maps to a fixed UTC instant and
            // only the Central side moves with the daylight rules.
            USTimeZone central = USTimeZone.CentralTimeZone();
            // 20:30 in Hawaii is 06:30Z. Central is still on daylight time (UTC-5) at that
            // instant, giving 1:30.
            Assert.AreEqual(new DateTime(2024, 11, 3, 1, 30, 0), central.ConvertFrom(new USDateTime(hawaii, new DateTime(2024, 11, 2, 20, 30, 0))).AsDateTime(), "Daylight 1:30");
            // 21:30 in Hawaii is 07:30Z. Daylight time ended at 07:00Z (2:00 CDT), so Central is
            // on UTC-6, and the result is 1:30 again.
            Assert.AreEqual(new DateTime(2024, 11, 3, 1, 30, 0), central.ConvertFrom(new USDateTime(hawaii, new DateTime(2024, 11, 2, 21, 30, 0))).AsDateTime(), "Standard 1:30");
            // 22:30 in Hawaii is 08:30Z, which is 2:30 standard time, showing that the clock
            // carries on normally after the repeated hour.
            Assert.AreEqual(new DateTime(2024, 11, 3, 2, 30, 0), central.ConvertFrom(new USDateTime(hawaii, new DateTime(2024, 11, 2, 22, 30, 0))).AsDateTime(), "Standard 2:30");
            // 21:59 in Hawaii is 07:59Z, and 07:59Z at UTC-6 is 1:59, one minute before the March
            // 10 change.
            Assert.AreEqual(new DateTime(2024, 3, 10, 1, 59, 0), central.ConvertFrom(new USDateTime(hawaii, new DateTime(2024, 3, 9, 21, 59, 0))).AsDateTime(), "Standard 1:59");
            // 22:00 in Hawaii is 08:00Z, which is exactly 2:00 CST, where daylight time begins.
            // The clock must jump to 3:00, so 2:00 to 2:59 never appears.
            Assert.AreEqual(new DateTime(2024, 3, 10, 3, 0, 0), central.ConvertFrom(new USDateTime(hawaii, new DateTime(2024, 3, 9, 22, 0, 0))).AsDateTime(), "Daylight 3:00");
        }

        [Test]
        public void TestEquals()
        {
            // Equality and hash codes must depend on the zone's values, not on object identity: a
            // factory result and a TimeZoneFor lookup for Central must be equal and hash alike.
            USTimeZone pacific = USTimeZone.PacificTimeZone();
            USTimeZone central = USTimeZone.CentralTimeZone();
            USTimeZone centralNamed = USTimeZone.TimeZoneFor(CENTRAL_TIME_ZONE_STANDARD_NAME, OBSERVES_DAY_LIGHT_SAVINGS);
            Assert.IsFalse(pacific.Equals(central), "Pacific and Central zones are not equal");
            Assert.IsTrue(central.Equals(centralNamed), "Two Central zones are not equal");
            Assert.AreEqual(central.GetHashCode(), centralNamed.GetHashCode(), "Two Central zone hashcodes are not equal");
        }

        #endregion
        [Test]
        public void TestNow()
        {
            // zone.Now must read the local clock. Taking DateTime.Now immediately before and after
            // brackets it, so the assertion holds without any tolerance.
            USTimeZone zone = USTimeZone.LocalTimeZone();
            System.DateTime before = System.DateTime.Now;
            System.DateTime local = zone.Now;
            System.DateTime after = System.DateTime.Now;
            Assert.IsTrue(local >= before && local <= after);
        }

		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the value of StandardTime
		/// </summary>
		private DateTime StandardTime
		{
			get
			{
				return i_StandardTime;
			}
			set
			{
				// Written only by SetUp, so every test starts from the same February 2006
				// standard-time instant.
				i_StandardTime = value;
			}
		}

		/// <summary>
		/// Gets and sets the value of DaylightTime
		/// </summary>		
		private DateTime DaylightTime
		{
			get
			{
				return i_DaylightTime;
			}
			set
			{
				// Written only by SetUp, so every test starts from the same May 2006 daylight-time
				// instant.
				i_DaylightTime = value;
			}
		}
		#endregion
	}
}
