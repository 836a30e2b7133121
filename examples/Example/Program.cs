using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Text;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Configuration.Messages;
using Quatalia.Framework.Domain.Collections;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Text;
using Quatalia.Framework.Logging;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Persistence.Exceptions;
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
			ReadSettings();
			if (args.Length > 0 && args[0] == "sql")
			{
				LogExceptionToDatabase();
				SaveAndLoadMessages();
				LoadRegions();
			}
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

		/// <summary>
		/// Reads settings merged from appSettings and Quatalia.AppSettings (whose configMap names
		/// another machine, so its override is left out), and a path relative to the assembly.
		/// </summary>
		private static void ReadSettings()
		{
			Console.WriteLine("Setting Example.Greeting: {0}", ApplicationConfiguration.Settings["Example.Greeting"]);
			Console.WriteLine("Setting Example.SettingsFile: {0}", ApplicationConfiguration.RationalizedPathNamed("Example.SettingsFile"));
			try
			{
				ApplicationConfiguration.RationalizedPathNamed("Example.NoSuchFile");
			}
			catch (ConfigurationErrorsException e)
			{
				Console.WriteLine("Setting Example.NoSuchFile: {0}", e.Message);
			}
		}

		/// <summary>
		/// Loads the message catalog from the database (the SQL Server stand-in), saves a message,
		/// then saves it again with a stale version.
		/// </summary>
		private static void SaveAndLoadMessages()
		{
			MessageBroker broker = new MessageBroker(ApplicationConfiguration.Settings["ConnectionString"]);
			MessageCatalog.Messages = broker.Messages();
			Console.WriteLine("Message catalog: {0} messages, message 1: {1}", MessageCatalog.Messages.Count, MessageCatalog.Messages[1].Text);
			Message message = broker.Save(new Message("Saved by the example."));
			MessageCatalog.Messages = broker.Messages();
			Console.WriteLine("Saved message {0}: {1} ({2} messages)", message.Oid, MessageCatalog.Messages[message.Oid].Text, MessageCatalog.Messages.Count);
			try
			{
				broker.Save(new Message(message.Oid, "Changed from a stale copy.", PersistentModel.NEW_VERSION));
			}
			catch (RecordContentionException e)
			{
				Console.WriteLine("Contention: {0} Stored text: {1}", e.Message, ((Message) e.UpdatedObject).Text);
			}
		}

		/// <summary>
		/// Loads a reference-value list through its stored procedure; the second read comes from
		/// the cache.
		/// </summary>
		private static void LoadRegions()
		{
			ReferenceValueBroker<Region> broker = new ReferenceValueBroker<Region>(ApplicationConfiguration.Settings["ConnectionString"], "AllRegions");
			foreach (Region region in broker.ActiveValues()) Console.WriteLine("Active region {0}: {1}", region.Oid, region.Description);
			foreach (Region region in broker.InactiveValues()) Console.WriteLine("Inactive region {0}: {1}", region.Oid, region.Description);
			Console.WriteLine("Region 2 again, from the cache: {0}", broker.ValueWith(2).Description);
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

	/// <summary>
	/// A reference value loaded by ReferenceValueBroker: OID, Version, Description, DisplayOrder, Active.
	/// </summary>
	[Serializable]
	public class Region : ReferenceValue
	{
		public Region(long oid, byte[] version, string description, long displayOrder, bool active) : base(oid, description, version)
		{
			DisplayOrder = displayOrder;
			IsActive = active;
		}

		public long DisplayOrder { get; set; }
	}
}
