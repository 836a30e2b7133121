/*
 * Checks `USDateTime`, a value that pairs a `DateTime` with a `USTimeZone`. The tests cover
 * component access, factory methods, cloning, arithmetic, comparison and equality, text formatting
 * with zone suffixes, parsing, and XML and SOAP serialization. Most tests wrap the current time in
 * the Central zone and compare results against the same operation on `DateTime`. Formatting,
 * parsing and serialization tests use a fixed instant instead, so the expected strings stay
 * stable.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using NUnit.Framework;
#endregion

namespace Quatalia.Framework.Domain.Time
{
    /// <summary>
    /// Every test builds its values with `USTimeZone.CentralTimeZone()`, so the expected " CST"
    /// suffixes and zone names all refer to that zone.
    /// </summary>
    [TestFixture]
    public class USDateTimeTests
    {
        [Test]
        public void TestDataRetrieval()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            // The asserts expect the constructor to keep the wrapped `DateTime` unchanged, with no
            // conversion into the zone. So each component, down to Ticks, must match the input.
            Assert.AreEqual(originalDateTime, newDateTime.AsDateTime(), "Wrong Value retrieved");
            Assert.AreEqual(originalDateTime.Date, newDateTime.Date.AsDateTime(), "Wrong Date Value retrieved");
            Assert.AreEqual(originalDateTime.Day, newDateTime.Day, "Wrong Day Value retrieved");
            Assert.AreEqual(originalDateTime.DayOfWeek, newDateTime.DayOfWeek, "Wrong DayOfWeek Value retrieved");
            Assert.AreEqual(originalDateTime.Hour, newDateTime.Hour, "Wrong Hour Value retrieved");
            Assert.AreEqual(originalDateTime.DayOfYear, newDateTime.DayOfYear, "Wrong DayOfYear Value retrieved");
            Assert.AreEqual(originalDateTime.Millisecond, newDateTime.Millisecond, "Wrong Millisecond Value retrieved");
            Assert.AreEqual(originalDateTime.Month, newDateTime.Month, "Wrong Month Value retrieved");
            Assert.AreEqual(originalDateTime.Second, newDateTime.Second, "Wrong Second Value retrieved");
            Assert.AreEqual(originalDateTime.Year, newDateTime.Year, "Wrong Year Value retrieved");
            Assert.AreEqual(originalDateTime.Ticks, newDateTime.Ticks, "Wrong Ticks Value retrieved");
            Assert.AreEqual(originalDateTime.TimeOfDay, newDateTime.TimeOfDay, "Wrong TimeOfDay Value retrieved");
        }

        [Test]
        public void TestToday()
        {
            // `DateTime.Today` is local midnight. The test expects `USDateTime.Today` for the
            // Central zone to give the same value, which holds only if no offset is applied.
            DateTime today = System.DateTime.Today;
            USDateTime usDateTime = USDateTime.Today(USTimeZone.CentralTimeZone());
            Assert.AreEqual(today, usDateTime.AsDateTime(), "Wrong Today value");
        }

        [Test]
        public void TestNow()
        {
            DateTime now = System.DateTime.Now;
            USDateTime usDateTime = USDateTime.Now(USTimeZone.CentralTimeZone());
            // The local time is captured first, so `USDateTime.Now` should be the same or later. A
            // gap under one second allows for the time between the two calls.
            Assert.IsTrue(usDateTime.AsDateTime().Subtract(now).TotalSeconds < 1, "Wrong Now value, expected " + now + " was " + usDateTime.AsDateTime());
        }

        [Test]
        public void TestClone()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            // The `as` cast yields null if Clone returns some other type, so the null check
            // reports a wrong type, not a failed equality.
            USDateTime newClonedDateTime = newDateTime.Clone() as USDateTime;
            Assert.IsNotNull(newClonedDateTime, "Cloned USDateTime is of a wrong type");
            Assert.AreEqual(newDateTime, newClonedDateTime, "Cloned USDateTime is not equal to original");
        }

        [Test]
        public void TestAsLocal()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime localDateTime = newDateTime.AsLocal();
            // Converting to local is expected to leave the instant unchanged as measured by
            // `USDateTime.Subtract`, giving a difference of zero hours.
            Assert.AreEqual(0, localDateTime.Subtract(newDateTime).TotalHours, "Wrong local time");
        }

        [Test]
        public void TestAddTimeSpan()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            TimeSpan addedTimeSpan = new TimeSpan(1, 0, 0);
            USDateTime otherDateTime = newDateTime.Add(addedTimeSpan);
            // The one-hour result is checked twice: once with the type's own Subtract and once on
            // the unwrapped `DateTime` values. The two must agree.
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalHours, "Wrong AddTimeSpan result checking with USDateTime.Substract");
            Assert.AreEqual(1, otherDateTime.AsDateTime().Subtract(newDateTime.AsDateTime()).TotalHours, "Wrong AddTimeSpan result checking with DateTime.Substract");
        }

        [Test]
        public void TestAddDays()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddDays(1);
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalDays, "Wrong AddDays result");
        }

        [Test]
        public void TestAddHours()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddHours(1);
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalHours, "Wrong AddHours result");
        }

        [Test]
        public void TestAddMilliseconds()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddMilliseconds(1);
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalMilliseconds, "Wrong AddMilliseconds result");
        }

        [Test]
        public void TestAddMinutes()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddMinutes(1);
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalMinutes, "Wrong AddMinutes result");
        }

        [Test]
        public void TestAddMonths()
        {
            DateTime originalDateTime = new DateTime(2006, 12, 1);
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddMonths(1);
            // Starting from the first of December, adding one month reaches the first of January.
            // December has 31 days, so the difference is exactly 31 whole days.
            Assert.AreEqual(31, otherDateTime.Subtract(newDateTime).TotalDays, "Wrong AddMonths result");
        }

        [Test]
        public void TestAddSeconds()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddSeconds(1);
            Assert.AreEqual(1, otherDateTime.Subtract(newDateTime).TotalSeconds, "Wrong AddSeconds result");
        }

        [Test]
        public void TestAddTicks()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddTicks(1000);
            Assert.AreEqual(1000, otherDateTime.Subtract(newDateTime).Ticks, "Wrong AddTicks result");
        }

        [Test]
        public void TestAddYears()
        {
            DateTime originalDateTime = new DateTime(2006, 12, 1);
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            USDateTime otherDateTime = newDateTime.AddYears(1);
            // The year added from the first of December crosses a February with 28 days, so the
            // span is 365 days, not 366.
            Assert.AreEqual(365, otherDateTime.Subtract(newDateTime).TotalDays, "Wrong AddYears result");
        }

        [Test]
        public void TestSubtract()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime origianlUsDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            TimeSpan addedTimeSpan = new TimeSpan(1, 0, 0);
            USDateTime subtractUsDateTime = origianlUsDateTime.Subtract(addedTimeSpan);
            // `TimeSpan(1, 0, 0)` has Hours equal to 1, so going back one hour must leave a
            // one-hour gap between the unwrapped values.
            Assert.AreEqual(addedTimeSpan.Hours, origianlUsDateTime.AsDateTime().Subtract(subtractUsDateTime.AsDateTime()).TotalHours, "Wrong Subtract with TimeSpan result");
            // `Subtract` has two overloads: with a TimeSpan it returns a `USDateTime`, and with a
            // `USDateTime` it returns a TimeSpan. Undoing the first with the second must return
            // the original span.
            Assert.AreEqual(addedTimeSpan, origianlUsDateTime.Subtract(subtractUsDateTime), "Wrong subtraction with USDateTime result");
        }

        [Test]
        public void TestCompareTo()
        {
            DateTime originalDateTime = System.DateTime.Now;
            USDateTime origianlUsDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            TimeSpan addedTimeSpan = new TimeSpan(1, 0, 0);
            USDateTime biggerUsDateTime = origianlUsDateTime.Add(addedTimeSpan);
            USDateTime smallerUsDateTime = origianlUsDateTime.Subtract(addedTimeSpan);
            // Adding zero hours gives a new instance with the same instant, so `CompareTo`,
            // `Equals` and `GetHashCode` are tested on separate but equal objects.
            USDateTime equalUsDateTime = origianlUsDateTime.AddHours(0);
            
            Assert.IsTrue(biggerUsDateTime.CompareTo(origianlUsDateTime) > 0, "Later USDateTime does not compare correctly");
            Assert.IsTrue(smallerUsDateTime.CompareTo(origianlUsDateTime) < 0, "Earlier USDateTime does not compare correctly");
            Assert.IsTrue(equalUsDateTime.CompareTo(origianlUsDateTime) == 0, "Equal USDateTime does not compare correctly");
            
            Assert.IsTrue(equalUsDateTime.Equals(origianlUsDateTime), "Equal USDateTime does not Equal correctly");
            // Equal values must have equal hash codes, or they would behave wrongly as keys in
            // hashed collections.
            Assert.IsTrue(equalUsDateTime.GetHashCode().Equals(origianlUsDateTime.GetHashCode()), "Equal USDateTime does not have equal hashcode correctly");
        }

        [Test]
        public void TestToString()
        {
            // A fixed instant with non-zero milliseconds makes the ".fff" part of the format and
            // the expected strings predictable.
            DateTime originalDateTime = new DateTime(2006, 12, 3, 5, 12, 23, 345);
            USDateTime newDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            // The expected short and long forms come from `DateTime` under the current culture, so
            // only the appended zone suffix is really under test.
            string shortDate = originalDateTime.ToShortDateString();
            string longDate = originalDateTime.ToLongDateString();
            string shortTime = originalDateTime.ToShortTimeString();
            string longTime = originalDateTime.ToLongTimeString();
            string dateTimeWithFormat = originalDateTime.ToString("M/d/yyyy H:m:s.fff");
            // The default `ToString` is expected to use the "M/d/yyyy H:m:s.fff" pattern followed
            // by the zone abbreviation. This matches the serialized form checked in the XML and
            // SOAP tests.
            Assert.AreEqual(dateTimeWithFormat + " CST", newDateTime.ToString(), "Wrong ToString() result");
            Assert.AreEqual(shortDate + " CST", newDateTime.ToShortDateString(), "Wrong ToShortDateString() result");
            Assert.AreEqual(longDate + " CST", newDateTime.ToLongDateString(), "Wrong ToLongDateString() result");
            Assert.AreEqual(shortTime + " CST", newDateTime.ToShortTimeString(), "Wrong ToShortTimeString() result");
            Assert.AreEqual(longTime + " CST", newDateTime.ToLongTimeString(), "Wrong ToLongTimeString() result");
            // In the format string, "ZZ" is expected to expand to the full zone name, while the
            // other specifiers follow the `DateTime` rules.
            Assert.AreEqual("12/3/2006 5:12:23.345 Central Standard Time", newDateTime.ToString("M/d/yyyy H:m:s.fff ZZ"), "Wrong ToString() with format result");
        }

        [Test]
        public void TestParseValidUsDateTimeString()
        {
            // The four inputs show that `Parse` accepts a zone abbreviation, a full zone name, or
            // no zone at all. A date with no time part means midnight.
            string[] testTextValues = {
                "12/3/2006 5:12:23.345 CST",
				"12/3/2006 CDT",
				"12/3/2006",
				"12/3/2006 5:12:23.345 Central Standard Time"
            };

            USDateTime[] testExpectedValues = {
                new USDateTime(USTimeZone.CentralTimeZone(), new DateTime(2006, 12, 3, 5, 12, 23, 345)),
                new USDateTime(USTimeZone.CentralTimeZone(), new DateTime(2006, 12, 3)),
                new USDateTime(USTimeZone.CentralTimeZone(), new DateTime(2006, 12, 3)),
                new USDateTime(USTimeZone.CentralTimeZone(), new DateTime(2006, 12, 3, 5, 12, 23, 345))
            };

            USDateTime result = null;
            for (int i = 0; i < testExpectedValues.Length; i++)
            {
                result = USDateTime.Parse(testTextValues[i]);
                Assert.AreEqual(testExpectedValues[i], result, "Wrong parsing result for string " + testTextValues[i]);
            }
        }

        [Test]
        public void TestParseInValidUsDateTimeString()
        {
            // These inputs give two zone suffixes, an unknown zone name, a month of 34 under the
            // M/d pattern, and text that is not a date at all.
            string[] invalidTestTextValues = {
                "12/3/2006 5:12:23.345 CST CDT",
				"12/3/2006 5:12:23.345 Hava Hapla Time",
				"34/3/2006 5:12:23.345",
				"AAA"
                                             };

            USDateTime result = null;
            foreach (string text in invalidTestTextValues)
            {
                // Only `FormatException` counts as correct. Returning a value fails the test, and
                // so does any other exception type.
                try
                {
                    result = USDateTime.Parse(text);
                    Assert.Fail("No exception thrown for invalid string " + text + " parsing, result " + result.ToString());
                }
                catch (FormatException)
                {
                    // Good! at least it's an exception of the right type!
                }
                catch (Exception ex)
                {
                    Assert.Fail("Wrong exception " + ex.ToString() + " thrown for invalid string " + text + " parsing");
                }
            }
        }

        [Test]
        public void TestXMLSerialization()
        {
            DateTime originalDateTime = new DateTime(2006, 12, 3, 5, 12, 23, 345);
            USDateTime origianlUsDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(USDateTime));
            MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, origianlUsDateTime);
            memoryStream.Close();
            // `MemoryStream.ToArray` still works after Close. Each byte is turned into one char,
            // which reproduces the XML correctly only while the output is single-byte text.
            byte[] streamByteArray = memoryStream.ToArray();
            StringBuilder text = new StringBuilder(streamByteArray.Length);
            foreach (byte b in streamByteArray)
            {
                text.Append((char)b);
            }
            string result = text.ToString();
            // The expected element carries the instant as a Date attribute, in the same text form
            // that `ToString` produces, and has no child elements.
            Assert.IsTrue(result.IndexOf("<USDateTime xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Date=\"12/3/2006 5:12:23.345 CST\" />") >= 0, "Bad serialization, got " + result);
        }

        [Test]
        public void TestSoapSerialization()
        {
            DateTime originalDateTime = new DateTime(2006, 12, 3, 5, 12, 23, 345);
            USDateTime origianlUsDateTime = new USDateTime(USTimeZone.CentralTimeZone(), originalDateTime);
            SoapFormatter soapFormatter = new SoapFormatter();
            MemoryStream memoryStream = new MemoryStream();
            soapFormatter.Serialize(memoryStream, origianlUsDateTime);
            memoryStream.Close();
            byte[] streamByteArray = memoryStream.ToArray();
            StringBuilder text = new StringBuilder(streamByteArray.Length);
            foreach (byte b in streamByteArray)
            {
                text.Append((char)b);
            }
            string result = text.ToString();
            // The SOAP payload is first checked to contain the same text form of the instant that
            // `ToString` returns.
            Assert.IsTrue(result.IndexOf("12/3/2006 5:12:23.345 CST") >= 0, "Bad serialization, got " + result);

            // A new stream over the saved bytes and a fresh formatter make the deserialization
            // independent of the objects that did the writing.
            memoryStream = new MemoryStream(streamByteArray);
            soapFormatter = new SoapFormatter();
            USDateTime resultingDateTime = (USDateTime)soapFormatter.Deserialize(memoryStream);
            memoryStream.Close();
            // The round trip relies on `USDateTime.Equals`, so the restored value must match both
            // the instant and the zone.
            Assert.AreEqual(origianlUsDateTime, resultingDateTime, "Objects not equal before and after serializarion");
        }
    }
}
