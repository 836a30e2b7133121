using Quatalia.Framework.Domain.Exceptions;

using System;


using System.Runtime.Serialization;




namespace Quatalia.Framework.Domain.ToolFramework.Exceptions
{
	/// <summary>
	/// Represents an exception that occurs due to one or more ConfigSettings not being defined in 
	/// the application configuration file.  
	/// </summary>
	public class ConfigurationSettingException : EnterpriseException
	{
		#region Constants and Enumerations

        /// <summary>
        /// Format string with one {0} slot for the setting's name. For example,
        /// string.Format(ERROR_INVALID_SETTING, "Timeout") gives "Configuration setting Timeout is
        /// missing or invalid".
        /// </summary>
        public const string ERROR_INVALID_SETTING = "Configuration setting {0} is missing or invalid";

		#endregion Constants and Enumerations
	
		#region Constructors and Destructors

        /// <summary>
        /// Default constructor.  The severity is not specified if this constructor
        /// is used, which means it will inherit the severity off its parent.
        /// </summary>
		public ConfigurationSettingException() : base()
		{
            
		}

        /// <summary>
        /// This constructor takes just a message, since the severity is not
        /// specified it will inherit it from its parent.
        /// </summary>
        public ConfigurationSettingException(string message) : base(message)
        {

        }

        /// <summary>
        /// This constructor takes an exception in this case, since the severity is not
        /// specified it will inherit it from its parent.
        /// </summary>
        public ConfigurationSettingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor takes a message and a severity.
        /// </summary>
        public ConfigurationSettingException(string message, Severity severity) : base(message, severity)
        {
        }

        /// <summary>
        /// Just the message, the severity and the context.
        /// </summary>
        public ConfigurationSettingException(string message, Severity severity, System.Collections.Hashtable context) : base(message, severity, context)
        {
        }

        /// <summary>
        /// Here we also include a severity exception,
        /// </summary>
        public ConfigurationSettingException(string message, Exception innerException, Severity severity) : base(message, innerException, severity)
        {
        }
        
        /// <summary>
        /// This constructor just takes a message, severity and context, in adition to the exception.
        /// </summary>
        public ConfigurationSettingException(string message, Exception innerException, Severity severity, System.Collections.Hashtable context) : base(message, innerException, severity, context)
        {
        }

        /// <summary>
        /// Serialization constructor that lets the runtime rebuild this exception when it crosses a
        /// serialization boundary. It adds nothing to the base class state.
        /// </summary>
        public ConfigurationSettingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion Constructors and Destructors
	}
}
