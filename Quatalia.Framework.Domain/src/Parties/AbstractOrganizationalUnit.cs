using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A unit of the organizational hierarchy, known by its code and type. Units are linked by
	/// OrganizationalRelationships held by both ends: the parent finds its children, the child
	/// its parent. Two units are equal when code and type match, ignoring case and surrounding
	/// spaces; a null code or type never matches.
	/// </summary>
	[Serializable]
	public abstract class AbstractOrganizationalUnit : Party
	{
		#region Constants
		/// <summary>
		/// Separates type and code in the "Type:::Code" form that Equals accepts.
		/// </summary>
		public const string TYPE_CODE_SEPARATOR = ":::";
		#endregion

		#region Member Variables
		private string i_Code;
		private OrganizationalUnitType i_Type;
		private bool i_Active = true;
		#endregion

		#region Constructors
		/// <summary>
		/// A unit with empty code, name and type.
		/// </summary>
		protected AbstractOrganizationalUnit()
			: this(NEW_OID, NEW_VERSION, string.Empty, string.Empty, string.Empty)
		{
		}

		protected AbstractOrganizationalUnit(long oid, byte[] version, string code, string name, string type)
			: base(oid, version, name)
		{
			Code = code;
			Type = type == null ? null : new OrganizationalUnitType(type);
		}
		#endregion

		#region Properties
		public string Code
		{
			get { return i_Code; }
			set { i_Code = value; }
		}

		public virtual OrganizationalUnitType Type
		{
			get { return i_Type; }
			set { i_Type = value; }
		}

		public bool Active
		{
			get { return i_Active; }
			set { i_Active = value; }
		}
		#endregion

		#region Type Methods
		public bool IsOfType(string type)
		{
			return Type != null && SameText(Type.Description, type);
		}

		public bool IsOfType(OrganizationalUnitType type)
		{
			return type != null && IsOfType(type.Description);
		}
		#endregion

		#region Hierarchy Methods
		/// <summary>
		/// The unit above this one, or null at the top.
		/// </summary>
		public AbstractOrganizationalUnit Parent()
		{
			foreach (Relationship relationship in Relationships)
			{
				OrganizationalRelationship organizational = relationship as OrganizationalRelationship;
				if (organizational != null && ReferenceEquals(organizational.Child, this))
				{
					return organizational.Parent;
				}
			}
			return null;
		}

		/// <summary>
		/// The units directly below this one, facilities included.
		/// </summary>
		public ArrayList Children()
		{
			ArrayList children = new ArrayList();
			foreach (Relationship relationship in Relationships)
			{
				OrganizationalRelationship organizational = relationship as OrganizationalRelationship;
				if (organizational != null && ReferenceEquals(organizational.Parent, this))
				{
					children.Add(organizational.Child);
				}
			}
			return children;
		}

		/// <summary>
		/// Every unit below this one, at any depth.
		/// </summary>
		public ArrayList AllChildren()
		{
			ArrayList all = new ArrayList();
			foreach (AbstractOrganizationalUnit child in Children())
			{
				all.Add(child);
				all.AddRange(child.AllChildren());
			}
			return all;
		}

		/// <summary>
		/// The facilities directly below this unit.
		/// </summary>
		public ArrayList Facilities()
		{
			return FacilitiesIn(Children());
		}

		/// <summary>
		/// The facilities below this unit, at any depth.
		/// </summary>
		public ArrayList AllFacilities()
		{
			return FacilitiesIn(AllChildren());
		}

		/// <summary>
		/// This unit or the unit below it with the code, or null.
		/// </summary>
		public AbstractOrganizationalUnit UnitWith(string code)
		{
			if (Equals(code))
			{
				return this;
			}
			foreach (AbstractOrganizationalUnit child in Children())
			{
				AbstractOrganizationalUnit unit = child.UnitWith(code);
				if (unit != null)
				{
					return unit;
				}
			}
			return null;
		}

		/// <summary>
		/// True when the list holds every facility below this unit.
		/// </summary>
		public bool IsComplete(ArrayList facilities)
		{
			foreach (Facility facility in AllFacilities())
			{
				if (!facilities.Contains(facility))
				{
					return false;
				}
			}
			return true;
		}

		private static ArrayList FacilitiesIn(ArrayList units)
		{
			ArrayList facilities = new ArrayList();
			foreach (AbstractOrganizationalUnit unit in units)
			{
				if (unit is Facility)
				{
					facilities.Add(unit);
				}
			}
			return facilities;
		}
		#endregion

		#region Equality
		/// <summary>
		/// Compares code and type with another unit; a string is either a code or "Type:::Code".
		/// </summary>
		public override bool Equals(object obj)
		{
			string text = obj as string;
			if (text != null)
			{
				int separator = text.IndexOf(TYPE_CODE_SEPARATOR);
				return separator < 0
					? SameText(Code, text)
					: IsOfType(text.Substring(0, separator)) && SameText(Code, text.Substring(separator + TYPE_CODE_SEPARATOR.Length));
			}
			AbstractOrganizationalUnit unit = obj as AbstractOrganizationalUnit;
			return unit != null && SameText(Code, unit.Code) && unit.Type != null && IsOfType(unit.Type);
		}

		public override int GetHashCode()
		{
			return Code == null ? 0 : Code.Trim().ToLowerInvariant().GetHashCode();
		}

		private static bool SameText(string one, string other)
		{
			return one != null && other != null
				&& string.Equals(one.Trim(), other.Trim(), StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
