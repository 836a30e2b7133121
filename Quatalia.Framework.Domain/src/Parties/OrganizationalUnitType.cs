using System;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// The type of an organizational unit ("Region", "Market", "Facility", ...). Two types are
	/// equal when their descriptions match, ignoring case; oid and version take no part.
	/// </summary>
	[Serializable]
	public class OrganizationalUnitType : ReferenceValue
	{
		#region Constructors
		public OrganizationalUnitType(long oid, byte[] version, string description)
			: base(oid, description, version)
		{
		}

		public OrganizationalUnitType(long oid, string description)
			: base(oid, description)
		{
		}

		public OrganizationalUnitType(string description)
			: base(description)
		{
		}

		[Obsolete("Required for serialization but should not be directly used by consumers.")]
		public OrganizationalUnitType()
		{
		}
		#endregion

		#region Methods
		public override bool Equals(ReferenceValue other)
		{
			OrganizationalUnitType type = other as OrganizationalUnitType;
			return type != null && string.Equals(Description, type.Description, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return Description.ToLower().GetHashCode();
		}
		#endregion
	}
}
