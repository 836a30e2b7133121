using System;
using System.Collections;
using System.Security.Principal;

using Quatalia.Framework.Domain.Parties;

namespace Quatalia.Framework.Domain.Security
{
	/// <summary>
	/// A person who uses the applications: its own identity and principal. Its roles are held per
	/// facility through RoleRelationships, and its credentials per application and context (a
	/// facility, or any other key). The employee ID is the oid.
	/// </summary>
	[Serializable]
	public class User : Person, IIdentity, IPrincipal
	{
		#region Constants
		public const string AUTHENTICATION_TYPE = "Custom";
		#endregion

		#region Member Variables
		private string i_UPN = string.Empty;
		private string i_GUID = string.Empty;
		/// <summary>
		/// Application name to a table of context to Credentials.
		/// </summary>
		private Hashtable i_Credentials = new Hashtable();
		#endregion

		#region Constructors
		public User()
		{
		}

		public User(long employeeID, string firstName, string lastName)
			: base(firstName, lastName)
		{
			EmployeeID = employeeID;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The employee ID, kept as the oid.
		/// </summary>
		public long EmployeeID
		{
			get { return Oid; }
			set { Oid = value; }
		}

		/// <summary>
		/// The user principal name the user logs in with.
		/// </summary>
		public string UPN
		{
			get { return i_UPN; }
			set { i_UPN = value; }
		}

		/// <summary>
		/// The directory GUID as text; empty when unknown.
		/// </summary>
		public string GUID
		{
			get { return i_GUID; }
			set { i_GUID = value; }
		}

		/// <summary>
		/// The directory GUID; Guid.Empty when GUID is empty.
		/// </summary>
		public System.Guid Guid
		{
			get { return string.IsNullOrEmpty(GUID) ? System.Guid.Empty : new System.Guid(GUID); }
			set { GUID = value.ToString(); }
		}

		public string AuthenticationType
		{
			get { return AUTHENTICATION_TYPE; }
		}

		public bool IsAuthenticated
		{
			get { return true; }
		}

		/// <summary>
		/// The user is its own identity.
		/// </summary>
		public IIdentity Identity
		{
			get { return this; }
		}
		#endregion

		#region Role Methods
		/// <summary>
		/// The user's roles at any facility, one per name.
		/// </summary>
		public ArrayList Roles()
		{
			return RolesWhere(null);
		}

		/// <summary>
		/// The user's roles at the facility, one per name.
		/// </summary>
		public ArrayList RolesFor(Facility facility)
		{
			return facility == null ? new ArrayList() : RolesWhere(facility);
		}

		public bool IsInRole(string role)
		{
			return RoleNamed(role, Roles()) != null;
		}

		public bool IsInRole(string role, Facility facility)
		{
			return RoleNamed(role, RolesFor(facility)) != null;
		}

		/// <summary>
		/// The facilities at which the user holds a role.
		/// </summary>
		public ArrayList AllFacilities()
		{
			ArrayList facilities = new ArrayList();
			foreach (RoleRelationship relationship in RoleRelationships())
			{
				Facility facility = relationship.OrganizationalUnit as Facility;
				if (facility != null && !facilities.Contains(facility))
				{
					facilities.Add(facility);
				}
			}
			return facilities;
		}

		/// <summary>
		/// The facilities at which the user holds the role.
		/// </summary>
		public ArrayList FacilitiesForRole(string role)
		{
			ArrayList facilities = new ArrayList();
			foreach (Facility facility in AllFacilities())
			{
				if (IsInRole(role, facility))
				{
					facilities.Add(facility);
				}
			}
			return facilities;
		}

		private ArrayList RoleRelationships()
		{
			ArrayList relationships = new ArrayList();
			foreach (Relationship relationship in Relationships)
			{
				if (relationship is RoleRelationship)
				{
					relationships.Add(relationship);
				}
			}
			return relationships;
		}

		/// <summary>
		/// The roles of the role relationships, of those with the facility when one is given.
		/// </summary>
		private ArrayList RolesWhere(Facility facility)
		{
			ArrayList roles = new ArrayList();
			foreach (RoleRelationship relationship in RoleRelationships())
			{
				if (relationship.Role != null
					&& (facility == null || facility.Equals(relationship.OrganizationalUnit))
					&& RoleNamed(relationship.Role.Name, roles) == null)
				{
					roles.Add(relationship.Role);
				}
			}
			return roles;
		}

		private static Role RoleNamed(string name, ArrayList roles)
		{
			foreach (Role role in roles)
			{
				if (role.Name == name)
				{
					return role;
				}
			}
			return null;
		}
		#endregion

		#region Privilege Methods
		/// <summary>
		/// The privileges of the user's roles at any facility, each once.
		/// </summary>
		public ArrayList Privileges()
		{
			return PrivilegesOf(Roles());
		}

		public ArrayList PrivilegesFor(Facility facility)
		{
			return PrivilegesOf(RolesFor(facility));
		}

		public bool HasPermissionTo(Privilege privilege)
		{
			return Privileges().Contains(privilege);
		}

		public bool HasPermissionTo(Privilege privilege, Facility facility)
		{
			return PrivilegesFor(facility).Contains(privilege);
		}

		public bool HasPermissionTo(Privilege.Actions action, object context)
		{
			return HasPermissionTo(new Privilege(action, context));
		}

		public bool HasPermissionTo(Privilege.Actions action, object context, Facility facility)
		{
			return HasPermissionTo(new Privilege(action, context), facility);
		}

		/// <summary>
		/// The facilities at which the user has the privilege.
		/// </summary>
		public ArrayList FacilitiesForPermission(Privilege.Actions action, object context)
		{
			ArrayList facilities = new ArrayList();
			foreach (Facility facility in AllFacilities())
			{
				if (HasPermissionTo(action, context, facility))
				{
					facilities.Add(facility);
				}
			}
			return facilities;
		}

		private static ArrayList PrivilegesOf(ArrayList roles)
		{
			ArrayList privileges = new ArrayList();
			foreach (Role role in roles)
			{
				foreach (Privilege privilege in role.Privileges())
				{
					if (!privileges.Contains(privilege))
					{
						privileges.Add(privilege);
					}
				}
			}
			return privileges;
		}
		#endregion

		#region Credential Methods
		/// <summary>
		/// Keeps the credentials for the application in the context (e.g. a facility) and returns
		/// them; without an application or a context nothing is kept and null is returned.
		/// </summary>
		public Credentials AddCredentials(string application, Credentials credentials, object context)
		{
			if (application == null || context == null)
			{
				return null;
			}
			Hashtable credentialsOfApplication = i_Credentials[application] as Hashtable;
			if (credentialsOfApplication == null)
			{
				credentialsOfApplication = new Hashtable();
				i_Credentials[application] = credentialsOfApplication;
			}
			credentialsOfApplication[context] = credentials;
			return credentials;
		}

		public void RemoveCredentials(string application, object context)
		{
			if (application != null && context != null)
			{
				CredentialsFor(application).Remove(context);
			}
		}

		public void ClearCredentials()
		{
			i_Credentials.Clear();
		}

		/// <summary>
		/// The application's credentials by context; empty when it has none.
		/// </summary>
		public Hashtable CredentialsFor(string application)
		{
			Hashtable credentialsOfApplication = application == null ? null : i_Credentials[application] as Hashtable;
			return credentialsOfApplication == null ? new Hashtable() : credentialsOfApplication;
		}

		/// <summary>
		/// The credentials for the application in the context, or null.
		/// </summary>
		public Credentials CredentialsFor(string application, object context)
		{
			return context == null ? null : CredentialsFor(application)[context] as Credentials;
		}
		#endregion
	}
}
