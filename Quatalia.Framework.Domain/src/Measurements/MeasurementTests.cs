/*
 * Unit tests for Measurement, run under NUnit. Before every test, SetUp builds fresh fixtures: a
 * phenomenon, a unit, a quantity of 25, a date range over 2004, and five measurements made with
 * different constructor overloads. Because they are rebuilt each time, any test may change them.
 * The constructor tests check the new-object Oid and version markers and which of phenomenon,
 * period and quantity are set or null. The property test overwrites every field, the addition test
 * follows sums through the + operator, and the subtraction and multiplication tests expect those
 * operators to throw NotImplementedException.
 */
using System;
using NUnit.Framework;
using Quatalia.Framework.Domain.Time;

namespace Quatalia.Framework.Domain.Measurements
{
	[TestFixture()]
	public class MeasurementTests
	{
		public MeasurementTests()
        {
            
        }

		/// <summary>
		/// NUnit calls this before each test, so tests such as TestProperties and the operator
		/// tests can change the shared measurements without affecting one another.
		/// </summary>
		[SetUp()]
        public void SetupMeasurementTests()
        {
            TestPhenomenon = new Phenomenon(TEST_NAME,TEST_DESCRIPTION);
			TestUnit = new Unit(TEST_UNIT);
            TestQuantity = new Quantity(TEST_QUANTITY,TestUnit);

            // The range covers the whole of 2004, and the constructor tests compare Period against
            // this same instance.
            DateTime begin = new DateTime(2004,01,01);
            DateTime end = new DateTime(2004,12,31);
            TestDateRange = new DateRange(begin,end);
            
            EmptyMeasurement = new Measurement();
            
            // Each overload gets its own measurement, so each constructor test checks the defaults
            // of exactly one overload.
            MeasurementWithPhenom = new Measurement(TestPhenomenon);
            MeasurementWithPhenomandRange = new Measurement(TestPhenomenon,TestDateRange);
            MeasurementWithPhenomAndQuantity = new Measurement(TestPhenomenon,TestQuantity);

            FullMeasurement = new Measurement(TestPhenomenon,TestDateRange,TestQuantity);
        }
        
        [TearDown()]
        public void TearDownMeasurementTests()
        {
        }

        [Test()]
        public void TestEmptyConstructor()
        {
            Measurement m = EmptyMeasurement;

            Assert.AreEqual(Measurement.NEW_OID,m.Oid);
            Assert.IsTrue(m.HasVersion(Measurement.NEW_VERSION));
            Assert.IsNull(m.Quantity);
            Assert.IsNull(m.Phenomenon);
            Assert.IsNull(m.Period);
        }

        [Test()]
        public void TestConstructorWithPhenomenon()
        {
            Measurement m = MeasurementWithPhenom;

            Assert.AreEqual(Measurement.NEW_OID, m.Oid);
            Assert.IsTrue(m.HasVersion(Measurement.NEW_VERSION));
            Assert.AreEqual(TestPhenomenon,m.Phenomenon);
            Assert.IsNull(m.Period);
            Assert.IsNull(m.Quantity);


        }

        [Test()]
        public void TestConstructorWithPhenomenonAndDateRange()
        {
            Measurement m = MeasurementWithPhenomandRange;

            Assert.AreEqual(Measurement.NEW_OID, m.Oid);
            Assert.IsTrue(m.HasVersion(Measurement.NEW_VERSION));
            Assert.AreEqual(TestPhenomenon,m.Phenomenon);
            Assert.AreEqual(TestDateRange, m.Period);
            Assert.IsNull(m.Quantity);
        }

        [Test()]
        public void TestConstructorWithPhenomenonAndQuantity()
        {
            Measurement m = MeasurementWithPhenomAndQuantity;

            // The literal 0 is used here where the other constructor tests use
            // Measurement.NEW_OID, so this assertion holds only while NEW_OID equals 0.
            Assert.AreEqual(0,m.Oid);
            Assert.IsTrue(m.HasVersion(Measurement.NEW_VERSION));
            Assert.AreEqual(TestPhenomenon, m.Phenomenon);
            // 25 is TEST_QUANTITY, the value given to TestQuantity in SetUp, and the cast is
            // needed to reach Value through the Quantity property.
            Assert.AreEqual(25, ((Quantity)m.Quantity).Value);
            Assert.IsNull(m.Period);
        }

        [Test()]
        public void TestFullConstructor()
        {
            Measurement m = FullMeasurement;
            
            Assert.AreEqual(0,m.Oid);
            Assert.IsTrue(m.HasVersion(Measurement.NEW_VERSION));
            Assert.AreEqual(TestPhenomenon, m.Phenomenon);
            Assert.AreEqual(TestDateRange, m.Period);
            Assert.AreEqual(TEST_QUANTITY, ((Quantity)m.Quantity).Value);
        }

        [Test()]
        public void TestProperties()
        {
            Measurement m = EmptyMeasurement;

            // EmptyMeasurement starts with null fields, so each assignment moves a field from its
            // default to a known value before the assertions read it back.
            m.Oid = 0;
            // Version takes the eight-byte TIMESTAMP array, and HasVersion must then report a
            // match for that same array.
            m.Version = TIMESTAMP;
            m.Phenomenon = TestPhenomenon;
            m.Period = TestDateRange;
            m.Quantity = TestQuantity;

            Assert.AreEqual(0, m.Oid);
            Assert.IsTrue(m.HasVersion(TIMESTAMP));
            Assert.AreEqual(TestQuantity, m.Quantity);
            Assert.AreEqual(TestPhenomenon, m.Phenomenon);
            Assert.AreEqual(TestDateRange, m.Period);
        }

        [Test()]
        public void TestAddOperator()
        {
            Phenomenon p = TestPhenomenon;
            Phenomenon p2 = new Phenomenon(String.Empty,String.Empty);
            // With TEST_QUANTITY at 25, m1, m2 and m3 hold 1, 2 and 3. m1 and m2 share phenomenon
            // p, while m3 uses p2, whose name and description are empty.
            Measurement m1 = new Measurement( p , TestDateRange , new Quantity(TEST_QUANTITY - 24,TestUnit));
            Measurement m2 = new Measurement( p, TestDateRange , new Quantity(TEST_QUANTITY - 23 ,TestUnit));
            Measurement m3 = new Measurement( p2 , TestDateRange ,  new Quantity(TEST_QUANTITY - 22,TestUnit));

            // C# expands += into m1 = m1 + m3, so the operator's result replaces m1. Because m3
            // has a different phenomenon, the assertion expects m1 to keep its value of 1.
            m1 += m3;

            Assert.IsTrue(((Quantity)m1.Quantity).Value == TEST_QUANTITY - 24);
            
            // This time the phenomenon is the same, so the values add: 1 + 2 gives 3, which equals
            // TEST_QUANTITY - 22.
            m1 += m2;

            Assert.IsTrue(((Quantity)m1.Quantity).Value == TEST_QUANTITY - 22);

            // A measurement without a quantity takes m2's value; adding into it leaves m2 at 2.
            Measurement total = new Measurement(p);
            total += m2;
            // After the first addition total holds 2, and the second addition gives 2 + 2 = 4.
            total += m2;

            Assert.AreEqual(4, ((Quantity)total.Quantity).Value);
            // m2 must still hold 2 after both additions, so adding must never change the quantity
            // of the right operand.
            Assert.AreEqual(2, ((Quantity)m2.Quantity).Value);
        }

        /// <summary>
        /// The ExpectedException attribute makes this test pass only when the operator throws
        /// NotImplementedException.
        /// </summary>
        [Test()]
        [ExpectedException(typeof(NotImplementedException))]
        public void TestSubtractOperator()
        {
            // -= calls the - operator on the empty and full measurements from SetUp. Reassigning
            // EmptyMeasurement has no effect on other tests because SetUp rebuilds it.
            EmptyMeasurement -= FullMeasurement;
        }

        [Test()]
        [ExpectedException(typeof(NotImplementedException))]
        public void TestMultiplicationOperator()
        {
            EmptyMeasurement *= FullMeasurement;
        }

        /// <summary>
        /// These private properties over the i_ fields give each fixture object one name, and SetUp
        /// assigns each of them.
        /// </summary>
        private Measurement EmptyMeasurement
        {
            get { return i_EmptyMeasurement; }
            set { i_EmptyMeasurement = value; }
        }

        private Measurement MeasurementWithPhenom
        {
            get { return i_MeasurementWithPhenom; }
            set { i_MeasurementWithPhenom = value; }
        }

        private Measurement MeasurementWithPhenomAndQuantity
        {
            get { return i_MeasurementWithPhenomAndQuantity; }
            set { i_MeasurementWithPhenomAndQuantity = value; }
        }

        private Measurement MeasurementWithPhenomandRange
        {
            get { return i_MeasurementWithPhenomandRange; }
            set { i_MeasurementWithPhenomandRange = value; }
        }

        private Measurement FullMeasurement
        {
            get { return i_FullMeasurement; }
            set { i_FullMeasurement = value; }
        }

        private Phenomenon TestPhenomenon
        {
            get { return i_testPhenomenon; }
            set { i_testPhenomenon = value; }
        }

        private DateRange TestDateRange
        {
            get { return i_TestDateRange; }
            set { i_TestDateRange = value; }
        }

        private Quantity TestQuantity
        {
            get { return i_TestQuantity; }
            set { i_TestQuantity = value; }
        }

        private Unit TestUnit
        {
            get { return i_TestUnit; }
            set { i_TestUnit = value; }
        }

        private const int TIMESTAMP_LENGTH = 8;
        /// <summary>
        /// The initializer must list exactly TIMESTAMP_LENGTH bytes, or the array creation does not
        /// compile.
        /// </summary>
        private byte[] TIMESTAMP = new byte[TIMESTAMP_LENGTH] { 1, 2, 3, 4, 5, 6, 7, 8 };
		private const string TEST_DESCRIPTION = "Unit of Measure";
        private const string TEST_NAME = "Test Phenomenon";
		private const string TEST_UNIT = "length";
		private const long TEST_OID = 0;
		/// <summary>
		/// This is the base for every quantity in the tests: 25 directly, and 1, 2 and 3 by
		/// subtraction in TestAddOperator.
		/// </summary>
		private const decimal TEST_QUANTITY = 25;
        private Measurement i_EmptyMeasurement;
        private Measurement i_MeasurementWithPhenom;
        private Measurement i_MeasurementWithPhenomandRange;
        private Measurement i_MeasurementWithPhenomAndQuantity;
        private Measurement i_FullMeasurement;
        private Phenomenon i_testPhenomenon;
        private Unit i_TestUnit;
        private DateRange i_TestDateRange;
        private Quantity i_TestQuantity;
	}
}
