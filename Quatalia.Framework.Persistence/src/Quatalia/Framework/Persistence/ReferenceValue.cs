using System;
using System.Collections;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// A stored value of a lookup list: an identifier and a description. Two values are equal
	/// when both their Oid and Description match; compared with a long, when the Oid matches.
	/// </summary>
	[Serializable]
	public abstract class ReferenceValue : PersistentModel
	{
		#region Member Variables
		private string i_Description = string.Empty;
		private bool i_IsActive = true;
		#endregion

		#region Constructors
		protected ReferenceValue(long oid, string description, byte[] version) : base(oid, version)
		{
			Description = description;
		}

		protected ReferenceValue(long oid, string description) : this(oid, description, NEW_VERSION)
		{
		}

		protected ReferenceValue(string description) : this(NEW_OID, description)
		{
		}

		protected ReferenceValue(long oid) : this(oid, string.Empty)
		{
		}

		[Obsolete("Required for serialization but should not be directly used by consumers.")]
		protected ReferenceValue() : this(NEW_OID, string.Empty)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// The description; null is stored as an empty string.
		/// </summary>
		public string Description
		{
			get { return i_Description; }
			set { i_Description = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// Whether the value is still offered; the reference-value broker separates active and
		/// inactive values by it.
		/// </summary>
		public bool IsActive
		{
			get { return i_IsActive; }
			set { i_IsActive = value; }
		}

		/// <summary>
		/// The value as an entry of a lookup list: the Oid as key, the Description as value.
		/// </summary>
		public DictionaryEntry AsDictionaryEntry
		{
			get { return new DictionaryEntry(Oid, Description); }
		}
		#endregion

		#region Methods
		public override bool Equals(object obj)
		{
			if (obj is long)
			{
				return Oid == (long)obj;
			}
			return Equals(obj as ReferenceValue);
		}

		public virtual bool Equals(ReferenceValue other)
		{
			return other != null && Oid == other.Oid && Description == other.Description;
		}

		public override int GetHashCode()
		{
			return Oid.GetHashCode() ^ Description.GetHashCode();
		}

		/// <summary>
		/// Returns the Description.
		/// </summary>
		public override string ToString()
		{
			return Description;
		}
		#endregion
	}
}
