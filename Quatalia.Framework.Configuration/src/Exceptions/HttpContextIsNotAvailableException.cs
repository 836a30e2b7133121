/*
 * Signals that server-based configuration can't be resolved because no HTTP context exists.
 * Constructors without a severity default to Information, and those without a message use
 * DEFAULT_EXCEPTION.
 */
using System;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Configuration.Exceptions
{
	/// <summary>HttpContextIsNotAvailableException</summary>
	public class HttpContextIsNotAvailableException : EnterpriseException
	{
		#region Exception Messages

		public const string DEFAULT_EXCEPTION = "HttpContext is not available. Cannot determine Server based configuration.";
		public HttpContextIsNotAvailableException() :  base(DEFAULT_EXCEPTION, Severity.Information){}
		public HttpContextIsNotAvailableException(string message) :  base(message, Severity.Information){}
		public HttpContextIsNotAvailableException(Severity severity) :  base(DEFAULT_EXCEPTION, severity){}
		/// <summary>
		/// The cast selects the base overload that takes an inner exception, passing none.
		/// </summary>
		public HttpContextIsNotAvailableException(string message, Severity severity) :  base(message, (Exception)null, severity){}
		#endregion
	}
}
