namespace Quatalia.Framework.Logging
{
	#region Namespace Imports

	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.IO;
	using System.Text;
	using Quatalia.Framework.Domain.Exceptions;
	using Quatalia.Framework.Logging.Configuration;
	using Quatalia.Framework.Logging.ExceptionHandlers;
	using Quatalia.Framework.Logging.Exceptions;

	#endregion

	/// <summary>
	/// Takes the place of Console.Error while logging is enabled: an exception written to it goes to
	/// the handlers added for its severity and to those the Quatalia.ExceptionLogging section maps
	/// to it; any other text goes on to the error writer it replaced.
	/// </summary>
	public class ExceptionWriter : TextWriter
	{
		#region Constants

		/// <summary>
		/// Constant for the name of the exception logging configuration section.
		/// </summary>
		const string SECTION_NAME = "Quatalia.ExceptionLogging";

		/// <summary>
		/// Constant for the message of the exception thrown when handlers fail.
		/// </summary>
		const string ERROR_HANDLERS_FAILED = "Exception handlers failed to log the exception: {0}";

		/// <summary>
		/// Constant for the context key naming a failed handler.
		/// </summary>
		const string FORMAT_FAILED_HANDLER = "{0}[{1}]";

		#endregion

		#region Static Data Members

		/// <summary>
		/// The writer installed as Console.Error, or null while logging is disabled.
		/// </summary>
		static ExceptionWriter c_Writer;

		#endregion

		#region Enabling and Disabling

		/// <summary>
		/// Installs a writer as Console.Error, or returns the one already installed.
		/// </summary>
		public static ExceptionWriter EnableLogging()
		{
			lock (typeof(ExceptionWriter))
			{
				if (c_Writer == null)
				{
					c_Writer = new ExceptionWriter(Console.Error);
					Console.SetError(c_Writer);
				}
				return c_Writer;
			}
		}

		/// <summary>
		/// Puts back the error writer that EnableLogging replaced and returns the writer removed,
		/// or null when logging was not enabled.
		/// </summary>
		public static ExceptionWriter DisableLogging()
		{
			lock (typeof(ExceptionWriter))
			{
				ExceptionWriter writer = c_Writer;
				if (writer != null)
				{
					Console.SetError(writer.PreviousError);
					c_Writer = null;
				}
				return writer;
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Adds a handler for exceptions of the default severity, Low.
		/// </summary>
		public void AddHandler(IExceptionHandler handler)
		{
			AddHandler(handler, Severity.Low);
		}

		public void AddHandler(IExceptionHandler handler, Severity severity)
		{
			if (!Handlers.ContainsKey(severity))
			{
				Handlers[severity] = new ArrayList();
			}
			((ArrayList)Handlers[severity]).Add(handler);
		}

		/// <summary>
		/// Returns a copy of the handlers added for the severity.
		/// </summary>
		public ArrayList HandlersFor(Severity severity)
		{
			ArrayList handlers = Handlers[severity] as ArrayList;
			return handlers == null ? new ArrayList() : (ArrayList)handlers.Clone();
		}

		public void ClearHandlers()
		{
			Handlers.Clear();
		}

		public void ClearHandlersMatching(Severity severity)
		{
			Handlers.Remove(severity);
		}

		#endregion

		#region TextWriter Members

		/// <summary>
		/// Logs an exception; anything else is written to the replaced error writer.
		/// </summary>
		public override void WriteLine(object value)
		{
			Exception exception = value as Exception;
			if (exception == null)
			{
				PreviousError.WriteLine(value);
				return;
			}
			Log(exception);
		}

		public override void Write(char value)
		{
			PreviousError.Write(value);
		}

		public override void Write(string value)
		{
			PreviousError.Write(value);
		}

		public override void Flush()
		{
			PreviousError.Flush();
		}

		public override Encoding Encoding
		{
			get { return PreviousError.Encoding; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// When set, handler failures are thrown as an ExceptionWritingException; otherwise they
		/// are dropped.
		/// </summary>
		public bool ThrowExceptionsWhenLogging
		{
			get { return i_ThrowExceptionsWhenLogging; }
			set { i_ThrowExceptionsWhenLogging = value; }
		}

		private TextWriter PreviousError
		{
			get { return i_PreviousError; }
		}

		private Hashtable Handlers
		{
			get { return i_Handlers; }
		}

		private ExceptionLoggingConfiguration Configuration
		{
			get { return i_Configuration; }
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Passes the exception, as an EnterpriseException, to the added and the configured handlers
		/// for its severity; a disabled configuration writes it to the replaced error writer.
		/// </summary>
		private void Log(Exception exception)
		{
			if (!Configuration.IsLoggingEnabled)
			{
				PreviousError.WriteLine(exception);
				return;
			}

			EnterpriseException enterpriseException = exception as EnterpriseException;
			if (enterpriseException == null)
			{
				enterpriseException = new EnterpriseException(exception.Message, exception);
				enterpriseException.Source = exception.Source;
			}

			Hashtable failures = new Hashtable();
			foreach (IExceptionHandler handler in HandlersFor(enterpriseException.Severity))
			{
				Handle(handler, enterpriseException, null, failures);
			}

			foreach (ExceptionHandlerSpecification specification in Configuration.HandlerSpecificationsMatching(enterpriseException.Severity))
			{
				IExceptionHandler handler = null;
				try
				{
					handler = specification.HandlerInstance;
				}
				catch (Exception error)
				{
					failures[String.Format(FORMAT_FAILED_HANDLER, specification.TypeName, failures.Count)] = error.Message;
					continue;
				}
				Handle(handler, enterpriseException, specification.RuntimeSettings, failures);
			}

			if (failures.Count > 0 && ThrowExceptionsWhenLogging)
			{
				throw new ExceptionWritingException(String.Format(ERROR_HANDLERS_FAILED, exception.Message), failures);
			}
		}

		private void Handle(IExceptionHandler handler, EnterpriseException exception, NameValueCollection runtimeSettings, Hashtable failures)
		{
			try
			{
				handler.HandleException(exception, Configuration.CaptureStack, Configuration.RecursiveLogging, runtimeSettings);
			}
			catch (Exception error)
			{
				failures[String.Format(FORMAT_FAILED_HANDLER, handler.GetType().FullName, failures.Count)] = error.Message;
			}
		}

		#endregion

		#region Instance Data Members

		private TextWriter i_PreviousError;
		private Hashtable i_Handlers;
		private bool i_ThrowExceptionsWhenLogging;
		private ExceptionLoggingConfiguration i_Configuration;

		#endregion

		#region Constructor

		/// <summary>
		/// Reads the Quatalia.ExceptionLogging section; without one no handlers are configured.
		/// </summary>
		private ExceptionWriter(TextWriter previousError)
		{
			i_PreviousError = previousError;
			i_Handlers = new Hashtable();
			i_Configuration = ConfigurationManager.GetSection(SECTION_NAME) as ExceptionLoggingConfiguration;
			if (i_Configuration == null)
			{
				i_Configuration = new ExceptionLoggingConfiguration();
			}
		}

		#endregion
	}
}
