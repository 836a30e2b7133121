/*
 * Extends User with plain directory fields and a private string-keyed dictionary of extra values,
 * which is read and written through the indexer. Both constructors create that dictionary, so the
 * indexer and ToString always find it present. ToString renders the fields as attributes of one
 * XML-like element, followed by a Properties element with one child for each dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Parties;

namespace ActiveDirectoryServices
{
    [Serializable]
    public class ActiveDirectoryUser : User
    {
        #region Set-Up and Tear-Down

        /// <summary>
        /// FirstName and LastName are inherited members; only the dictionary is local state set up
        /// here.
        /// </summary>
        public ActiveDirectoryUser(string firstName, string lastName)
        {
            this.FirstName = firstName;
            this.LastName = lastName;
            i_Properties = new Dictionary<string, object>();
            
        }
        #endregion

        #region Constructor
        public ActiveDirectoryUser(){
            i_Properties = new Dictionary<string,object>();
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Values are written as they are, and a null field becomes an empty attribute. For
        /// example, a null DistinguishedName gives DistinguishedName="". The order of the Property
        /// children follows the dictionary's enumeration.
        /// </summary>
        public override string ToString()
        {
            StringBuilder theStringBuilder = new StringBuilder();

            theStringBuilder.Append("<ActiveDirectoryUser ");

            theStringBuilder.Append(this.AddXMLAttribute("DistinguishedName", this.DistinguishedName));
            theStringBuilder.Append(this.AddXMLAttribute("ParentLocation", this.ParentLocation));
            theStringBuilder.Append(this.AddXMLAttribute("CommonName", this.CommonName));
            theStringBuilder.Append(this.AddXMLAttribute("SamAccountName", this.SamAccountName));
            theStringBuilder.Append(this.AddXMLAttribute("UPN", this.UPN));
            theStringBuilder.Append(this.AddXMLAttribute("EmployeeID", this.EmployeeID));
            theStringBuilder.Append(this.AddXMLAttribute("FirstName", this.FirstName));
            theStringBuilder.Append(this.AddXMLAttribute("MiddleName", this.MiddleName));
            theStringBuilder.Append(this.AddXMLAttribute("LastName", this.LastName));
            theStringBuilder.Append(this.AddXMLAttribute("DisplayName", this.DisplayName));
            theStringBuilder.Append(this.AddXMLAttribute("Company", this.Company));
            theStringBuilder.Append(this.AddXMLAttribute("Department", this.Department));
            theStringBuilder.Append(this.AddXMLAttribute("JobTitle", this.JobTitle));

            theStringBuilder.Append(">");

            theStringBuilder.Append("<Properties>");
            
            foreach (string key in this.Properties.Keys)
            {
                // A null entry prints as 'NULL'. If the entry's ToString throws, the value also
                // stays 'NULL'.
                string value = "'NULL'";

                if (this.Properties[key] != null)
                {
                    try { value = this.Properties[key].ToString(); }
                    catch { }
                }

                theStringBuilder.Append("<Property ");
                // The key becomes the attribute name, so key "office" with value "B12" renders as
                // <Property office="B12" />.
                theStringBuilder.Append(this.AddXMLAttribute(key, value));
                theStringBuilder.Append("/>");
            }

            theStringBuilder.Append("</Properties>");

            theStringBuilder.Append("</ActiveDirectoryUser>");

            return theStringBuilder.ToString();
        }

        #endregion


        #region Methods

        /// <summary>
        /// Returns name="value" followed by a trailing space, which separates this attribute from
        /// the next one appended.
        /// </summary>
        private string AddXMLAttribute(string elementName, string elementValue)
        {
            return string.Format("{0}=\"{1}\" ", elementName, elementValue);
        }

        #endregion


        #region Properties

        public string ADsPath
        {
            get { return this.i_ADsPath; }
            set { this.i_ADsPath = value; }
        }

        public string Company
        {
            get { return this.i_Company; }
            set { this.i_Company = value; }
        }

        public string DisplayName
        {
            get { return this.i_DisplayName; }
            set { this.i_DisplayName = value; }
        }

        public string DistinguishedName
        {
            get { return this.i_DistinguishedName; }
            set { this.i_DistinguishedName = value; }
        }

        public string Department
        {
            get { return this.i_Department; }
            set { this.i_Department = value; }
        }

        public string JobTitle
        {
            get { return this.i_JobTitle; }
            set { this.i_JobTitle = value; }
        }

        public string SamAccountName
        {
            get { return this.i_SamAccountName; }
            set { this.i_SamAccountName = value; }
        }

        public string CommonName
        {
            get { return this.i_CommonName; }
            set { this.i_CommonName = value; }
        }

        public string MiddleName
        {
            get { return this.i_MiddleName; }
            set { this.i_MiddleName = value; }
        }

        public string ParentLocation
        {
            get { return this.i_ParentLocation; }
            set { this.i_ParentLocation = value; }
        }

        /// <summary>
        /// Own text takes precedence. When it is null or empty and the inherited numeric EmployeeID
        /// is nonzero, that number's text is returned and stored. For example, 42 gives "42". After
        /// that the stored text is returned, so a later change to the inherited number no longer
        /// shows. An inherited value of 0 returns the stored null or empty text.
        /// </summary>
        public string EmployeeID
        {
            get
            {
                if (string.IsNullOrEmpty(i_EmployeeID))
                {
                    if (base.EmployeeID != 0)
                    {
                        i_EmployeeID = base.EmployeeID.ToString();
                    }
                }
                return i_EmployeeID;  
            }
            set { this.i_EmployeeID = value; }
        }
        #endregion

        #region Indexers
        /// <summary>
        /// Get returns null both for a missing key and for a stored null, so the two cases cannot
        /// be told apart. Set adds the key or replaces its value. A null name throws from the
        /// dictionary.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value = null;

                if (Properties.ContainsKey(name))
                {
                    value = this.Properties[name];
                }

                return value;
            }
            set
            {
                Properties[name] = value;
            }
        }
        
        #endregion

        #region Dictionary Objects and Ascessors

        private Dictionary<string, object> Properties
        {
            get { return this.i_Properties; }
            set { this.i_Properties = value; }
        }

        #endregion

        #region Member Variables

        private string i_ADsPath = null;
        private string i_Company = null;
        private string i_DistinguishedName = null;
        private string i_DisplayName = null;
        private string i_Department = null;
        private string i_JobTitle = null;
        private string i_SamAccountName = null;
        private string i_CommonName = null;
        private string i_MiddleName = null;
        private string i_ParentLocation = null;
        private string i_EmployeeID = null;

        private Dictionary<string, object> i_Properties;
        #endregion

    }
}
