/*
 * Declares the message templates for the logging service's exception type, plus a parameterless
 * constructor. Four templates hold one composite-format placeholder {0} for a single detail value;
 * the missing-connection-string message has none.
 */
using System;
using Quatalia.Framework.Domain.Exceptions;
using System.Runtime.Serialization;

namespace Quatalia.Framework.Logging.Exceptions
{
    /// <summary>
    /// The message constants and the parameterless constructor; ApplicationLogServiceException.cs
    /// holds the other constructors.
    /// </summary>
    public partial class ApplicationLogServiceException : EnterpriseException
    {
        //--------------------------------------------------------------------------
        // String Constants
        //--------------------------------------------------------------------------
        public const String ERROR_COULD_NOT_START = "Application Logging Service failed to start: {0}";
        /// <summary>
        /// Names a failure to register the startup event, which is separate from the general start
        /// failure above.
        /// </summary>
        public const String ERROR_APPLICATION_STARTUP = "Application Logging Service failed to register Application Startup Event: {0}";
        /// <summary>
        /// The counterpart of the startup message, for registering the shutdown event.
        /// </summary>
        public const String ERROR_APPLICATION_SHUTDOWN = "Application Logging Service failed to register Application Shutdown Event: {0}";
        public const String ERROR_SET_APPLICATION_CONTEXT = "Application Logging Service failed to set Application Context Item: {0}";
        /// <summary>
        /// Has no placeholder, so the text stays the same and needs no argument.
        /// </summary>
        public const String ERROR_CONNECTION_STRING_MISSING = "Connection string configuration setting is missing";

        //--------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------
        public ApplicationLogServiceException() { }
    }
}
