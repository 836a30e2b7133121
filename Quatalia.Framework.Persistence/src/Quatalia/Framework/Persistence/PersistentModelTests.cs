/*
 * NUnit fixture for PersistentModel's three constructors and its Oid and version behaviour. Before
 * every test, SetUp rebuilds three models: one with no arguments, one with only an Oid, and one
 * with an Oid and a version. Tests therefore never see each other's changes. Versions are byte
 * arrays and are checked through HasVersion.
 */
using NUnit.Framework;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Summary description for PersistentModelTests.
	/// </summary>
	[TestFixture]
	public class PersistentModelTests
	{
		#region Constants
		const long  OID                       = 10;
		const int   TIMESTAMP_LENGTH          = 8;
		/// <summary>
		/// A fresh eight-byte array, the version that models built without one are expected to
		/// report.
		/// </summary>
		private byte[] NEW_TIMESTAMP          = new byte[TIMESTAMP_LENGTH];
		/// <summary>
		/// A distinct eight-byte version given only to the fully constructed model.
		/// </summary>
		private byte[] TIMESTAMP              = {1,2,3,4,5,6,7,8};
		const string       MSG_INVALID_TIMESTAMP  = "Timestamp comparisons failed.  Expected {0} but found {1}.";
		#endregion

		#region Fields
		private PersistentModel i_Empty;
		private PersistentModel i_WithOID;
		private PersistentModel i_WithAll;
		#endregion

		#region Initialization and Cleanup
		[SetUp]
		public void Initialize()
		{
			Empty = new PersistentModel();
			WithOID = new PersistentModel(OID);
			WithAll = new PersistentModel(OID,TIMESTAMP);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Tests that the objects are constructed properly.
		/// </summary>
		[Test]
		public void TestConstructors()
		{
			// Without an id, the model is expected to carry PersistentModel.NEW_OID.
			Assert.AreEqual(PersistentModel.NEW_OID,Empty.Oid);
			Assert.AreEqual(true,Empty.HasVersion(NEW_TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,Empty.Version));

			Assert.AreEqual(OID,WithOID.Oid);
			Assert.AreEqual(true,WithOID.HasVersion(NEW_TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,WithOID.Version));

			Assert.AreEqual(OID,WithAll.Oid);
			Assert.AreEqual(true,WithAll.HasVersion(TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,WithAll.Version));
		}
		#endregion

		#region Properties
		/// <summary>
		/// Repeats the constructor checks through the same public properties.
		/// </summary>
		[Test]
		public void TestProperties()
		{
			Assert.AreEqual(PersistentModel.NEW_OID,Empty.Oid);
			Assert.AreEqual(true,Empty.HasVersion(NEW_TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,Empty.Version));

			Assert.AreEqual(OID,WithOID.Oid);
			Assert.AreEqual(true,WithOID.HasVersion(NEW_TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,WithOID.Version));

			Assert.AreEqual(OID,WithAll.Oid);
			Assert.AreEqual(true,WithAll.HasVersion(TIMESTAMP),
				string.Format(MSG_INVALID_TIMESTAMP,NEW_TIMESTAMP,WithAll.Version));
		}

		[Test]
		public void TestTimestampEquality()
		{
			// HasVersion must return false, without throwing, both for a different version and for
			// null.
			Assert.IsFalse(WithAll.HasVersion(NEW_TIMESTAMP));
			Assert.IsFalse(WithAll.HasVersion(null));
		}

		/// <summary>
		/// Public wrappers over the fields that SetUp fills in; they add no logic.
		/// </summary>
		public PersistentModel Empty
		{
			set{i_Empty = value;}
			get{return i_Empty;}
		}

		public PersistentModel WithOID
		{
			set{i_WithOID = value;}
			get{return i_WithOID;}
		}

		public PersistentModel WithAll
		{
			set{i_WithAll = value;}
			get{return i_WithAll;}
		}

		#endregion
	}
}
