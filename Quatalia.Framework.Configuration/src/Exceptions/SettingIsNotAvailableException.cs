/*
 * Reports an invalid or missing configuration setting. Every constructor records the setting's
 * name as a context item, so the name is kept even when a caller supplies its own message.
 */
using System;
using Quatalia.Framework.Domain.Exceptions;
namespace Quatalia.Framework.Configuration.Exceptions
{
	/// <summary>SettingIsNotAvailableException</summary>
	public class SettingIsNotAvailableException : EnterpriseException
	{

		#region Exception Messages

		/// <summary>
		/// String.Format fills the slot: settingName "Timeout" gives "Configuration setting Timeout
		/// is invalid.", and a null name leaves the slot empty.
		/// </summary>
		public const string 	DEFAULT_EXCEPTION           = "Configuration setting {0} is invalid.";
		#endregion Exception Messages


		#region Context Constants

		private const string	CONTEXT_SETTING_NAME  = "Configuration Setting";
		#endregion Context Constants

		#region Constructors

		public SettingIsNotAvailableException(string settingName) : base(String.Format(DEFAULT_EXCEPTION, settingName), Severity.Information)
		{
			// All four constructors add this same context entry; new overloads need it too or the
			// setting name is lost.
			AddContextItem(CONTEXT_SETTING_NAME, settingName);
		}

		public SettingIsNotAvailableException(string settingName, string message) : base(message, Severity.Information)
		{
			AddContextItem(CONTEXT_SETTING_NAME, settingName);
		}

		public SettingIsNotAvailableException(string settingName, Severity severity) : base(string.Format(DEFAULT_EXCEPTION, settingName), severity)
		{
			AddContextItem(CONTEXT_SETTING_NAME, settingName);
		}

		public SettingIsNotAvailableException(string settingName, string message, Severity severity) : base(message, (Exception)null, severity)
		{
			AddContextItem(CONTEXT_SETTING_NAME, settingName);
		}
		
		#endregion Constructors
	}
}
