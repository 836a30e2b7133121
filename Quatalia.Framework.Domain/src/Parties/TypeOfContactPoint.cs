using System;
using System.Collections;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// Kinds of contact point ("Home", "Work", ...) kept in a static registry keyed by
	/// description, as Kinship does. The constants below are registered when the class is first
	/// used; With registers any other description it is given.
	/// </summary>
	[Serializable]
	public class TypeOfContactPoint : ReferenceValue
	{
		#region Constants
		public const string OTHER = "Other";
		public const string HOME = "Home";
		public const string WORK = "Work";
		public const string BUSINESS = "Business";
		public const string PHONE = "Phone";
		public const string CELL_PHONE = "Cell Phone";
		public const string PAGER_PHONE = "Pager";
		public const string FAX_PHONE = "Fax";
		#endregion

		#region Class Variables
		/// <summary>
		/// Maps a description to its registered type; case matters.
		/// </summary>
		private static Hashtable c_KnownTypes = null;
		#endregion

		#region Class Methods
		/// <summary>
		/// Returns a copy of the registered type with the description, registering it first
		/// when it is unknown.
		/// </summary>
		public static TypeOfContactPoint With(string description)
		{
			return Register(description);
		}

		private static TypeOfContactPoint Register(string description)
		{
			if (description == null)
			{
				return new TypeOfContactPoint();
			}
			lock (c_KnownTypes.SyncRoot)
			{
				TypeOfContactPoint type = c_KnownTypes[description] as TypeOfContactPoint;
				if (type == null)
				{
					// The oid is the registry size plus one, so the constants keep their order.
					type = new TypeOfContactPoint(c_KnownTypes.Count + 1, description);
					c_KnownTypes[description] = type;
				}
				return type.Clone() as TypeOfContactPoint;
			}
		}
		#endregion

		#region Constructors
		public TypeOfContactPoint(long oid, string description, byte[] version)
			: base(oid, description, version)
		{
		}

		public TypeOfContactPoint(long oid, string description)
			: base(oid, description)
		{
		}

		public TypeOfContactPoint(string description)
			: base(description)
		{
		}

		[Obsolete("Required for serialization but should not be directly used by consumers.")]
		public TypeOfContactPoint()
			: base()
		{
		}

		static TypeOfContactPoint()
		{
			c_KnownTypes = new Hashtable();

			Register(OTHER);
			Register(HOME);
			Register(WORK);
			Register(BUSINESS);
			Register(PHONE);
			Register(CELL_PHONE);
			Register(PAGER_PHONE);
			Register(FAX_PHONE);
		}
		#endregion
	}
}
