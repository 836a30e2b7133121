using System;
using System.Runtime.Serialization;
using System.Collections;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.ToolFramework.Exceptions
{
	/// <summary>
	/// <para>
	/// <c>ConfigurationSettingException</c> signals that a configuration 
	/// setting is missing or invalid.
	/// </para>
	/// </summary>
	public class ConfigurationSettingException : EnterpriseException
	{
		#region | Public Static (Constants) Members |

		/// <summary>
		/// <para>
		/// A format string for the error message, where {0} is the name 
		/// of the missing or invalid setting.
		/// </para>
		/// </summary>
		public const string ERROR_INVALID_SETTING = "Configuration setting {0} is missing or invalid";

		#endregion

		#region | Public (Constructors) Members |

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>ConfigurationSettingException</c>.
		/// </para>
		/// </summary>
		public ConfigurationSettingException() { }

		/// <summary>
		/// <para>Creates a new instance of <c>ConfigurationSettingException</c>.</para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		public ConfigurationSettingException(string message) : base(message) { }

		/// <summary>
		/// <para>Creates a new instance of <c>ConfigurationSettingException</c>.</para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="innerException">
		/// An exception that is the root cause or inner exception of the
		/// <c>ConfigurationSettingException</c>.
		/// </param>
		public ConfigurationSettingException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>ConfigurationSettingException</c>.  In addition 
		/// to an error message string, this constructor will allow you to specify
		/// a severity for the exception.  Setting a severity for the exception 
		/// is required for certain exception/event logging policies.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		public ConfigurationSettingException(string message, Severity severity) : base(message, severity) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>ConfigurationSettingException</c>.  In addition 
		/// to an error message string and an exception context, this constructor 
		/// will allow you to specify a severity for the exception.  Setting a 
		/// severity for the exception is required for certain exception/event 
		/// logging policies.  The new <c>ConfigurationSettingException</c> will  
		/// contain the exception context that was passed to the constructor.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		/// <param name="context">
		/// Additional information about the exception.
		/// </param>
		public ConfigurationSettingException(string message, Severity severity, Hashtable context) : base(message, severity, context) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>ConfigurationSettingException</c>.  In addition 
		/// to an error message string and an underlying root cause exception, 
		/// this constructor will allow you to specify
		/// a severity for the exception.  Setting a severity for the exception 
		/// is required for certain exception/event logging policies.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="innerException">
		/// An exception that is the root cause or inner exception of the
		/// <c>ConfigurationSettingException</c>.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		public ConfigurationSettingException(string message, Exception innerException, Severity severity) : base(message, innerException, severity) { }

		/// <summary>
		/// <para>
		/// Creates a new instance of <c>ConfigurationSettingException</c>.  In addition 
		/// to an error message string, an underlying root cause exception, 
		/// and an exception context, this constructor 
		/// will allow you to specify a severity for the exception.  Setting a 
		/// severity for the exception is required for certain exception/event 
		/// logging policies.  The new <c>ConfigurationSettingException</c> will  
		/// contain the exception context that was passed to the constructor.
		/// </para>
		/// </summary>
		/// <param name="message">
		/// An error message to be contained within the exception.
		/// </param>
		/// <param name="innerException">
		/// An exception that is the root cause or inner exception of the
		/// <c>ConfigurationSettingException</c>.
		/// </param>
		/// <param name="severity">
		/// A severity specification for this exception.
		/// </param>
		/// <param name="context">
		/// Additional information about the exception.
		/// </param>
		public ConfigurationSettingException(string message, Exception innerException, Severity severity, Hashtable context) : base(message, innerException, severity, context) { }

		#endregion

		#region | Public (Other) Members |

		/// <summary>
		/// Constructor is required to meet .NET standards for serializable exceptions.
		/// </summary>
		/// <param name="info">Serialization object for the base class.</param>
		/// <param name="context">Streaming context for the base class.</param>
		public ConfigurationSettingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion
	}
}
