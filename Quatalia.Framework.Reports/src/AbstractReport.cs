/*
 * Base class for reports that hands rendering, export and subreport binding to an IReportProvider.
 * The provider is loaded from an assembly path and class name, which come from configuration or
 * from arguments, or it is passed in directly. Every constructor throws ProviderNotLoadedException
 * if it ends up without a provider. Subclasses supply the data set and the parameter table. The
 * data set is built on first access and cached until PurgeReportData clears it, while the
 * parameters are rebuilt on every call.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

using Quatalia.Framework;
using Quatalia.Framework.Configuration;


namespace Quatalia.Framework.Reports {
	[Serializable()]
	public abstract class AbstractReport {
		/// <summary>
		/// Settings keys that the parameterless constructor reads to find the provider assembly and
		/// class.
		/// </summary>
		private const string CONFIG_PROVIDER_PATH = "Reports.Provider.Path";
		private const string CONFIG_PROVIDER_CLASS = "Reports.Provider.Class";

		private const string ERR_NO_PROVIDER_LOADED = "Reports Error - Reports Provider is not loaded";
		/// <summary>
		/// {0} receives the message of the exception caught while loading the provider.
		/// </summary>
		private const string ERR_LOADING_PROVIDER = "Reports Error - Could not load Provider: {0}";

		private const string ERROR_INVALID_PROVIDER_PATH = "Reports Error - Path to Reports Provider is missing or invalid";
		private const string ERROR_INVALID_PROVIDER_CLASS = "Reports Error - Classname of Reports Provider is missing or invalid";

		
		/// <summary>
		/// Every constructor sets this and throws if it is null, but the public setter can still
		/// replace it later.
		/// </summary>
		private IReportProvider i_Provider;
		private AbstractCriteria i_Criteria;
		private string i_CriteriaPageURL;
		private string i_ReportPageURL;
		private string i_Name;
		private string i_Title;
		private string i_ReportType;
		private string i_ReportLocatorConfigKey;
		/// <summary>
		/// Cache behind the DataSet property; null means the data has not been built yet.
		/// </summary>
		private DataSet i_DataSet;


		public abstract DataSet CreateReportData();
		public abstract Hashtable CreateReportParameters();


		/// <summary>
		/// Parameters are rebuilt for this call, while the data comes from the cached DataSet.
		/// </summary>
		public virtual void RenderOn(WebControl reportViewer) {
			Hashtable parms = CreateReportParameters();
			Provider.RenderOn(Name, parms, DataSet, reportViewer);
		}


		public virtual byte[] GenerateExportStream(ExportFormat format) {
			Hashtable parms = CreateReportParameters();
			return Provider.GenerateExportStream(format, Name, parms, DataSet);
		}


		/// <summary>
		/// Printing is a PDF export.
		/// </summary>
		public virtual byte[] GeneratePrintStream() {
			return GenerateExportStream(ExportFormat.PDF);
		}


		/// <summary>
		/// Returns a new list on each call, so a caller can change it without affecting other
		/// calls.
		/// </summary>
		public virtual ArrayList AvailableExportFormats() {
			ArrayList formats = new ArrayList();
			formats.Add(ExportFormat.PDF);
			formats.Add(ExportFormat.Word);
			formats.Add(ExportFormat.Excel);
			return formats;
		}


		public virtual void SetSubreportDataSource(string subreportName) {
			Provider.SetSubreportDataSource(Name, subreportName, CreateReportParameters(), DataSet);
		}


		/// <summary>
		/// The next read of DataSet calls CreateReportData again.
		/// </summary>
		public virtual void PurgeReportData() {
			primDataSet = null;
		}


		public virtual DataSet DataSet {
			get {
				// If CreateReportData returns null, nothing is cached and the next read calls it
				// again.
				if (primDataSet == null) {
					primDataSet = CreateReportData();
				}
				return primDataSet;
			}
		}


		public string Name {
			get {
				return i_Name;
			}
			set {
				i_Name = value;
			}
		}


		public string Title {
			get {
				return i_Title;
			}
			set {
				i_Title = value;
			}
		}


		public string ReportType {
			get {
				return i_ReportType;
			}
			set {
				i_ReportType = value;
			}
		}


		public AbstractCriteria Criteria {
			get {
				return i_Criteria;
			}
			set {
				i_Criteria = value;
			}
		}


		/// <summary>
		/// Left out of XML serialization; XmlSerializer builds the object through the parameterless
		/// constructor, which loads the provider from configuration.
		/// </summary>
		[XmlIgnore()]
		public IReportProvider Provider {
			get {
				return i_Provider;
			}
			set {
				i_Provider = value;
			}
		}


		public string CriteriaPageURL {
			get { 
				return i_CriteriaPageURL;
			}
			set {
				i_CriteriaPageURL = value;
			}
		}


		public string ReportPageURL {
			get { 
				return i_ReportPageURL;
			}
			set {
				i_ReportPageURL = value;
			}
		}


		#region Protected Variables
		protected DataSet primDataSet {
			get {
				return i_DataSet;
			}
			set {
				i_DataSet = value;
			}
		}


		protected virtual string ReportLocatorConfigKey {
			get {
				return i_ReportLocatorConfigKey;
			}
			set {
				i_ReportLocatorConfigKey = value;
			}
		}
		#endregion Protected Variables


		private void EnsureProviderIsLoaded() {
			//a provider MUST be loaded in order to be able to work with reports 
			if (Provider == null) {
				throw new Exceptions.ProviderNotLoadedException(ERR_NO_PROVIDER_LOADED, Quatalia.Framework.Domain.Exceptions.Severity.Critical);
			}
		}


		/// <summary>
		/// Validation runs outside the try block, so its exceptions reach the caller unwrapped. An
		/// unloadable assembly, a failed cast, or a class name that CreateInstance does not find
		/// (it returns null, so EnsureProviderIsLoaded throws) all end up as one
		/// ProviderNotLoadedException carrying the original message.
		/// </summary>
		private void LoadProviderFrom(string providerPath, string providerClass) {
			//check if the provider paramters are valid, if not exception is thrown
			ValidateProviderConfiguration(providerPath, providerClass);

			try {
				Assembly asm = Assembly.LoadFrom(providerPath);
				object instance = asm.CreateInstance(providerClass);
				Provider = (IReportProvider) instance;
				EnsureProviderIsLoaded();
			}
			catch(Exception e) {
				string msg = String.Format(ERR_LOADING_PROVIDER, e.Message);
				throw new Exceptions.ProviderNotLoadedException(msg, e, Quatalia.Framework.Domain.Exceptions.Severity.Critical);
			}
		}


		private void ValidateProviderConfiguration(string providerPath, string providerClass) {
			// A blank or whitespace-only value, such as "  ", counts as missing.
			bool invalid = (providerPath==null || providerPath.Trim().Equals(String.Empty));
			if (invalid) {
				string msg = ERROR_INVALID_PROVIDER_PATH;
				throw new Quatalia.Framework.Reports.Exceptions.ProviderNotLoadedException(msg, Quatalia.Framework.Domain.Exceptions.Severity.Critical);
			}

			invalid = (providerClass==null || providerClass.Trim().Equals(String.Empty));
			if (invalid) {
				string msg = ERROR_INVALID_PROVIDER_CLASS;
				throw new Quatalia.Framework.Reports.Exceptions.ProviderNotLoadedException(msg, Quatalia.Framework.Domain.Exceptions.Severity.Critical);
			}
		}


		/// <summary>
		/// Takes the path and class name from application settings; if either is null or blank,
		/// validation throws.
		/// </summary>
		public AbstractReport() : this(Framework.Configuration.ApplicationConfiguration.Settings[CONFIG_PROVIDER_PATH], Framework.Configuration.ApplicationConfiguration.Settings[CONFIG_PROVIDER_CLASS]) {
		}


		public AbstractReport(string providerPath, string providerClass) {
			LoadProviderFrom(providerPath, providerClass);
		}


		/// <summary>
		/// Throws ProviderNotLoadedException if provider is null.
		/// </summary>
		public AbstractReport(IReportProvider provider) {
			Provider = provider;
			EnsureProviderIsLoaded();
		}
	}
}
