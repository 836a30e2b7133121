/*
 * Holds tool settings in process-wide static state: a string dictionary of settings and the name
 * of the configuration file, both set by callers. IntValueFromConfig reads an integer from
 * Settings, which must be assigned first because lookup on a null dictionary fails.
 */
using System;
using System.Collections.Specialized;
using Quatalia.Framework.Domain.ToolFramework.Exceptions;

namespace Quatalia.Framework.Domain.ToolFramework
{
    /// <summary>
    /// Flyweight pattern used by global tool configuration.
    /// Used to transport configuration between tool and external configuration doc.
    /// </summary>
    [Serializable]
    public sealed class ToolConfiguration
    {
        private static StringDictionary s_Settings;
        private static string s_ConfigFileName;

        public static int IntValueFromConfig(string configKey)
        {
            int rValue             = 0;
            string rConfigSetting  = Settings[configKey];
            // A missing or empty key yields 0 instead of an error. StringDictionary keys match
            // regardless of case.
            if (rConfigSetting != null && rConfigSetting.Length > 0)     
            {
                try
                {
                    // "250" gives 250. Text such as "abc", or a value beyond Int32 range, fails
                    // and is rethrown as ConfigurationSettingException.
                    rValue = Convert.ToInt32(rConfigSetting);
                }
                catch (Exception ex)
                {
                    throw new ConfigurationSettingException( 
                        string.Format("Configuration setting {0} is missing or invalid",
                        configKey), ex);
                }
            }
            return rValue;
        }

        public static StringDictionary Settings
        {
            get
            {
                return s_Settings;
            }
            set
            {
                s_Settings = value;
            }
        }

        public static string ConfigFileName
        {
            get
            {
                return s_ConfigFileName;
            }
            set
            {
                s_ConfigFileName = value;
            }
        }

        /// <summary>
        /// Private, so the type is used only through its static members.
        /// </summary>
        private ToolConfiguration()
        {
        }
    }
}
