/*
 * Checks OrganizationalUnitType, a ReferenceValue that carries an OID, a version byte array and a
 * description. Before each test, SetUp builds a fresh Region with the new-object OID and version
 * and a Division with OID 1 and TEST_TIMESTAMP, and TearDown drops both, so a test that mutates
 * Region does not affect the next one. The equality tests show that equality follows the
 * description and the concrete type, not the OID or version. The hash code is expected to be that
 * of the lower-cased description.
 */
using System;
using NUnit.Framework;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties {
	[TestFixture]
	public class OrganizationalUnitTypeTests {
		/// <summary>
		/// These are the version bytes passed to the three-argument constructor and later checked
		/// with HasVersion.
		/// </summary>
		private byte[] TEST_TIMESTAMP = { 1, 2, 3, 4, 5, 6, 7, 8 };
		private const Int64 TEST_TYPE_OID = (Int64)1;

		private OrganizationalUnitType i_DivisionWithOid;
		private OrganizationalUnitType i_Region;

		[SetUp]
		public void SetUpOrganizationalUnitTypeTests() {
			Region = new OrganizationalUnitType("Region");
			DivisionWithOid = new OrganizationalUnitType(TEST_TYPE_OID, TEST_TIMESTAMP, "Division");
		}

		[TearDown]
		public void TearDownOrganizationalUnitTypeTests() {
			Region = null;
			DivisionWithOid = null;
		}

		[Test]
		public void TestConstructors() {

			OrganizationalUnitType type = Region;

			// Both sides are cast to Decimal so the numeric values are compared regardless of the
			// integral types of NEW_OID and Oid.
			Assert.AreEqual((Decimal)PersistentModel.NEW_OID, (Decimal)type.Oid);
			Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual("Region", type.Description);

			type = DivisionWithOid;

			Assert.AreEqual(TEST_TYPE_OID, type.Oid);
			Assert.IsTrue(type.HasVersion(TEST_TIMESTAMP));
			Assert.AreEqual("Division", type.Description);
		}

		[Test]
		public void TestProperties() {

			OrganizationalUnitType type = Region;

			Assert.AreEqual((Decimal)PersistentModel.NEW_OID, (Decimal)type.Oid);
			Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual("Region", type.Description);

			// OID, version and description are all settable after construction, and each new value
			// must read back unchanged.
			type.Oid = TEST_TYPE_OID;
			type.Version = TEST_TIMESTAMP;
			type.Description = "Division";

			Assert.AreEqual(TEST_TYPE_OID, type.Oid);
			Assert.IsTrue(type.HasVersion(TEST_TIMESTAMP));
			Assert.AreEqual("Division", type.Description);
		}

		[Test]
		public void TestNullDescriptionProperty() {

			OrganizationalUnitType type = Region;

			Assert.AreEqual((Decimal)PersistentModel.NEW_OID, (Decimal)type.Oid);
			Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual("Region", type.Description);

			// Setting Description to null must read back as String.Empty, and the OID and version
			// must be left untouched.
			type.Description = null;

			Assert.AreEqual((Decimal)PersistentModel.NEW_OID, (Decimal)type.Oid);
			Assert.IsTrue(type.HasVersion(PersistentModel.NEW_VERSION));
			Assert.IsNotNull(type.Description);
			Assert.AreEqual(String.Empty, type.Description);
		}

		[Test]
		public void TestEquality() {

			Assert.AreEqual(Region, Region);
			Assert.AreSame(Region, Region);

			Assert.AreEqual(DivisionWithOid, DivisionWithOid);
			Assert.AreSame(DivisionWithOid, DivisionWithOid);

			Assert.IsFalse(Region.Equals(DivisionWithOid));
			Assert.IsFalse(DivisionWithOid.Equals(Region));

			// This instance has Division's OID and version but Region's description, and it equals
			// Region but not Division, so OID and version play no part in equality.
			OrganizationalUnitType type = new OrganizationalUnitType(TEST_TYPE_OID, TEST_TIMESTAMP, Region.Description);

			Assert.AreEqual(Region, type);
			Assert.IsFalse(type.Equals(DivisionWithOid));
			Assert.IsFalse(DivisionWithOid.Equals(type));
		}

		[Test]
		public void TestEqualityWithReferenceValue() {

			// TestReferenceValue is another ReferenceValue type. Even with Region's OID and
			// description it must not equal Region, so Equals also checks the type.
			ReferenceValue type = new TestReferenceValue(TEST_TYPE_OID, Region.Description);
			ReferenceValue departure = new TestReferenceValue(DivisionWithOid.Description);
			ReferenceValue foriegn = new OrganizationalUnitType(TEST_TYPE_OID, TEST_TIMESTAMP, Region.Description); ;
			ReferenceValue disjoint = new OrganizationalUnitType(DivisionWithOid.Description);
			ReferenceValue narrower = new OrganizationalUnitType(Region.Description);
			ReferenceValue clone = new OrganizationalUnitType(DivisionWithOid.Oid, DivisionWithOid.Version, DivisionWithOid.Description);

			Assert.IsFalse(Region.Equals(type));
			Assert.IsFalse(DivisionWithOid.Equals(departure));

			// Instances declared as ReferenceValue but built as OrganizationalUnitType match by
			// description alone, whatever OID or version they carry.
			Assert.IsTrue(Region.Equals(foriegn));
			Assert.IsTrue(DivisionWithOid.Equals(disjoint));

			Assert.IsTrue(Region.Equals(narrower));
			Assert.IsTrue(DivisionWithOid.Equals(clone));
		}

		[Test]
		public void TestEqualityWithForeignObjects() {

			string eventType = Region.Description;
			string departure = DivisionWithOid.Description;

			Assert.IsFalse(Region.Equals(eventType));
			Assert.IsFalse(DivisionWithOid.Equals(departure));
		}

		[Test]
		public void TestEqualityWithNull() {

			OrganizationalUnitType eventType = null;
			ReferenceValue narrowType = null;
			object foriegn = null;

			// Null is passed as OrganizationalUnitType, ReferenceValue and object, so every Equals
			// overload the compiler can pick must return false.
			Assert.IsFalse(Region.Equals(eventType));
			Assert.IsFalse(DivisionWithOid.Equals(eventType));

			Assert.IsFalse(Region.Equals(narrowType));
			Assert.IsFalse(DivisionWithOid.Equals(narrowType));

			Assert.IsFalse(Region.Equals(foriegn));
			Assert.IsFalse(DivisionWithOid.Equals(foriegn));

			Assert.IsFalse(Region.Equals((OrganizationalUnitType)null));
			Assert.IsFalse(DivisionWithOid.Equals((OrganizationalUnitType)null));
		}

		[Test]
		public void TestEqualityWithNullDescription() {

			// The two-argument constructor is given a null description, and the result must
			// compare unequal to Region without the test failing on an exception.
			OrganizationalUnitType type = new OrganizationalUnitType(TEST_TYPE_OID, null);

			Assert.IsFalse(Region.Equals(type));
		}

		[Test]
		public void TestHasCode() {
			// The hash is taken from the lower-cased description, so descriptions that differ only
			// in letter case hash alike.
			Assert.AreEqual("Region".ToLower().GetHashCode(), Region.GetHashCode());
		}

		private OrganizationalUnitType Region {
			get { return i_Region; }
			set { i_Region = value; }
		}

		private OrganizationalUnitType DivisionWithOid {
			get { return i_DivisionWithOid; }
			set { i_DivisionWithOid = value; }
		}
	}
}
