using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Security
{
	/// <summary>
	/// A named set of privileges. Roles nest: a member role also holds the privileges of the
	/// roles it is a member of (its parents).
	/// </summary>
	[Serializable]
	public class Role : Model
	{
		#region Member Variables
		private string i_Name;
		private ArrayList i_Members = new ArrayList();
		private ArrayList i_Parents = new ArrayList();
		private ArrayList i_Privileges = new ArrayList();
		#endregion

		#region Constructors
		public Role(string name)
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

		/// <summary>
		/// The roles directly below this one.
		/// </summary>
		public ArrayList Members
		{
			get { return i_Members; }
		}

		/// <summary>
		/// The roles this one is directly a member of.
		/// </summary>
		public ArrayList Parents
		{
			get { return i_Parents; }
		}

		public override string DisplayString
		{
			get { return Name; }
		}

		public override string PrintString
		{
			get { return Name; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Makes the role a member of this one, and this one a parent of the role.
		/// </summary>
		public void AddMember(Role role)
		{
			Members.Add(role);
			role.Parents.Add(this);
		}

		public void RemoveMember(Role role)
		{
			Members.Remove(role);
			role.Parents.Remove(this);
		}

		/// <summary>
		/// Grants the privilege; one already granted is not added again.
		/// </summary>
		public void AddPrivilege(Privilege privilege)
		{
			if (!i_Privileges.Contains(privilege))
			{
				i_Privileges.Add(privilege);
			}
		}

		public void RemovePrivilege(Privilege privilege)
		{
			i_Privileges.Remove(privilege);
		}

		/// <summary>
		/// The privileges of this role and of every role above it, each once.
		/// </summary>
		public ArrayList Privileges()
		{
			ArrayList privileges = new ArrayList();
			CollectPrivileges(privileges, new ArrayList());
			return privileges;
		}

		/// <summary>
		/// Roles may form a cycle; each role is visited once.
		/// </summary>
		private void CollectPrivileges(ArrayList privileges, ArrayList visited)
		{
			if (visited.Contains(this))
			{
				return;
			}
			visited.Add(this);
			foreach (Privilege privilege in i_Privileges)
			{
				if (!privileges.Contains(privilege))
				{
					privileges.Add(privilege);
				}
			}
			foreach (Role parent in Parents)
			{
				parent.CollectPrivileges(privileges, visited);
			}
		}
		#endregion
	}
}
