/*
 * Collection of PropertyConfigElement entries keyed by PropertyBagKey; it serves as the
 * PropertyBag of ActiveDirectoryConfigurationHandler. The AddRemoveClearMap type lets
 * configuration files add, remove and clear entries.
 */
using System;
using System.Configuration;

namespace ActiveDirectoryServices
{
    public class PropertyBagCollection : ConfigurationElementCollection
    {

        public PropertyBagCollection() : base() {}
            
        // Override Properties.
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PropertyConfigElement();
        }

        /// <summary>
        /// The key returned here decides which entries count as duplicates and what the string
        /// indexer and Remove(string) look up.
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((PropertyConfigElement)element).PropertyBagKey;
        }

        public PropertyConfigElement this[int index]
        {
            get
            {
                return (PropertyConfigElement)BaseGet(index);
            }
            // Replaces whatever sits at the index by removing it first and then inserting the new
            // element at the same position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public PropertyConfigElement this[string propertyBagKey]
        {
            get
            {
                return (PropertyConfigElement)BaseGet(propertyBagKey);
            }
        }

        public int IndexOf(PropertyConfigElement aProperty)
        {
            return BaseIndexOf(aProperty);
        }

        public void Add(PropertyConfigElement aProperty)
        {
            BaseAdd(aProperty);
        }
        /// <summary>
        /// Passing false means that adding an entry whose key already exists replaces that entry
        /// instead of throwing. Add goes through here.
        /// </summary>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd(element, false);
        }

        public void Remove(PropertyConfigElement aProperty)
        {
            // Only an element found in the collection leads to a removal by its key; otherwise
            // nothing happens.
            if (BaseIndexOf(aProperty) >= 0)
                BaseRemove(aProperty.PropertyBagKey);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove(string propertyBagKey)
        {
            BaseRemove(propertyBagKey);
        }

        public void Clear()
        {
            BaseClear();
        }

    }
}
