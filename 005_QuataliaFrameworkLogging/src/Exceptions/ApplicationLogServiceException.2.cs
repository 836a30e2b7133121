using System;
using Quatalia.Framework.Domain.Exceptions;
using System.Runtime.Serialization;

namespace Quatalia.Framework.Logging.Exceptions
{
    /// <summary>
    /// Serializable and the (info, context) constructor work together so this exception can be
    /// serialized across AppDomain or remoting boundaries; removing either breaks deserialization.
    /// </summary>
    [Serializable]
    public class ApplicationLogServiceException : EnterpriseException
    {
        //--------------------------------------------------------------------------
        // String Constants
        //--------------------------------------------------------------------------
        public const String ERROR_COULD_NOT_START = "Application Logging Service failed to start: {0}";
        /// <summary>
        /// The {0} in these messages is meant to be filled through String.Format; the
        /// connection-string message below takes no argument.
        /// </summary>
        public const String ERROR_APPLICATION_STARTUP = "Application Logging Service failed to register Application Startup Event: {0}";
        public const String ERROR_APPLICATION_SHUTDOWN = "Application Logging Service failed to register Application Shutdown Event: {0}";
        public const String ERROR_SET_APPLICATION_CONTEXT = "Application Logging Service failed to set Application Context Item: {0}";
        public const String ERROR_CONNECTION_STRING_MISSING = "Connection string configuration setting is missing";

        //--------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------
        public ApplicationLogServiceException() { }
        public ApplicationLogServiceException( String message ) : base( message ) { }
        public ApplicationLogServiceException( String message, Exception innerException ) : base( message, innerException ) { }
        public ApplicationLogServiceException( String message, Severity severity ) : base( message, severity ) { }
        public ApplicationLogServiceException( String message, Exception innerException, Severity severity ) : base( message, innerException, severity ) { }
        /// <summary>
        /// The runtime uses this constructor when deserializing the exception.
        /// </summary>
        public ApplicationLogServiceException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }
    }
}
