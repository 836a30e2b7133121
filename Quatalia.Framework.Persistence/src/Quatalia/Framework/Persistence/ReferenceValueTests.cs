/*
 * Tests ReferenceValue through the TestReferenceValue subclass. SetUp rebuilds five fixtures
 * before every test, one per constructor: none, description only, OID only, OID with description,
 * and all three with a version. Tests check the defaults (NEW_OID, NEW_VERSION, empty
 * description), the setters, and the equality rules: Equals and GetHashCode depend on OID and
 * description but not on version, == stays false for distinct instances, and Equals with a long
 * compares against the OID. AsDictionaryEntry and ToString are checked last.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace Quatalia.Framework.Persistence {

	/// <summary>Unit tests for the ReferenceValue class.</summary>
	[TestFixture]
	public class ReferenceValueTests {

		#region Private Data Members

		private const string TEST_DESCRIPTION = "Description";
		private const long TEST_OID = 1;
		/// <summary>
		/// Instance field rather than const because arrays can't be constants; used by WithAll and
		/// TestProperties and checked through HasVersion.
		/// </summary>
		private byte[] TEST_VERSION = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
		private TestReferenceValue i_Empty;
		private TestReferenceValue i_WithAll;
		private TestReferenceValue i_WithDescription;
		private TestReferenceValue i_WithOidAndDescription;
		private TestReferenceValue i_WithOid;

		#endregion

		#region Private Properties

		private TestReferenceValue Empty {
			get { return i_Empty; }
			set { i_Empty = value; }
		}
		private TestReferenceValue WithOid {
			get { return i_WithOid; }
			set { i_WithOid = value; }
		}
		private TestReferenceValue WithOidAndDescription {
			get { return i_WithOidAndDescription; }
			set { i_WithOidAndDescription = value; }
		}
		private TestReferenceValue WithDescription {
			get { return i_WithDescription; }
			set { i_WithDescription = value; }
		}
		private TestReferenceValue WithAll {
			get { return i_WithAll; }
			set { i_WithAll = value; }
		}

		#endregion

		#region SetUp and TearDown

		/// <summary>SetUp method for this test suite.</summary>
		[SetUp]
		public void SetUpReferenceValueTests() {
			// Rebuilt before each test because TestProperties mutates Empty and
			// TestNullDescription mutates WithDescription; shared instances would leak those
			// changes.
			Empty = new TestReferenceValue();
			WithDescription = new TestReferenceValue(TEST_DESCRIPTION);
			WithOid = new TestReferenceValue(TEST_OID);
			WithOidAndDescription = new TestReferenceValue(TEST_OID, TEST_DESCRIPTION);
			WithAll = new TestReferenceValue(TEST_OID, TEST_DESCRIPTION, TEST_VERSION);
		}

		/// <summary>TearDown method for this test suite.</summary>
		[TearDown]
		public void TearDownReferenceValueTests() {
			// Do nothing for now.
		}

		#endregion

		#region Constructor tests

		/// <summary>Test the empty constructor.</summary>
		[Test]
		public void TestEmptyConstructor() {
			ReferenceValue referenceValue = Empty;
			Assert.AreEqual(PersistentModel.NEW_OID, referenceValue.Oid);
			// Version is checked through HasVersion rather than by reading Version directly.
			Assert.IsTrue(referenceValue.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(string.Empty, referenceValue.Description);
		}

		/// <summary>Test the constructor with a description.</summary>
		[Test]
		public void TestConstructorWithDescription() {
			ReferenceValue referenceValue = WithDescription;
			Assert.AreEqual(PersistentModel.NEW_OID, referenceValue.Oid);
			Assert.IsTrue(referenceValue.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(TEST_DESCRIPTION, referenceValue.Description);
		}

		/// <summary>Test the constructor with an OID.</summary>
		[Test]
		public void TestConstructorWithOid() {
			ReferenceValue referenceValue = WithOid;
			Assert.AreEqual(TEST_OID, referenceValue.Oid);
			Assert.IsTrue(referenceValue.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(string.Empty, referenceValue.Description);
		}

		/// <summary>Test the constructor with OID and description.</summary>
		[Test]
		public void TestConstructorWithOIDAndDescription() {
			ReferenceValue referenceValue = WithOidAndDescription;
			Assert.AreEqual(TEST_OID, referenceValue.Oid);
			Assert.IsTrue(referenceValue.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(TEST_DESCRIPTION, referenceValue.Description);
		}

		/// <summary>Test the set Constructor.</summary>
		[Test]
		public void TestFullConstructor() {
			ReferenceValue referenceValue = WithAll;
			Assert.AreEqual(TEST_OID, referenceValue.Oid);
			// The version given to the full constructor must be the one HasVersion accepts.
			Assert.IsTrue(referenceValue.HasVersion(TEST_VERSION));
			Assert.AreEqual(TEST_DESCRIPTION, referenceValue.Description);
		}

		#endregion

		#region Property tests

		/// <summary>Test the properties.</summary>
		[Test]
		public void TestProperties() {
			ReferenceValue referenceValue = Empty;
			Assert.AreEqual(PersistentModel.NEW_OID, referenceValue.Oid);
			Assert.IsTrue(referenceValue.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(string.Empty, referenceValue.Description);
			referenceValue.Oid = TEST_OID;
			// Each setter is checked by reading the value back, starting from the defaults just
			// verified.
			referenceValue.Version = TEST_VERSION;
			referenceValue.Description = TEST_DESCRIPTION;
			Assert.AreEqual(TEST_OID, referenceValue.Oid);
			Assert.IsTrue(referenceValue.HasVersion(TEST_VERSION));
			Assert.AreEqual(TEST_DESCRIPTION, referenceValue.Description);
		}

		/// <summary>Test the Description property set to null.</summary>
		[Test]
		public void TestNullDescription() {
			// Assigning null is expected to be normalized to an empty string.
			WithDescription.Description = null;
			Assert.IsNotNull(WithDescription.Description);
			Assert.AreEqual(string.Empty, WithDescription.Description);
		}

		#endregion

		#region Equality tests

		/// <summary>Test the Reference Value equality.</summary>
		[Test]
		public void TestEquality() {
			// A separate instance with the same OID and description as WithOidAndDescription, so
			// equality is tested across objects.
			TestReferenceValue referenceValue = new TestReferenceValue(TEST_OID, TEST_DESCRIPTION);
			Assert.AreEqual(referenceValue, referenceValue);
			Assert.AreSame(referenceValue, referenceValue);

			// Same OID and Description.
			Assert.AreEqual(referenceValue.GetHashCode(), WithOidAndDescription.GetHashCode());
			// Equal hash codes and Equals give true, but == is expected to be false, so ==
			// compares references here.
			Assert.AreEqual(WithOidAndDescription, referenceValue);
			Assert.IsFalse(WithOidAndDescription == referenceValue);

			// WithAll carries a version and still equals this instance with the same hash, so the
			// version plays no part in equality.
			Assert.AreEqual(referenceValue.GetHashCode(), WithAll.GetHashCode());
			Assert.AreEqual(WithAll, referenceValue);
			Assert.IsFalse(WithAll == referenceValue);

			// Same OID but different Description
			Assert.IsFalse(referenceValue.GetHashCode() == WithOid.GetHashCode());
			Assert.IsFalse(referenceValue.Equals((ReferenceValue)WithOid));
			Assert.IsFalse(WithOid == referenceValue);

			// Same Description but different OID
			Assert.IsFalse(referenceValue.GetHashCode() == WithDescription.GetHashCode());
			Assert.IsFalse(referenceValue.Equals((ReferenceValue)WithDescription));
			Assert.IsFalse(WithDescription == referenceValue);
		}

		/// <summary>Test the equality between Reference Values and long.</summary>
		[Test]
		public void TestEqualityWithLong() {
			// Equals with a long compares the OID: fixtures built with OID 1 match, while Empty
			// and WithDescription keep NEW_OID and don't.
			Assert.IsTrue(WithOid.Equals(TEST_OID));
			Assert.IsTrue(WithOidAndDescription.Equals(TEST_OID));
			Assert.IsTrue(WithAll.Equals(TEST_OID));
			Assert.IsFalse(Empty.Equals(TEST_OID));
			Assert.IsFalse(WithDescription.Equals(TEST_OID));
		}

		/// <summary>Test the Equality with a foregn object.</summary>
		[Test]
		public void TestEqualityWithForegnObject() {
			Assert.IsFalse(Empty.Equals(new object()));
			// A string equal to the description is still not equal; only values handled by Equals
			// count.
			Assert.IsFalse(WithDescription.Equals(TEST_DESCRIPTION));
		}

		/// <summary>Test the Equality with null.</summary>
		[Test]
		public void TestEqualityWithNull() {
			// Equals with null returns false rather than throwing.
			Assert.IsFalse(Empty.Equals(null));
		}

		#endregion

		#region Helper method tests

		/// <summary>Test as dictionary entry.</summary>
		[Test]
		public void TestAsDictionaryEntry() {
			// Key is the OID and Value the description, e.g. 1 and "Description" for this fixture.
			DictionaryEntry dictionaryEntry = WithOidAndDescription.AsDictionaryEntry;
			Assert.AreEqual(WithOidAndDescription.Oid, dictionaryEntry.Key);
			Assert.AreEqual(WithOidAndDescription.Description, dictionaryEntry.Value);
		}

		/// <summary>Test ToString.</summary>
		[Test]
		public void TestToString() {
			// ToString returns the description alone, so an OID without a description gives an
			// empty string.
			Assert.AreEqual(string.Empty, Empty.ToString());
			Assert.AreEqual(string.Empty, WithOid.ToString());
			Assert.AreEqual(WithOid.Description, WithOid.ToString());
			Assert.AreEqual(WithDescription.Description, WithDescription.ToString());
			Assert.AreEqual(WithOidAndDescription.Description, WithOidAndDescription.ToString());
			Assert.AreEqual(WithAll.Description, WithAll.ToString());
		}

		#endregion
	}

}
