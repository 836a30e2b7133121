using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace ActiveDirectoryServices
{
    /// <summary>
    /// The distinguished names of a group's members, read from its member attribute.
    /// </summary>
    public class GroupExpander
    {
        #region Constructors

        /// <summary>
        /// A null group (none found) has no members.
        /// </summary>
        public GroupExpander(DirectoryEntry group)
        {
            i_Members = new List<string>();
            if (group != null)
            {
                using (group)
                {
                    foreach (object member in group.Properties[MEMBER_ATTRIBUTE])
                    {
                        i_Members.Add(member.ToString());
                    }
                }
            }
        }

        #endregion

        #region Properties

        public List<string> Members
        {
            get { return i_Members; }
        }

        #endregion

        private const string MEMBER_ATTRIBUTE = "member";

        private List<string> i_Members;
    }
}
