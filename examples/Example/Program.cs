using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using Quatalia.Framework.Domain.Collections;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Text;
using Quatalia.Framework.Logging;
using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Rules;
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
			LogExceptionToEventLog();
			RunRule();
			ExportReport();
			SortAndFillTemplate();
			if (args.Length > 0 && args[0] == "sql") LogExceptionToDatabase();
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
		/// Needs the SQL Server stand-in: records the application's startup and context, logs an
		/// exception written to Console.Error to the database, reads it back by id and by date range,
		/// and records the shutdown.
		/// </summary>
		private static void LogExceptionToDatabase()
		{
			ApplicationLogService service = ApplicationLogService.Service;
			long instance = service.RegisterApplicationStartup("Example", "1.0", "sql");
			service.SetApplicationContext(instance, "User", Environment.UserName);
			Console.WriteLine("Application instance {0} started", instance);

			SQLLogHandler handler = new SQLLogHandler();
			ExceptionWriter.EnableLogging().AddHandler(handler, Severity.Medium);
			EnterpriseException e = new EnterpriseException("The invoice run failed.", Severity.Medium);
			e.AddContextItem("Invoice", "2026-117");
			try { throw e; }
			catch (EnterpriseException caught) { Console.Error.WriteLine(caught); }
			ExceptionWriter.DisableLogging();
			long id = long.Parse(e.Context["Exception.OID"].ToString());

			ExceptionReader reader = ExceptionReader.EnableLogReading();
			reader.AddHandler(handler);
			foreach (EnterpriseException read in reader.Read(new ExceptionIDSearchCriteria(id)))
			{
				Console.WriteLine("Logged exception {0}: {1}, Invoice={2}", id, read.Message, read.Context["Invoice"]);
			}
			Console.WriteLine("Exceptions logged today: {0}", reader.Read(new ExceptionDateRangeSearchCriteria(DateTime.Today, DateTime.Today.AddDays(1))).Count);

			service.RegisterApplicationShutdown(instance);
			Console.WriteLine("Application instance {0} shut down", instance);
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

		private static void RunRule()
		{
			RuleEngine engine = new RuleEngine();
			engine.AddRule(new CaseManagerRule());
			foreach (string name in new string[] { "Johnson", "Smith" })
			{
				Hashtable data = new Hashtable();
				data["Patient.Name"] = name;
				data["Patient.IsInpatient"] = true;
				Console.WriteLine("Rule for {0}:", name);
				engine.RunOn(data, typeof(CaseManagerRule).FullName);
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

		/// <summary>
		/// Sorts entries by a property path, then fills a text template from a context.
		/// </summary>
		private static void SortAndFillTemplate()
		{
			ArrayList orders = new ArrayList();
			orders.Add(new DictionaryEntry("Cole", 250m));
			orders.Add(new DictionaryEntry("Abel", 975m));
			orders.Add(new DictionaryEntry("Bose", 40m));
			orders.Sort(new Sorter(SortOrder.Descending, "Value"));
			foreach (DictionaryEntry order in orders) Console.WriteLine("Order of {0}: {1}", order.Key, order.Value);

			Template template = new Template("Shipping note", "Dear <%#name#%>, your order ships on <%#date{MM/dd/yyyy}#%>.");
			Hashtable context = new Hashtable();
			context["name"] = ((DictionaryEntry) orders[0]).Key;
			context["date"] = new DateTime(2026, 12, 24);
			Console.WriteLine(template.Substitute(context));
		}
	}

	/// <summary>
	/// Patient.Name STARTSWITH "J" AND Patient.IsInpatient: assigns a case manager when it holds.
	/// </summary>
	[Serializable]
	public class CaseManagerRule : ActivityRule
	{
		protected override RuleContext CreateContextUsing(Hashtable data)
		{
			RuleContext context = base.CreateContextUsing(data);
			context.AddElement(new Variable("Patient.Name", (string) data["Patient.Name"]));
			context.AddElement(new Variable("Prefix", "J"));
			context.AddElement(new Proposition("Patient.IsInpatient", (bool) data["Patient.IsInpatient"]));
			return context;
		}

		protected override void CreateRuleElements()
		{
			AddElement(new Variable("Patient.Name"));
			AddElement(new Variable("Prefix"));
			AddElement(Operator.OperatorNamed("STARTSWITH"));
			AddElement(new Proposition("Patient.IsInpatient"));
			AddElement(Operator.OperatorNamed("AND"));
		}

		protected override void Activity(Hashtable ruleData)
		{
			Console.WriteLine("  holds: case manager assigned to {0}", ruleData["Patient.Name"]);
		}
	}
}
