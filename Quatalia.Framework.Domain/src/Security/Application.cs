using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Security
{
	/// <summary>
	/// An application known to the security service by access key and GUID, with its roles.
	/// Other applications can be added to it: their roles join its own, and a role of the same
	/// name is merged by taking on the other role's privileges.
	/// </summary>
	[Serializable]
	public class Application : Model
	{
		#region Member Variables
		private string i_AccessKey;
		private string i_ApplicationGUID;
		private string i_Name;
		private ArrayList i_Roles = new ArrayList();
		private ArrayList i_Applications = new ArrayList();
		#endregion

		#region Constructors
		public Application(string accessKey, string applicationGUID, string name)
		{
			AccessKey = accessKey;
			ApplicationGUID = applicationGUID;
			Name = name;
		}
		#endregion

		#region Properties
		public string AccessKey
		{
			get { return i_AccessKey; }
			set { i_AccessKey = value; }
		}

		public string ApplicationGUID
		{
			get { return i_ApplicationGUID; }
			set { i_ApplicationGUID = value; }
		}

		public string Name
		{
			get { return i_Name; }
			set { i_Name = value; }
		}

		public ArrayList Roles
		{
			get { return i_Roles; }
		}

		/// <summary>
		/// The applications added to this one.
		/// </summary>
		public ArrayList Applications
		{
			get { return i_Applications; }
		}
		#endregion

		#region Methods
		public void AddRole(Role role)
		{
			Roles.Add(role);
		}

		/// <summary>
		/// The role with the name, or null.
		/// </summary>
		public Role RoleWith(string name)
		{
			foreach (Role role in Roles)
			{
				if (role.Name == name)
				{
					return role;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the application's roles to this one's, merging the privileges of roles with the
		/// same name. An application already added is not added again.
		/// </summary>
		public void AddApplication(Application application)
		{
			if (Applications.Contains(application))
			{
				return;
			}
			Applications.Add(application);
			foreach (Role role in application.Roles)
			{
				Role own = RoleWith(role.Name);
				if (own == null)
				{
					AddRole(role);
					continue;
				}
				foreach (Privilege privilege in role.Privileges())
				{
					own.AddPrivilege(privilege);
				}
			}
		}

		/// <summary>
		/// Forgets an added application. Its roles stay; the privileges it merged into roles of
		/// this application are taken out again.
		/// </summary>
		public void RemoveApplication(Application application)
		{
			if (!Applications.Contains(application))
			{
				return;
			}
			Applications.Remove(application);
			foreach (Role role in application.Roles)
			{
				Role own = RoleWith(role.Name);
				if (own == null || own == role)
				{
					continue;
				}
				foreach (Privilege privilege in role.Privileges())
				{
					own.RemovePrivilege(privilege);
				}
			}
		}
		#endregion
	}
}
