/*
 * Security-specific exception that adds no state or behaviour of its own. Each of its five
 * constructors passes the message, inner exception and severity unchanged to EnterpriseException,
 * so callers can catch security failures apart from other enterprise exceptions.
 */
using System;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Security.Exceptions
{
    [Serializable()] public class SecurityException : EnterpriseException
	{
		#region Constructors

        public SecurityException() : base()
		{ }
		
        public SecurityException(string message) : base(message)
		{ }
		
        public SecurityException(string message, Exception innerException) : base(message, innerException)
		{ }
		
        public SecurityException(string message, Severity severity) : base(message, severity)
		{ }
		
        public SecurityException(string message, Exception innerException, Severity severity) : base(message, innerException, severity)
		{ }

		#endregion // Constructors
	}
}
