/*
 * NUnit tests that fix how RelationshipType builds, stores, compares and renders its OID, version
 * and description. SetUp builds four fresh instances before each test, one per constructor, and
 * the tests reach them through private properties, so a change made by one test, such as a null
 * description, never reaches another. An instance given no OID or version must report
 * PersistentModel.NEW_OID and NEW_VERSION.
 */
using System;
using System.Collections;
using NUnit.Framework;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
    [TestFixture]
    public class RelationshipTypeTests
    {
        /// <summary>
        /// Shared inputs: one OID, one description and an eight-byte version, so the constructor
        /// variants differ only in which of these they receive.
        /// </summary>
        private const string TEST_DESCRIPTION = "Relationship Type Description";
        private const long TEST_OID = 1;
        private byte[] TEST_VERSION = new byte[] {1, 2, 3, 4, 5, 6, 7, 8};

        private RelationshipType i_WithAll;
        private RelationshipType i_WithDescription;
        private RelationshipType i_WithOidAndDescription;
        private RelationshipType i_Empty;

        [SetUp]
        public void SetUpRelationshipTypeTests()
        {
            Empty = new RelationshipType();
            WithDescription = new RelationshipType(TEST_DESCRIPTION);
            WithOidAndDescription = new RelationshipType(TEST_OID, TEST_DESCRIPTION);
            WithAll = new RelationshipType(TEST_OID, TEST_DESCRIPTION, TEST_VERSION);
        }

        [TearDown]
        public void TearDownRelationshipTypeTests()
        {
        }

        [Test]
        public void TestEmptyConstructor()
        {
            RelationshipType type = Empty;

            // Both sides are cast to decimal so the values are compared as one type; the empty
            // instance must carry NEW_OID, NEW_VERSION and an empty, not null, description.
            Assert.AreEqual((decimal) PersistentModel.NEW_OID, (decimal) type.Oid);
            Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(string.Empty, type.Description);
        }

        [Test]
        public void TestConstructorWithDescription()
        {
            RelationshipType type = WithDescription;

            Assert.AreEqual(PersistentModel.NEW_OID, type.Oid);
            Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, type.Description);
        }

        [Test]
        public void TestConstructorWithOIDAndDescription()
        {
            RelationshipType type = WithOidAndDescription;

            Assert.AreEqual((decimal) TEST_OID, (decimal) type.Oid);
            Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, type.Description);
        }

        [Test]
        public void TestFullConstructor()
        {
            RelationshipType type = WithAll;

            Assert.AreEqual((decimal) TEST_OID, (decimal) type.Oid);
            // HasVersion is checked against the same array passed to the constructor, so the full
            // constructor must keep the supplied version instead of NEW_VERSION.
            Assert.IsTrue(type.HasVersion(TEST_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, type.Description);
        }

        [Test]
        public void TestProperties()
        {
            RelationshipType type = Empty;

            // Constructor Test.
            Assert.AreEqual(PersistentModel.NEW_OID, type.Oid);
            Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(string.Empty, type.Description);

            // Set Properties.
            type.Oid = TEST_OID;
            // Each property has a public setter; after these three assignments the empty instance
            // must match what the full constructor produces.
            type.Version = TEST_VERSION;
            type.Description = TEST_DESCRIPTION;

            // Test Assignment.
            Assert.AreEqual((decimal) TEST_OID, (decimal) type.Oid);
            Assert.IsTrue(type.HasVersion(TEST_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, type.Description);
        }

        [Test]
        public void TestNullDescription()
        {
            // The Description setter must turn null into an empty string, the same value the empty
            // constructor gives.
            WithDescription.Description = null;

            Assert.IsNotNull(WithDescription.Description);
            Assert.AreEqual(string.Empty, WithDescription.Description);
        }

        [Test]
        public void TestEquality()
        {
            // A separate instance with the same OID and description as WithOidAndDescription,
            // showing that equality is by value.
            RelationshipType type = new RelationshipType(TEST_OID, TEST_DESCRIPTION);

            Assert.AreEqual(type, type); // must pass 
            Assert.AreSame(type, type); // must pass
            Assert.AreEqual(type.GetHashCode(), WithOidAndDescription.GetHashCode());
            Assert.AreEqual(WithOidAndDescription, type);
            // The cast to object forces a reference comparison, so the two are distinct objects
            // even though Equals and the hash codes agree.
            Assert.IsFalse((object) WithOidAndDescription == type);

            // WithAll differs from type only in its version, so the version takes no part in
            // equality or in the hash code.
            Assert.AreEqual(type.GetHashCode(), WithAll.GetHashCode());
            Assert.AreEqual(WithAll, type);
            Assert.IsFalse((object) WithAll == type);

            // WithDescription has the same description but NEW_OID, so a different OID alone must
            // change both the hash code and the result of Equals.
            Assert.IsFalse(type.GetHashCode() == WithDescription.GetHashCode());
            Assert.IsFalse(type.Equals((ReferenceValue) WithDescription));
            Assert.IsFalse((object) WithDescription == type);
        }

        [Test]
        public void TestEqualityWithLong()
        {
            // Equals also accepts a long and compares it with the OID: true for the two instances
            // built with TEST_OID, false for the two left at NEW_OID.
            Assert.IsTrue(WithOidAndDescription.Equals(TEST_OID));
            Assert.IsTrue(WithAll.Equals(TEST_OID));
            Assert.IsFalse(Empty.Equals(TEST_OID));
            Assert.IsFalse(WithDescription.Equals(TEST_OID));
        }

        [Test]
        public void TestEqualityWithForegnObject()
        {
            // Objects of another type, even a string equal to the description, must not compare
            // equal.
            Assert.IsFalse(Empty.Equals(new object()));
            Assert.IsFalse(WithDescription.Equals((object) TEST_DESCRIPTION));
        }

        [Test]
        public void TestEqualityWithNull()
        {
            // Comparing with a null ReferenceValue must return false rather than throw.
            Assert.IsFalse(Empty.Equals((ReferenceValue) null));
        }

        [Test]
        public void TestAsDictionaryEntry()
        {
            // The entry pairs the OID as key with the description as value.
            DictionaryEntry entry = WithOidAndDescription.AsDictionaryEntry;

            Assert.AreEqual(WithOidAndDescription.Oid, entry.Key);
            Assert.AreEqual(WithOidAndDescription.Description, entry.Value);
        }

        [Test]
        public void TestToString()
        {
            // ToString returns only the description, so the empty instance renders as an empty
            // string whatever its OID.
            Assert.AreEqual(string.Empty, Empty.ToString());
            Assert.AreEqual(WithDescription.Description, WithDescription.ToString());
            Assert.AreEqual(WithOidAndDescription.Description, WithOidAndDescription.ToString());
            Assert.AreEqual(WithAll.Description, WithAll.ToString());
        }

        private RelationshipType Empty
        {
            get { return i_Empty; }
            set { i_Empty = value; }
        }

        private RelationshipType WithOidAndDescription
        {
            get { return i_WithOidAndDescription; }
            set { i_WithOidAndDescription = value; }
        }

        private RelationshipType WithDescription
        {
            get { return i_WithDescription; }
            set { i_WithDescription = value; }
        }

        private RelationshipType WithAll
        {
            get { return i_WithAll; }
            set { i_WithAll = value; }
        }
    }
}
