using System;

using Quatalia.Framework.Domain.Time;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// An organizational unit of type "Facility" in a time zone, central time unless another is
	/// given. Its type cannot be changed.
	/// </summary>
	[Serializable]
	public class Facility : AbstractOrganizationalUnit
	{
		#region Constants
		public const string FACILITY = "Facility";
		public const string REGION = "Region";
		public const string MARKET = "Market";
		public const string DIVISION = "Division";
		#endregion

		#region Member Variables
		private USTimeZone i_TimeZone;
		#endregion

		#region Constructors
		public Facility(string code, string name)
			: this(code, name, USTimeZone.CentralTimeZone())
		{
		}

		public Facility(string code, string name, USTimeZone timeZone)
			: this(NEW_OID, NEW_VERSION, code, name, timeZone)
		{
		}

		public Facility(long oid, byte[] version, string code, string name)
			: this(oid, version, code, name, USTimeZone.CentralTimeZone())
		{
		}

		public Facility(long oid, byte[] version, string code, string name, USTimeZone timeZone)
			: base(oid, version, code, name, FACILITY)
		{
			TimeZone = timeZone;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Always "Facility"; setting it is ignored.
		/// </summary>
		public override OrganizationalUnitType Type
		{
			get { return new OrganizationalUnitType(FACILITY); }
			set { /* A facility stays a facility. */ }
		}

		public USTimeZone TimeZone
		{
			get { return i_TimeZone; }
			set { i_TimeZone = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The nearest unit of type "Region" above the facility, or null.
		/// </summary>
		public AbstractOrganizationalUnit Region()
		{
			return AncestorOfType(REGION);
		}

		public AbstractOrganizationalUnit Market()
		{
			return AncestorOfType(MARKET);
		}

		public AbstractOrganizationalUnit Division()
		{
			return AncestorOfType(DIVISION);
		}

		private AbstractOrganizationalUnit AncestorOfType(string type)
		{
			AbstractOrganizationalUnit unit = Parent();
			while (unit != null && !unit.IsOfType(type))
			{
				unit = unit.Parent();
			}
			return unit;
		}
		#endregion
	}
}
