/*
 * Configuration section holding one string setting for each user field, plus a PropertyBag
 * collection of extra key-to-attribute pairs. AbstractActiveDirectoryService reads it under the
 * section name "ADConfigurationMapping". Each property reads and writes the section's own value
 * store under the name held in its constant, and that same name is the XML attribute that
 * configuration files must use. None of the settings is marked required, and the section stores
 * whatever text the file gives without checking it.
 */
using System;
using System.Configuration;

namespace ActiveDirectoryServices
{
    [Serializable]
    public class ActiveDirectoryConfigurationHandler : ConfigurationSection
    {
        #region Constants

        /// <summary>
        /// Each constant is used twice, in the ConfigurationProperty attribute and as the key into
        /// base[]. Renaming one therefore renames the attribute in configuration files, and both
        /// uses stay in agreement.
        /// </summary>
        private const string ADS_PATH = "ADsPath";
        private const string CONNECTION_STRING = "ConnectionString";
        private const string COMPANY = "Company";
        private const string DISTINGUISHED_NAME = "DistinguishedName";
        private const string GUID = "Guid";
        private const string DEPARTMENT = "Department";
        private const string DISPLAY_NAME = "DisplayName";
        private const string EMAIL_ADDRESS = "EmailAddress";
        private const string FACILITY = "Facility";
        private const string FIRST_NAME = "FirstName";
        private const string GROUP_STATUS = "GroupStatus";
        private const string LAST_NAME = "LastName";
        private const string MEMBER_ATTRIBUTE = "Member";
        private const string MEMBER_OF = "MemberOf";
        private const string PREFERRED_NAME = "PreferredName";
        private const string TELEPHONE_NUMBER = "TelephoneNumber";
        private const string HOME_PHONENUMBER = "HomePhoneNumber";
        private const string MOBILE_PHONENUMBER = "MobilePhoneNumber";
        private const string PAGER_PHONENUMBER = "PagerPhoneNumber";
        private const string FAX_PHONENUMBER = "FaxPhoneNumber";
        private const string DELIVERY_ADDRESS = "DeliveryAddress";
        private const string CITY = "City";
        private const string PROVINCE = "Province";
        private const string POSTAL_CODE = "PostalCode";
        private const string TITLE = "Title";
        private const string TOKEN_GROUPS = "TokenGroups";
        private const string UPN_ID = "UPN";
        private const string SAM_ACCOUNT_NAME = "SamAccountName";
        private const string COMMON_NAME = "CommonName";
        private const string MIDDLE_NAME = "MiddleName";
        private const string EMPLOYEE_ID = "EmployeeID"; 
        #endregion


        #region Configuration Settings

        /// <summary>
        /// Configured through the "ADsPath" attribute. The getter casts the stored object to
        /// string.
        /// </summary>
        [ConfigurationProperty(ADS_PATH)]
        public string ADsPath
        {
            get { return (string)base[ADS_PATH]; }
            set { base[ADS_PATH] = value; }
        }

        [ConfigurationProperty(COMPANY)]
        public string Company
        {
            get { return (string)base[COMPANY]; }
            set { base[COMPANY] = value; }
        }

        /// <summary>
        /// Configured through the "DistinguishedName" attribute of the section.
        /// </summary>
        [ConfigurationProperty(DISTINGUISHED_NAME)]
        public string DistinguishedName
        {
            get { return (string)base[DISTINGUISHED_NAME]; }
            set { base[DISTINGUISHED_NAME] = value; }
        }

        /// <summary>
        /// Configured through the "Guid" attribute; the text is returned as given and is not parsed
        /// into a Guid here.
        /// </summary>
        [ConfigurationProperty(GUID)]
        public string Guid
        {
            get { return (string)base[GUID]; }
            set { base[GUID] = value; }
        }

        [ConfigurationProperty(DEPARTMENT)]
        public string Department
        {
            get { return (string)base[DEPARTMENT]; }
            set { base[DEPARTMENT] = value; }
        }

        /// <summary>
        /// The DisplayName and EmailAddress settings follow the same pattern as the rest: one
        /// attribute, one string.
        /// </summary>
        [ConfigurationProperty(DISPLAY_NAME)]
        public string DisplayName
        {
            get { return (string)base[DISPLAY_NAME]; }
            set { base[DISPLAY_NAME] = value; }
        }

        [ConfigurationProperty(EMAIL_ADDRESS)]
        public string EmailAddress
        {
            get { return (string)base[EMAIL_ADDRESS]; }
            set { base[EMAIL_ADDRESS] = value; }
        }

        [ConfigurationProperty(FACILITY)]
        public string Facility
        {
            get { return (string)base[FACILITY]; }
            set { base[FACILITY] = value; }
        }

        [ConfigurationProperty(FIRST_NAME)]
        public string FirstName
        {
            get { return (string)base[FIRST_NAME]; }
            set { base[FIRST_NAME] = value; }
        }

        /// <summary>
        /// Configured through the "GroupStatus" attribute.
        /// </summary>
        [ConfigurationProperty(GROUP_STATUS)]
        public string GroupStatus
        {
            get { return (string)base[GROUP_STATUS]; }
            set { base[GROUP_STATUS] = value; }
        }

        [ConfigurationProperty(LAST_NAME)]
        public string LastName
        {
            get { return (string)base[LAST_NAME]; }
            set { base[LAST_NAME] = value; }
        }

        /// <summary>
        /// The constant's name differs from the property's name, but its text is "Member", so the
        /// configuration attribute is "Member".
        /// </summary>
        [ConfigurationProperty(MEMBER_ATTRIBUTE)]
        public string Member
        {
            get { return (string)base[MEMBER_ATTRIBUTE]; }
            set { base[MEMBER_ATTRIBUTE] = value; }
        }

        [ConfigurationProperty(MEMBER_OF)]
        public string MemberOf
        {
            get { return (string)base[MEMBER_OF]; }
            set { base[MEMBER_OF] = value; }
        }

        [ConfigurationProperty(PREFERRED_NAME)]
        public string PreferredName
        {
            get { return (string)base[PREFERRED_NAME]; }
            set { base[PREFERRED_NAME] = value; }
        }

        /// <summary>
        /// The telephone settings TelephoneNumber, HomePhoneNumber, MobilePhoneNumber,
        /// PagerPhoneNumber and FaxPhoneNumber are each stored under their own attribute, named as
        /// the property.
        /// </summary>
        [ConfigurationProperty(TELEPHONE_NUMBER)]
        public string TelephoneNumber
        {
            get { return (string)base[TELEPHONE_NUMBER]; }
            set { base[TELEPHONE_NUMBER] = value; }
        }

        [ConfigurationProperty(HOME_PHONENUMBER)]
        public string HomePhoneNumber
        {
            get { return (string)base[HOME_PHONENUMBER]; }
            set { base[HOME_PHONENUMBER] = value; }
        }

        [ConfigurationProperty(MOBILE_PHONENUMBER)]
        public string MobilePhoneNumber
        {
            get { return (string)base[MOBILE_PHONENUMBER]; }
            set { base[MOBILE_PHONENUMBER] = value; }
        }

        [ConfigurationProperty(PAGER_PHONENUMBER)]
        public string PagerPhoneNumber
        {
            get { return (string)base[PAGER_PHONENUMBER]; }
            set { base[PAGER_PHONENUMBER] = value; }
    }

        [ConfigurationProperty(FAX_PHONENUMBER)]
        public string FaxPhoneNumber
        {
            get { return (string)base[FAX_PHONENUMBER]; }
            set { base[FAX_PHONENUMBER] = value; }
    }

        /// <summary>
        /// The address settings DeliveryAddress, City, Province and PostalCode are read and written
        /// like the other string settings.
        /// </summary>
        [ConfigurationProperty(DELIVERY_ADDRESS)]
        public string DeliveryAddress
        {
            get { return (string)base[DELIVERY_ADDRESS]; }
            set { base[DELIVERY_ADDRESS] = value; }
        }

        [ConfigurationProperty(CITY)]
        public string City
        {
            get { return (string)base[CITY]; }
            set { base[CITY] = value; }
        }

        [ConfigurationProperty(PROVINCE)]
        public string Province
        {
            get { return (string)base[PROVINCE]; }
            set { base[PROVINCE] = value; }
        }

        [ConfigurationProperty(POSTAL_CODE)]
        public string PostalCode
        {
            get { return (string)base[POSTAL_CODE]; }
            set { base[POSTAL_CODE] = value; }
        }

        [ConfigurationProperty(TITLE)]
        public string Title
        {
            get { return (string)base[TITLE]; }
            set { base[TITLE] = value; }
    }

        /// <summary>
        /// Configured through the "TokenGroups" attribute and held as text like the others.
        /// </summary>
        [ConfigurationProperty(TOKEN_GROUPS)]
        public string TokenGroups
        {
            get { return (string)base[TOKEN_GROUPS]; }
            set { base[TOKEN_GROUPS] = value; }
        }

        /// <summary>
        /// The constant is named UPN_ID, but the attribute in configuration files is "UPN".
        /// </summary>
        [ConfigurationProperty(UPN_ID)]
        public string UPN
        {
            get { return (string)base[UPN_ID]; }
            set { base[UPN_ID] = value; }
        }

        /// <summary>
        /// Configured through the "SamAccountName" attribute.
        /// </summary>
        [ConfigurationProperty(SAM_ACCOUNT_NAME)]
        public string SamAccountName
        {
            get { return (string)base[SAM_ACCOUNT_NAME]; }
            set { base[SAM_ACCOUNT_NAME] = value; }
        }

        [ConfigurationProperty(COMMON_NAME)]
        public string CommonName
        {
            get { return (string)base[COMMON_NAME]; }
            set { base[COMMON_NAME] = value; }
        }

        [ConfigurationProperty(MIDDLE_NAME)]
        public string MiddleName
        {
            get { return (string)base[MIDDLE_NAME]; }
            set { base[MIDDLE_NAME] = value; }
        }

        /// <summary>
        /// Configured through the "EmployeeID" attribute. It is held as text, even though
        /// ActiveDirectoryUser can fall back to a numeric employee id.
        /// </summary>
        [ConfigurationProperty(EMPLOYEE_ID)]
        public string EmployeeID
        {
            get { return (string)base[EMPLOYEE_ID]; }
            set { base[EMPLOYEE_ID] = value; }
        } 
        #endregion

        /// <summary>
        /// With IsDefaultCollection false, the entries sit inside a child &lt;PropertyBag&gt;
        /// element rather than directly in the section. Since no custom element names are given,
        /// they use the default add, remove and clear names. The property has no setter; entries
        /// are changed through the collection's own methods.
        /// </summary>
        [ConfigurationProperty("PropertyBag", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(PropertyBagCollection))]

        public PropertyBagCollection PropertyBag
        {
            get
            {
                PropertyBagCollection pbc = (PropertyBagCollection)base["PropertyBag"];
                return pbc;
            }
        }

    }
}
