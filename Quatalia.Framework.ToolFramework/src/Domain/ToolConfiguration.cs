/*
 * Holds tool settings as static, process-wide state that ToolBox.LoadSettings fills and other code
 * reads. Settings stays null until a ToolBox has loaded, so IntValueFromConfig throws if called
 * earlier.
 */
using System;
using System.Collections.Specialized;
using Quatalia.Framework.ToolFramework.Exceptions;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// Summary description for ToolConfiguration.
	/// </summary>
	[Serializable]
	public sealed class ToolConfiguration
	{
		private static StringDictionary s_Settings;
		private static string s_ConfigFileName;

		/// <summary>
		/// A missing or empty key yields 0 rather than an error. Only a present value that
		/// Convert.ToInt32 rejects, such as "12x" or one beyond Int32 range, raises
		/// ConfigurationSettingException.
		/// </summary>
		public static int IntValueFromConfig(string configKey) 
		{
			int configValue = 0;
			string val = Settings[configKey];
			if(!(val == null || val.Length <= 0))
			{
				try
				{
					configValue = Convert.ToInt32(val);
				}
				catch(Exception ex)
				{
					throw new ConfigurationSettingException (string.Format( "Configuration setting {0} is missing or invalid", configKey), ex);
				}
			}
			return configValue;
		}


		public static StringDictionary Settings
		{
			get{ return s_Settings; }
			set{ s_Settings = value; }
		}


		public static string ConfigFileName
		{
			get{ return s_ConfigFileName; }
			set{ s_ConfigFileName = value; }
		}


		private ToolConfiguration()
		{
		}
	}
}
