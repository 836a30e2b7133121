using System;
using System.Collections;
using System.Diagnostics;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Logging;
using Quatalia.Framework.Logging.ExceptionHandlers;

namespace Example
{
	/// <summary>
	/// Calls the framework as a caller would, one job after another.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			RaiseEnterpriseException();
			LogExceptionToEventLog();
			return 0;
		}

		private static void RaiseEnterpriseException()
		{
			try
			{
				EnterpriseException inner = new EnterpriseException("The order could not be saved.", Severity.High);
				inner.AddContextItem("OrderId", "42");
				throw new EnterpriseException("Checkout failed.", inner, Severity.Medium);
			}
			catch (EnterpriseException e)
			{
				e.AssemblyName = e.DetermineAssemblyName();
				Console.WriteLine("Exception: {0} (severity {1})", e.Message, e.Severity);
				Console.WriteLine("Inner:     {0}", e.InnerException.Message);
				Console.WriteLine("Server: {0}, identity: {1}, app domain: {2}", e.Server, e.WindowsIdentity, e.AppDomainName);
				Console.WriteLine("Assembly:  {0}", e.AssemblyName);
				foreach (DictionaryEntry entry in e.Context) Console.WriteLine("Context:   {0} = {1}", entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Routes Console.Error through ExceptionWriter, which hands a Medium exception to an
		/// EventLogHandler, then reads the entry back from the Application log.
		/// </summary>
		private static void LogExceptionToEventLog()
		{
			ExceptionWriter writer = ExceptionWriter.EnableLogging();
			writer.AddHandler(new EventLogHandler(), Severity.Medium);
			try
			{
				EnterpriseException e = new EnterpriseException("The nightly import stopped.", Severity.Medium);
				e.AddContextItem("File", "orders.csv");
				throw e;
			}
			catch (EnterpriseException e)
			{
				Console.Error.WriteLine(e);
			}
			ExceptionWriter.DisableLogging();

			EventLog log = new EventLog("Application");
			EventLogEntry entry = log.Entries[log.Entries.Count - 1];
			Console.WriteLine("Event log entry {0} from {1}:", entry.Index, entry.Source);
			Console.WriteLine(entry.Message);
		}
	}
}
