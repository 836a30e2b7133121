/*
 * Configuration section read under the name "ActiveDirectoryUserSettings", with two string
 * settings, PrimaryPropertyKey and ActiveDirectoryAttribute. Each is stored under the attribute
 * name held in its constant.
 */
using System;
using System.Configuration;

namespace ActiveDirectoryServices
{
    [Serializable]
    public class ActiveDirectoryUserConfigurationHandler : ConfigurationSection
    {
        #region Constants

        private const string PRIMARY_PROPERTY_KEY = "PrimaryPropertyKey";
        private const string ACTIVE_DIRECTORY_ATTRIBUTE = "ActiveDirectoryAttribute";
        #endregion


        #region Configuration Settings

        /// <summary>
        /// Neither setting is marked required, so the section loads without them.
        /// </summary>
        [ConfigurationProperty(PRIMARY_PROPERTY_KEY)]
        public string PrimaryPropertyKey
        {
            get { return (string)base[PRIMARY_PROPERTY_KEY]; }
            set { base[PRIMARY_PROPERTY_KEY] = value; }
        }

        [ConfigurationProperty(ACTIVE_DIRECTORY_ATTRIBUTE)]
        public string ActiveDirectoryAttribute
        {
            get { return (string)base[ACTIVE_DIRECTORY_ATTRIBUTE]; }
            set { base[ACTIVE_DIRECTORY_ATTRIBUTE] = value; }
        }
        #endregion
    }
}
