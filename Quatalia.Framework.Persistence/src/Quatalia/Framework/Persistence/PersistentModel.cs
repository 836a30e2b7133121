using System;
using Quatalia.Framework.Domain;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// A model that is stored: it carries its persistent identifier (Oid) and the row version
	/// used for optimistic concurrency.
	/// </summary>
	[Serializable]
	public class PersistentModel : Model, IPersistentModel
	{
		#region Constants
		/// <summary>
		/// The identifier of an object that has not been saved.
		/// </summary>
		public const long NEW_OID = 0;
		/// <summary>
		/// The version of an object that has not been saved; new objects share this instance.
		/// </summary>
		public static readonly byte[] NEW_VERSION = new byte[8];
		#endregion

		#region Member Variables
		private long i_Oid;
		private byte[] i_Version;
		#endregion

		#region Constructors
		public PersistentModel() : this(NEW_OID)
		{
		}

		public PersistentModel(long oid) : this(oid, NEW_VERSION)
		{
		}

		public PersistentModel(long oid, byte[] version)
		{
			Oid = oid;
			Version = version;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The persistent object identifier.
		/// </summary>
		public long Oid
		{
			get { return i_Oid; }
			set { i_Oid = value; }
		}

		/// <summary>
		/// The stored row version.
		/// </summary>
		public byte[] Version
		{
			get { return i_Version; }
			set { i_Version = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// True once the object has an identifier other than NEW_OID.
		/// </summary>
		public bool HasBeenSaved()
		{
			return Oid != NEW_OID;
		}

		public bool HasNotBeenSaved()
		{
			return !HasBeenSaved();
		}

		/// <summary>
		/// Compares the given bytes with the stored Version; null never matches.
		/// </summary>
		public bool HasVersion(byte[] version)
		{
			if (version == null || Version == null || version.Length != Version.Length)
			{
				return false;
			}
			for (int i = 0; i < version.Length; i++)
			{
				if (version[i] != Version[i])
				{
					return false;
				}
			}
			return true;
		}
		#endregion
	}
}
