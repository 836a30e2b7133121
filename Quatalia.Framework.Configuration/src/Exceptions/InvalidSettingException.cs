using System.Web;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Configuration.Exceptions
{
	/// <summary>
	/// When an invalid setting is used
	/// </summary>
	public class InvalidSettingException : EnterpriseException
	{
		#region Constants

		/// <summary>
		/// The default message to display
		/// </summary>
		public const string DEFAULT_EXCEPTION = "Configuration setting {0} is invalid.";

		/// <summary>
		/// The key under which the setting name is stored in the exception context by every
		/// constructor.
		/// </summary>
		private const string CONTEXT_SETTING_NAME = "Configuration Setting";
		#endregion

		#region Constructors
		/// <summary>
		/// Basic constructor
		/// </summary>
		/// <param name="settingName">The configuration setting that is invalid</param>
		public InvalidSettingException( string settingName ) : 
			base( string.Format( DEFAULT_EXCEPTION, settingName ) )
		{
			// Every constructor records the setting name as context even when a custom message
			// takes the place of the default one.
			AddContextItem( CONTEXT_SETTING_NAME, settingName );
		}
		/// <summary>
		/// Constructor -- with setting name and a message to show
		/// </summary>
		/// <param name="settingName">The configuration setting that is invalid</param>
		/// <param name="message">The user-friendly message to show</param>
		public InvalidSettingException( string settingName, string message ) : 
			base( message )
		{
			AddContextItem( CONTEXT_SETTING_NAME, settingName );
		}
		/// <summary>
		/// Constructor -- specify severity
		/// </summary>
		/// <param name="settingName">The configuration setting that is invalid</param>
		/// <param name="severity">The severity of the exception</param>
		public InvalidSettingException( string settingName, Severity severity ) 
			: base( string.Format( DEFAULT_EXCEPTION, settingName ), severity )
		{
			AddContextItem( CONTEXT_SETTING_NAME, settingName );
		}
		/// <summary>
		/// Constructor -- specify severity and default message
		/// </summary>
		/// <param name="settingName">The configuration setting that is invalid</param>
		/// <param name="message">The message to display</param>
		/// <param name="severity">The severity of the exception</param>
		public InvalidSettingException( string settingName, string message, Severity severity ) 
			: base( message, null, severity )
		{
			// The inner exception is passed as null, so this overload never wraps another
			// exception.
			AddContextItem( CONTEXT_SETTING_NAME, settingName );
		}
		#endregion
	}
}
