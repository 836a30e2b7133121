/*
 * NUnit tests for TemporalProperty's text-based equality, its exact string layout, and joining
 * adjacent ranges with equal or unequal values. The first test builds its ranges from the current
 * clock. The later tests use fixed times so that the expected text can be written out in full.
 */
using System;

using NUnit.Framework;

using Quatalia.Framework.Domain.Time;
using Quatalia.Framework.Domain.Time.Exceptions;

namespace Quatalia.Framework.Domain.Collections
{
    [TestFixture]
    public class TemporalPropertyTests
    {
        [Test]
        public void TestEquals()
        {
            const string propertyValue = "123";
            DateRange effectivity = new DateRange(DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1));
            TemporalProperty property = new TemporalProperty(propertyValue, effectivity);

            // A null argument fails the `as` cast inside Equals, which returns false.
            Assert.IsFalse(property.Equals(null), "Should not equal to null");
            // AreEqual calls the overridden Equals, so a second instance with the same value and
            // range must pass.
            Assert.AreEqual(
                property,
                new TemporalProperty(propertyValue, effectivity),
                "Equal failed to recognize equal properties");
            Assert.IsFalse(
                property.Equals(new TemporalProperty(propertyValue + "a", effectivity)),
                "Equal failed to recognize non equal values");
            // A null value prints as empty text, which differs from "123".
            Assert.IsFalse(
                property.Equals(new TemporalProperty(null, effectivity)),
                "Equal failed to recognize non equal values with null");
            // Same start with an end of now, an hour past the original end, so the end times print
            // differently.
            Assert.IsFalse(property.Equals(
                new TemporalProperty(propertyValue,new DateRange(
                    effectivity.StartDate,DateTime.Now))),"Equal failed to recognize non equal effectivities");
            
                // A null range drops the start and end text, so the strings differ.
                Assert.IsFalse(
                property.Equals(new TemporalProperty(propertyValue, null)),
                "Equal failed to recognize non equal effectivities with null");

            // The same hours of the morning and of the evening are different ranges.
            DateRange morning = new DateRange(new DateTime(2006, 2, 1, 9, 0, 0), new DateTime(2006, 2, 1, 10, 0, 0));
            // Shifting both ends by twelve hours keeps the clock hands the same. The test passes
            // only because the HH format prints 09 and 21 rather than 09 twice.
            DateRange evening = new DateRange(morning.StartDate.AddHours(12), morning.EndDate.AddHours(12));
            Assert.IsFalse(
                new TemporalProperty(propertyValue, morning).Equals(new TemporalProperty(propertyValue, evening)),
                "Equal failed to tell the evening from the morning");
        }

        [Test]
        public void TestToString()
        {
            const string propertyValue = "Inpatient";
            // Millisecond parts 123 and 567 check that fff keeps all three digits.
            DateRange effectivity = new DateRange(new DateTime(2006, 2, 1, 9, 37, 15, 123), new DateTime(2006, 2, 1, 9, 38, 16, 567));
            TemporalProperty property = new TemporalProperty(propertyValue, effectivity);

            // Layout traced: the value "Inpatient" fills PROPERTY_FORMAT's first slot and the
            // start/end text fills its second.
            Assert.AreEqual(
                "Value Inpatient, Effectivity Start 2006-02-01 09.37.15:123 --- End 2006-02-01 09.38.16:567",
                property.ToString(),
                "Wrong string serialization");
        }

        [Test]
        public void TestJoinWith()
        {
            DateTime startDate1 = new DateTime(2006, 2, 1, 9, 37, 15, 123);
            DateTime endDate1 = new DateTime(2006, 2, 1, 9, 38, 16, 567);
            // The second range starts exactly where the first ends, so the two touch.
            DateTime startDate2 = endDate1;
            DateTime endDate2 = new DateTime(2006, 2, 1, 10, 2, 35, 101);
            const string propertyValue = "Inpatient";

            DateRange range1 = new DateRange(startDate1, endDate1);
            TemporalProperty property1 = new TemporalProperty(propertyValue, range1);
            DateRange range2 = new DateRange(startDate2, endDate2);
            TemporalProperty property2 = new TemporalProperty(propertyValue, range2);
            TemporalProperty joined = property1.JoinWith(property2);

            // The joined range runs from the first start to the second end, covering both inputs.
            Assert.AreEqual(startDate1, joined.Effectivity.StartDate);
            Assert.AreEqual(endDate2, joined.Effectivity.EndDate);
            Assert.AreEqual("Inpatient", joined.Value);
        }

        [Test]
        [ExpectedException(
            typeof(TemporalPropertyValueNotEqualException),
            ExpectedMessage = "Expecting TemporalProperty values to be equal but were Inpatient and Outpatient.")]
        public void TestInvalidJoinWith()
        {
            // These ranges touch as in TestJoinWith, so only the differing values can cause the
            // failure.
            DateRange range1 = new DateRange(new DateTime(2006, 2, 1, 9, 37, 15, 123), new DateTime(2006, 2, 1, 9, 38, 16, 567));
            TemporalProperty property1 = new TemporalProperty("Inpatient", range1);
            DateRange range2 =
                new DateRange(
                    new DateTime(2006, 2, 1, 9, 38, 16, 567),
                    new DateTime(2006, 2, 1, 10, 2, 35, 101));
            TemporalProperty property2 = new TemporalProperty("Outpatient", range2);

            // The expected message is DEFAULT_MESSAGE filled with "Inpatient" and "Outpatient".
            property1.JoinWith(property2);
        }
    }
}
