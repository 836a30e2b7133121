/*
 * Writes an EnterpriseException to the Windows event log as a single Error entry. HandleException
 * first picks the log name and event source, taking runtime settings first and then the handler's
 * LogName or the exception's Source. It registers the source under that log if the source is
 * unknown, builds a multi-line labelled text from the exception, and writes it. The one-argument
 * overload uses the CaptureStack property, no inner-exception chain and no runtime settings.
 * Searching stored exceptions is not supported.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using Quatalia.Framework.Domain;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging.ExceptionHandlers
{
	/// <summary>
	/// Handles exceptions by writing them to the Event Log.  By default it will write them to
	/// the Application Event Log.
	/// </summary>
	[Serializable]
	public class EventLogHandler : IExceptionHandler
	{
        #region Constants
        /// <summary>
        /// Defaults used by the parameterless constructor, plus the fallback source name when
        /// neither settings nor the exception supply one.
        /// </summary>
        private const bool DEFAULT_STACK_OPTION = true;
        private const string DEFAULT_LOG_NAME = "Application";
        private const string DEFAULT_SOURCE_NAME = "Unknown .NET Application";

        /// <summary>
        /// Labels and separators assembled by LogEntryFor; each section after the first is preceded
        /// by NEW_LINE.
        /// </summary>
        private const string EXCEPTION_LABEL = "Exception: \n";
        private const string NEW_LINE = "\n";
        private const string SEVERITY_LABEL = "Severity: ";
        private const string SOURCE_LABEL = "Source: ";
        private const string SERVER_LABEL = "Server: ";
        private const string WINDOWS_IDENTITY_LABEL = "Windows Identity: ";
        private const string THREAD_IDENTITY_LABEL = "Thread Identity: ";
        private const string ASSEMBLY_LABEL = "Assembly: ";
        private const string APP_DOMAIN_LABEL = "AppDomain: ";
        private const string STACK_TRACE_LABEL = "Stack Trace: \n";
        private const string CONTEXT_LABEL = "Context: \n";
        private const string PREFIX_INNER_MESSAGE = "\n-->";
        /// <summary>
        /// Each context pair is written indented on its own line, e.g. "    Key1=Value1".
        /// </summary>
        private const string FORMAT_CONTEXT_ITEM = "    {0}={1}\n";

        /// <summary>
        /// Keys looked up in the runtimeSettings collection passed to HandleException; they
        /// override the log name and source for that one call.
        /// </summary>
        private const string SOURCE_SETTING = "EventLog.Source";
        private const string LOGNAME_SETTING = "EventLog.LogName";
        #endregion

        #region Private Member Variables
        private bool i_CaptureStack;
        private string i_LogName;
        #endregion

		#region Interface Implementation: IExceptionHandler
        public void HandleException(EnterpriseException exception)
		{
			// Inner exception messages are left out, and no runtime settings are supplied.
			HandleException(exception, CaptureStack, false, null);
		}

        public void HandleException(EnterpriseException exception, bool captureStack, bool recursiveLogging, NameValueCollection runtimeSettings)
        {
            string logName = LogNameUsing(runtimeSettings);
            string source = ExceptionSourceUsing(exception, runtimeSettings);

            // Must run before WriteEntry, which writes by source name. The log name is used only
            // when the source is first created, so an existing source keeps the log it was
            // registered with.
            EnsureSourceExists(logName, source);

            string logEntry = LogEntryFor(exception, captureStack, recursiveLogging);

            // The entry type is always Error; the exception's Severity appears only inside the
            // text.
            EventLog.WriteEntry(source, logEntry, EventLogEntryType.Error);
        }

        public ArrayList ExceptionsFor(ExceptionSearchCriteria criteria)
        {
            // Throws NotSupportedException for any criteria, because reading exceptions back from
            // the event log is not offered.
            throw new NotSupportedException();
		}
		#endregion

		#region Public Peroperties
		public bool CaptureStack
		{
			get { return i_CaptureStack; }
			set { i_CaptureStack = value; }
		}

        public string LogName
		{
			get { return i_LogName; }
			set { i_LogName = value; }
		}
		#endregion

        #region Private Behavior

        private void EnsureSourceExists(string logName, string source)
        {
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, logName);
            }
        }

        private string ExceptionSourceUsing(Exception exception, NameValueCollection runtimeSettings)
        {
            // RuntimeSettingNamed never returns null, but an empty string still counts as "not
            // specified".
            string exceptionSource = RuntimeSettingNamed(runtimeSettings, SOURCE_SETTING);
            // Precedence is runtime setting, then exception.Source (the inner exception's when this
            // one was never thrown), then the fixed default, so the source is never null or empty.
            bool sourceSpecified = exceptionSource != null && !exceptionSource.Equals(String.Empty);

            if (!sourceSpecified) exceptionSource = exception.Source ?? (exception.InnerException == null ? null : exception.InnerException.Source);

            sourceSpecified = exceptionSource != null && exceptionSource.Length != 0;
            if (!sourceSpecified) exceptionSource = DEFAULT_SOURCE_NAME;

            return exceptionSource;
        }

        /// <summary>
        /// Sections appear in a fixed order: message, server, identities, AppDomain, assembly,
        /// source and severity. Context and stack trace follow only when present or requested.
        /// </summary>
        private string LogEntryFor(EnterpriseException exception, bool captureStack, bool recursiveLogging)
        {
            StringBuilder logEntry = new StringBuilder();

            logEntry.Append(EXCEPTION_LABEL);
            logEntry.Append(MessageFrom(exception, recursiveLogging));
            logEntry.Append(NEW_LINE);
            logEntry.Append(SERVER_LABEL);
            logEntry.Append(exception.Server);
            logEntry.Append(NEW_LINE);
            logEntry.Append(WINDOWS_IDENTITY_LABEL);
            logEntry.Append(exception.WindowsIdentity);
            logEntry.Append(NEW_LINE);
            logEntry.Append(THREAD_IDENTITY_LABEL);
            logEntry.Append(exception.ThreadIdentity);
            logEntry.Append(NEW_LINE);
            logEntry.Append(APP_DOMAIN_LABEL);
            logEntry.Append(exception.AppDomainName);

            // Side effect: an empty AssemblyName on the passed exception is filled in permanently,
            // not just for this entry.
            if (exception.AssemblyName.Equals(String.Empty)) exception.AssemblyName = exception.DetermineAssemblyName();
            logEntry.Append(NEW_LINE);
            logEntry.Append(ASSEMBLY_LABEL);
            logEntry.Append(exception.AssemblyName);
            logEntry.Append(NEW_LINE);
            logEntry.Append(SOURCE_LABEL);
            // An exception that was never thrown and had no Source set prints an empty source
            // line.
            logEntry.Append(exception.Source == null ? String.Empty : exception.Source);
            logEntry.Append(NEW_LINE);
            logEntry.Append(SEVERITY_LABEL);
            logEntry.Append(exception.Severity);

			// The Context section is omitted for a null or empty context. Pairs with a null key or
			// null value are skipped silently.
			if (exception.Context != null && exception.Context.Count > 0)
			{
				logEntry.Append(NEW_LINE);
				logEntry.Append(CONTEXT_LABEL);
				foreach (DictionaryEntry entry in exception.Context)
				{
					if (entry.Key != null && entry.Value != null)
                        logEntry.AppendFormat(FORMAT_CONTEXT_ITEM, entry.Key.ToString(), entry.Value.ToString());
				}
			}

			// A null stack trace, as on an exception that was never thrown, yields an empty
			// section rather than being omitted.
			if (captureStack)
			{
				logEntry.Append(NEW_LINE);
				logEntry.Append(STACK_TRACE_LABEL);
				logEntry.Append(exception.StackTrace == null ? String.Empty : exception.StackTrace.Trim());
			}
			
			return logEntry.ToString();
        }

        /// <summary>
        /// Example: with no "EventLog.LogName" entry, the handler's LogName is used, which is
        /// "Application" for the parameterless constructor.
        /// </summary>
        private string LogNameUsing(NameValueCollection runtimeSettings)
        {
            string logName = RuntimeSettingNamed(runtimeSettings, LOGNAME_SETTING);
            if (logName == null || logName.Equals(String.Empty)) logName = LogName;

            return logName;
        }

        /// <summary>
        /// With recursiveLogging set, each inner message is appended after "\n--&gt;", e.g.
        /// "Outer\n--&gt;Middle\n--&gt;Inner". Otherwise only the top message is returned.
        /// </summary>
        private string MessageFrom(Exception exception, bool recursiveLogging)
        {
            StringBuilder message = new StringBuilder();
            message.Append(exception.Message);

            if (recursiveLogging)
            {
                Exception inner = exception.InnerException;
                while (inner != null)
                {
                    message.Append(PREFIX_INNER_MESSAGE);
                    message.Append(inner.Message);
                    inner = inner.InnerException;
                }
            }

            return message.ToString();
        }

        /// <summary>
        /// Returns an empty string for a null collection or a missing key, never null.
        /// </summary>
        private string RuntimeSettingNamed(NameValueCollection runtimeSettings, string settingName)
        {
            string setting = String.Empty;

            if (runtimeSettings != null) setting = runtimeSettings[settingName];
            if (setting == null) setting = String.Empty;

            return setting;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults to the Application log with stack capture enabled.
        /// </summary>
        public EventLogHandler() : this(DEFAULT_LOG_NAME, DEFAULT_STACK_OPTION)
        {
        }

        public EventLogHandler(string logName, bool captureStack)
        {
            LogName = logName;
            CaptureStack = captureStack;
        }
        #endregion
	}
}
