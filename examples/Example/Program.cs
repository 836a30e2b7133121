using System;
using System.Collections;
using System.Text;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Reports;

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
			ExportReport();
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

		private static void ExportReport()
		{
			SalesReport report = new SalesReport();
			((ComponentOneProvider) report.Provider).ReportLocatorConfigKey = "Example.ReportPath";
			foreach (ExportFormat format in report.AvailableExportFormats())
			{
				byte[] bytes = report.GenerateExportStream(format);
				Console.WriteLine("Report {0} exported as {1}, {2} bytes:", report.Name, format, bytes.Length);
				Console.Write(Encoding.UTF8.GetString(bytes));
			}
		}
	}
}
