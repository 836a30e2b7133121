using System;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// An organizational unit of any type other than a facility: a region, a market, a
	/// division, the root of the hierarchy.
	/// </summary>
	[Serializable]
	public class OrganizationalUnit : AbstractOrganizationalUnit
	{
		#region Constructors
		/// <summary>
		/// A unit with empty code, name and type.
		/// </summary>
		public OrganizationalUnit()
		{
		}

		public OrganizationalUnit(string code, string name, string type)
			: base(NEW_OID, NEW_VERSION, code, name, type)
		{
		}

		public OrganizationalUnit(long oid, byte[] version, string code, string name, string type)
			: base(oid, version, code, name, type)
		{
		}
		#endregion
	}
}
