using System;

using Quatalia.Framework.Domain.Parties;

namespace Quatalia.Framework.Domain.Security
{
    /// <summary>
    /// Links a User (first party) to an organizational unit (second party) and holds the Role
    /// separately from both parties.
    /// </summary>
    [Serializable]
    public class RoleRelationship : Relationship
    {
        #region Instance Variables
        private Role i_Role;
        #endregion

        #region Public Properties
        public override RelationshipType Type
        {
            // Always derived from the runtime class name, so the type passed to the base
            // constructor is not what this property reports.
            get { return new RelationshipType(this.GetType().Name); }
            set { } //ignored
        }

        /// <summary>
        /// Convenience property to get at the Organizational Unit associated with
        /// this Relationship.
        /// </summary>
        public AbstractOrganizationalUnit OrganizationalUnit
        {
            get 
            { 
                // Null when the second party is not an AbstractOrganizationalUnit.
                return SecondParty as AbstractOrganizationalUnit; 
            }
            set 
            {
                SecondParty = value;
            }
        }

        /// <summary>
        /// Convenience property to get at the Role associated with
        /// this Relationship.
        /// </summary>
        public Role Role
        {
            get 
            { 
                return i_Role; 
            }
            set 
            { 
                i_Role = value; 
            }
        }

        /// <summary>
        /// Convenience property to get at the User associated with
        /// this Relationship.
        /// </summary>
        public User User
        {
            get 
            { 
                return FirstParty as User; 
            }
            set 
            {
                FirstParty = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Fills in a blank user, a role with an empty name, and a new unit.
        /// </summary>
        public RoleRelationship() 
            : this(new User(), new Role(String.Empty), new OrganizationalUnit())
        {}

        public RoleRelationship(User user, Role role, AbstractOrganizationalUnit organizationalUnit)
            : base(new RelationshipType(), user, organizationalUnit)
        {
            Role = role;
        }
        #endregion
    }
}
