using System;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// What an observation observes or a measurement measures: a reference value with a name.
	/// Two phenomena are equal when their Oid, Description and Name are.
	/// </summary>
	[Serializable]
	public class Phenomenon : ReferenceValue
	{
		#region Instance Variables
		private string i_Name = string.Empty;
		#endregion

		#region Constructors
		public Phenomenon() : this(NEW_OID, NEW_VERSION, string.Empty, string.Empty)
		{
		}

		public Phenomenon(string name, string description) : this(NEW_OID, NEW_VERSION, name, description)
		{
		}

		public Phenomenon(long oid, byte[] version, string name, string description)
			: base(oid, description, version)
		{
			Name = name;
		}
		#endregion

		#region Properties
		public string Name
		{
			get { return i_Name; }
			set { i_Name = value; }
		}
		#endregion

		#region Methods
		public override bool Equals(ReferenceValue other)
		{
			Phenomenon phenomenon = other as Phenomenon;
			return base.Equals(other) && (phenomenon != null) && (Name == phenomenon.Name);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (Name == null ? 0 : Name.GetHashCode());
		}
		#endregion
	}
}
