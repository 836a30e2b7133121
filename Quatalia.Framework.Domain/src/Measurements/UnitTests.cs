/*
 * Exercises Unit's inherited persistence behaviour through the private subclass TestUnit. SetUp
 * rebuilds three instances before every test: one from the parameterless constructor, one with
 * only a description, and one with oid, description and version. Tests reach them through private
 * properties, so a test that mutates one, such as TestProperties or TestNullDescription, cannot
 * affect another. The assertions cover default values, value equality versus reference identity,
 * comparisons with null and foreign objects, the dictionary-entry view and ToString.
 */
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Measurements
{
    [TestFixture()]
    public class UnitTests
    {
        #region Fields

        private const long TEST_OID = 10;
        /// <summary>
        /// Arrays cannot be const, so this is an instance field. The same array is passed to the
        /// full constructor and assigned in TestProperties, and HasVersion is expected to report a
        /// match against it.
        /// </summary>
        private byte[] TIMESTAMP = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        private const int TIMESTAMP_LENGTH = 8;
        private const string TEST_DESCRIPTION = "Unit of Measure";

        private TestUnit i_EmptyUnit;
        private TestUnit i_UnitOnly;
        private TestUnit i_FullUnit;

        #endregion

        #region Framework

        [SetUp]
        public void SetupUnitTests()
        {
            // Rebuilt before each test so that changes made by one test never leak into the next.
            EmptyUnit = new TestUnit();
            UnitOnly = new TestUnit(TEST_DESCRIPTION);
            FullUnit = new TestUnit(TEST_OID, TEST_DESCRIPTION, TIMESTAMP);
        }


        [TearDown]
        public void TearDownUnitTests()
        {
        }
        #endregion

        #region Tests

        [Test]
        public void TestEmptyConstructor()
        {
            Unit unit = EmptyUnit;
            // A unit built with no arguments is expected to carry the NEW_OID and NEW_VERSION
            // markers and an empty description rather than null.
            Assert.AreEqual(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, unit.Oid);
            Assert.IsTrue(unit.HasVersion(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION));
            Assert.AreEqual(string.Empty, unit.Description);
        }

        [Test]
        public void TestConstructorWithDescription()
        {
            Unit unit = UnitOnly;
            Assert.AreEqual(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, unit.Oid);
            Assert.IsTrue(unit.HasVersion(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, unit.Description);
        }

        [Test]
        public void TestFullConstructor()
        {
            Unit unit = FullUnit;
            Assert.AreEqual(TEST_OID, unit.Oid);
            // The version is a byte array, so it is checked with HasVersion instead of AreEqual on
            // the arrays.
            Assert.IsTrue(unit.HasVersion(TIMESTAMP));
            Assert.AreEqual(TEST_DESCRIPTION, unit.Description);
        }

        [Test]
        public void TestProperties()
        {
            Unit unit = EmptyUnit;
            Assert.AreEqual(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, unit.Oid);
            Assert.IsTrue(unit.HasVersion(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION));
            Assert.AreEqual(string.Empty, unit.Description);

            // Starting from the empty unit, each setter is then checked to read back exactly what
            // was assigned.
            unit.Oid = TEST_OID;
            unit.Version = TIMESTAMP;
            unit.Description = TEST_DESCRIPTION;

            Assert.AreEqual(TEST_OID, unit.Oid);
            Assert.IsTrue(unit.HasVersion(TIMESTAMP));
            Assert.AreEqual(TEST_DESCRIPTION, unit.Description);
        }

        [Test]
        public void TestNullDescription()
        {
            // Assigning null is expected to be normalised, so the getter returns string.Empty and
            // callers never see null.
            UnitOnly.Description = null;
            Assert.IsNotNull(UnitOnly.Description);
            Assert.AreEqual(string.Empty, UnitOnly.Description);
        }

        [Test]
        public void TestEquality()
        {
            // Same type, opposite initial state
            TestUnit nativeEqualUnit = new TestUnit(TEST_OID, TEST_DESCRIPTION, TIMESTAMP);

            // Equal to self
            Assert.AreEqual(nativeEqualUnit, nativeEqualUnit);
            Assert.AreSame(nativeEqualUnit, nativeEqualUnit);

            // Type: Full(FullUnit)
            // Reference: Full(FullUnit)
            Assert.AreEqual(nativeEqualUnit.GetHashCode(), FullUnit.GetHashCode());
            // Equals compares by value, so two separately built units with the same oid,
            // description and version are equal and hash alike.
            Assert.AreEqual(FullUnit, nativeEqualUnit);
            // == is still expected to be false for these two distinct instances, so it reports
            // identity rather than value equality.
            Assert.IsFalse(FullUnit == nativeEqualUnit);

            // Type: DescriptionOnly
            // Reference: Full
            Assert.AreEqual(nativeEqualUnit.Description.GetHashCode(), UnitOnly.Description.GetHashCode());
            // Matching descriptions alone do not make two units the same: UnitOnly keeps NEW_OID
            // while nativeEqualUnit has TEST_OID.
            Assert.IsFalse(UnitOnly == nativeEqualUnit);
        }

        [Test]
        public void TestEqualityWithLong()
        {
            Assert.IsTrue(FullUnit.Oid.Equals(TEST_OID));
        }

        [Test]
        public void TestEqualityWithForegnObject()
        {
            Assert.IsFalse(EmptyUnit.Equals(new object()));
            // A plain string holding the same description is not equal to the unit that carries
            // it.
            Assert.IsFalse(UnitOnly.Equals(TEST_DESCRIPTION));
        }

        [Test]
        public void TestEqualityWithNull()
        {
            // The cast picks the ReferenceValue overload of Equals at compile time instead of
            // Equals(object).
            Assert.IsFalse(EmptyUnit.Equals((Quatalia.Framework.Persistence.ReferenceValue)null));
        }

        [Test]
        public void TestAsDictionaryEntry()
        {
            // The entry is keyed by Oid, with Description as its value.
            System.Collections.DictionaryEntry actualEntry = FullUnit.AsDictionaryEntry;
            Assert.AreEqual(FullUnit.Oid, actualEntry.Key);
            Assert.AreEqual(FullUnit.Description, actualEntry.Value);
        }

        [Test]
        public void TestToString()
        {
            // ToString returns the description, which is empty for a unit built with no arguments.
            Assert.AreEqual(string.Empty, EmptyUnit.ToString());
            Assert.AreEqual(UnitOnly.Description, UnitOnly.ToString());
            Assert.AreEqual(FullUnit.Description, FullUnit.ToString());
        }
        #endregion

        #region Properties

        private TestUnit EmptyUnit
        {
            get { return i_EmptyUnit; }
            set { i_EmptyUnit = value; }
        }

        private TestUnit FullUnit
        {
            get { return i_FullUnit; }
            set { i_FullUnit = value; }
        }

        private TestUnit UnitOnly
        {
            get { return i_UnitOnly; }
            set { i_UnitOnly = value; }
        }
        #endregion

        #region Classes

        /// <summary>
        /// Forwards each constructor unchanged to Unit, so the fixture builds its instances through
        /// a subclass.
        /// </summary>
        class TestUnit : Unit
        {
            #region Construction
            public TestUnit()
                : base()
            {   // Nothing to do.
            }
            public TestUnit(string unit)
                : base(unit)
            {
                // Nothing to do.
            }
            public TestUnit(long oid, string unit, byte[] version)
                : base(oid, unit, version)
            {
                // Nothing to do.
            }
            #endregion
        }
        #endregion
    }
}
