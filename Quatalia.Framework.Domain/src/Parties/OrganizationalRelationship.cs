using System;
using System.Xml.Serialization;

namespace Quatalia.Framework.Domain.Parties
{
	[Serializable]
	public class OrganizationalRelationship : Relationship
	{
		/// <summary>
		/// Every instance gets this type name, whichever constructor builds it.
		/// </summary>
		internal const string ORGANIZATIONAL_RELATIONSHIP = "Organizational";

		/// <summary>
		/// Provides the parent in the relationship.
		/// </summary>
		[XmlIgnore]
		public AbstractOrganizationalUnit Parent { get { return (AbstractOrganizationalUnit)FirstParty; } set { FirstParty = value; } }

		/// <summary>
		/// Provides the child in the relationship.
		/// </summary>
		[XmlIgnore]
		public AbstractOrganizationalUnit Child { get { return (AbstractOrganizationalUnit)SecondParty; } set { SecondParty = value; } }

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor, and the Obsolete warning steers
		/// other callers toward the constructors below.
		/// </summary>
		[Obsolete("Required for serialization but should not be directly used by consumers.")]
		public OrganizationalRelationship()
		{
			// Sets the type here so that instances built through this path, such as by
			// deserialization, still carry the organizational relationship type.
			Type = new RelationshipType( ORGANIZATIONAL_RELATIONSHIP );
		}

		/// <summary>
		/// Constructor defined based on the assumption that this is new and that 
		/// OID's are functioning.  This was done to force those calls to be explicitly
		/// pass an appropriate OID.
		/// </summary>
		public OrganizationalRelationship( AbstractOrganizationalUnit parent, AbstractOrganizationalUnit child )
			: base( NEW_OID, NEW_VERSION, new RelationshipType(ORGANIZATIONAL_RELATIONSHIP), parent, child )
		{
		}

		/// <summary>
		/// Constructor defined based on the assumption that this is not new.
		/// </summary>
		public OrganizationalRelationship( long oid, byte[] version, AbstractOrganizationalUnit parent, AbstractOrganizationalUnit child )
			: base( oid, version, new RelationshipType(ORGANIZATIONAL_RELATIONSHIP), parent, child )
		{
		}
	}
}
