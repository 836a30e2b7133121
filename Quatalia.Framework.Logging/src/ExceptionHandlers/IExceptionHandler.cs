using System;
using System.Collections;
using System.Collections.Specialized;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging.ExceptionHandlers
{
	/// <summary>
	/// Defines the members that provide functionality to log <b>EnterpriseExceptions</b>
	/// </summary>
	/// <seealso cref="EnterpriseException"/>
	/// <date>02/24/05</date>
	public interface IExceptionHandler
	{
		/// <summary>
		/// Logs an <b>EnterpriseException</b>.
		/// </summary>
		/// <param name="exception"><see cref="EnterpriseException"/> object that needs to be logged.</param>
		[Obsolete("Use the other explicit HandleException method instead")]
		void HandleException(EnterpriseException exception);
        
		/// <summary>
		/// runtimeSettings may be null; implementations then fall back to their own configured
		/// values.
		/// </summary>
		void HandleException(EnterpriseException exception, bool captureStack,bool recursiveLogging, NameValueCollection runtimeSettings);

		/// <summary>
		/// Returns a list of matching logged exceptions rebuilt from storage, each with its stored
		/// context entries.
		/// </summary>
		ArrayList ExceptionsFor(ExceptionSearchCriteria criteria);
	}
}
