/*
 * One PropertyBag entry, pairing a key with an attribute name. Both values are required, so a
 * configuration entry that lacks either one fails to load.
 */
using System.Configuration;

namespace ActiveDirectoryServices
{
    public class PropertyConfigElement : ConfigurationElement
    {
        public PropertyConfigElement(string propertyBagKey, string activeDirectoryAttribute)
        {
            this.PropertyBagKey = propertyBagKey;
            this.ActiveDirectoryAttribute = activeDirectoryAttribute;
        }

        /// <summary>
        /// Parameterless form used by PropertyBagCollection.CreateNewElement when the configuration
        /// system builds entries.
        /// </summary>
        public PropertyConfigElement()
        {
        }

        /// <summary>
        /// IsKey makes this value the entry's identity in PropertyBagCollection, where a duplicate
        /// key replaces the earlier entry.
        /// </summary>
        [ConfigurationProperty("PropertyBagKey",
            IsRequired = true,
            IsKey = true)]
        public string PropertyBagKey
        {
            get
            {
                return (string)this["PropertyBagKey"];
            }
            set
            {
                this["PropertyBagKey"] = value;
            }
        }
        [ConfigurationProperty("ActiveDirectoryAttribute",
            IsRequired = true)]
        public string ActiveDirectoryAttribute
        {
            get
            {
                return (string)this["ActiveDirectoryAttribute"];
            }
            set
            {
                this["ActiveDirectoryAttribute"] = value;
            }
        }
    }
}
