/*
 * Reports a failed logon as a Critical EnterpriseException; the one-argument constructor wraps the
 * cause with a fixed default message.
 */
using System;

using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices.Exceptions {
	[Serializable]
	public class LogonException : EnterpriseException {
		private const string DEFAULT_MESSAGE = "Logon failure: unknown user name or bad password.";

		public LogonException(Exception innerException)
			: this(DEFAULT_MESSAGE, innerException, Severity.Critical) {
		}

		public LogonException(string message, Exception innerException, Severity severity)
			: base(message, innerException, severity) {

		}
	}
}
