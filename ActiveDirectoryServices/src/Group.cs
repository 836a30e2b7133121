using System;

namespace ActiveDirectoryServices
{
	/// <summary>
    /// This is the value or entity class for ActiveDirectory Group objects.
    /// </summary>
    [Serializable]
    public class Group
	{
		/// <summary>
		/// A plain value holder with no validation, so any property may be null. Because the class
		/// is Serializable, binary serialization stores these private fields, and renaming them
		/// breaks previously serialized data.
		/// </summary>
		private String i_ADsPath;
		/// <summary>
		/// Active Directory objects adspath.
		/// </summary>
		public String ADsPath
		{
			get{return i_ADsPath;}
			set{i_ADsPath = value;}
		}

		private String i_Description;
		/// <summary>
		/// Active Directory objects description.
		/// </summary>
		public String Description
		{
			get{return i_Description;}
			set{i_Description = value;}
		}

		private String i_DistinguishedName;
		/// <summary>
		/// Active Directory objects distinguished name.
		/// </summary>
		public String DistinguishedName
		{
			get{return i_DistinguishedName;}
			set{i_DistinguishedName = value;}
		}

		private String i_GroupName;
		/// <summary>
		/// Active Directory objects name.
		/// </summary>
		public String GroupName
		{
			get{return i_GroupName;}
			set{i_GroupName = value;}
		}

		/// <summary>
		/// Kept as a string with no parsing; callers decide how to read it.
		/// </summary>
		private String i_GroupType;
		/// <summary>
		/// Active Directory objects group type.
		/// </summary>
		public String GroupType
		{
			get{return i_GroupType;}
			set{i_GroupType = value;}
		}

        /// <overloads>
        /// Creates a new <c> ActiveDirectoryGroup </c>.
        /// </overloads>
        /// <summary>
        /// Creates a new <c> ActiveDirectoryGroup </c>.
        /// </summary>
        /// <param name="groupName">The <c> ActiveDirectoryGroup </c> name.</param>
        public Group(String groupName)
		{
            // Only the name is set here; the path, description, distinguished name and type stay
            // null until assigned.
            GroupName = groupName;
		}

        /// <summary>
        /// Creates a new <c> ActiveDirectoryGroup </c>.
        /// </summary>
        public Group()
        {
        }
	}
}
