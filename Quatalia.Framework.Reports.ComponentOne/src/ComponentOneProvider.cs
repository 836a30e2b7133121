namespace Quatalia.Framework.Reports
{
	using System;
	using System.Collections;
	using System.Xml.Serialization;

	using C1.Win.C1Report;
	using C1.Web.C1WebReport;

	// Pull the type of viewer we are dealing with, we are concerned with C1WebReport
	using C1ReportViewer = C1.Web.C1WebReport.C1WebReport;

	/// <summary>
	/// This class is essentially a wrapper around the component one reports 
	/// api. It makes it easier to work with them. The idea is to create a report
	/// creating a a .xml file from VS.Net, then use this class to render that 
	/// report.
	/// </summary>
	[Serializable()]
	public class ComponentOneProvider : IReportProvider
	{
		/// <summary>
		/// C1 wants an extension, but if we pass .xls unstead of .<random-name>.xls
		/// if we have the same report rendering simultaneously, it will freak out.
		/// If we pass an extension of something else, that extension will be ignored
		/// but there will get rid of the second . in the extension error.
		/// </summary>
		private const string UNIQUE_FILE_FORMAT = @"{0}{1}{2}{3}.xls";

		// The key for setting data filters
		private const string DATA_FILTER_KEY = "DataFilter";

		/// <summary>
		/// Name of the report that houses all information
		/// </summary>
		[NonSerialized()]
		private string i_ReportLocatorConfigKey;

		/// <summary>
		/// Path to directory this Report resides in
		/// </summary>
		private string i_ReportFileName;

		private const string REPORT_XML_FILE_NAME = "ReportXmlFileName";

		/// <summary>
		/// Standard report management extension
		/// </summary>
		private const string REPORT_EXTENSION = ".xml";

		/// <summary>
		/// Key of directory configuration information
		/// </summary>
		/// <example>
		/// -------------------- Web.Config ----------------------
		/// <add key = "ComponentOneProvider.ExportPath"
		///		 value = "c:\Test\" />
		///
		/// Key = "ComponentOneProvider.ExportPath"
		/// Value = c:\Test\"
		/// </example>
		private const string CONFIG_EXPORT_PATH = "ComponentOneProvider.ExportPath";

		private ArrayList i_CustomParameters;

		private const string CONFIG_EXPORT_PATH_MISSING_MEESSAGE = @"Configuration setting for ComponentOneProvider.ExportPath is either missing or invalid. It must end with a \";
		
		// A little tricky here, C1 does its dos filters in the same directory,
		// website directory, but it creates the file with a hidden unique file name.
		// PDF filters dont need this, but Xls files. When we call SetXls quitting 
		// the program to release the file handle, forces us to loop until the file
		// isnt in use anymore (can cause some serious lag) OR we do this little
		// trick. Now we get a handle on the file afterwards, do everything we need
		// with it, and it destroys it upon reference release. Windows doesnt let
		// us access the stream because its in use
		[NonSerialized()]
		private C1ReportViewer i_C1WebReport;

		#region IReportProvider Members

		// Display a report
		public void RenderOn(string reportName, 
							 System.Collections.Hashtable parameters, 
							 System.Data.DataSet dataset,
							 System.Web.UI.WebControls.WebControl viewer)
		{
			ValidateViewerType(viewer);

			ReportViewer = (C1ReportViewer)viewer;

			InitializeReportWith(reportName, parameters, dataset);
		}

		// This generateds a stream for use with exporting
		public byte[] GenerateExportStream(ExportFormat format, 
										   string reportName, 
										   System.Collections.Hashtable parameters, 
										   System.Data.DataSet dataset)
		{
			// Dont need viewer to export, just the report object
			ReportViewer = new C1ReportViewer();

			InitializeReportWith(reportName, parameters, dataset);

			return ExportStreamUsing(format);
		}

		/// <summary>
		/// Reuses whatever report the last RenderOn or GenerateExportStream call loaded, including
		/// fields and filters already set on it.
		/// </summary>
		public byte[] GenerateExportStream(ExportFormat format)
		{
			// Will break if dont have anything at all being passed in
			ValidateReportViewer();

			return ExportStreamUsing(format);
		}

		public void SetSubreportDataSource(string reportName, string subreportName, System.Collections.Hashtable parameters, System.Data.DataSet dsSource)
		{
			// Will break if dont have anything at all being passed in
			ValidateReportViewer();

			Field f = ReportDocument.Fields[subreportName];

			C1.Win.C1Report.C1Report subreport = f.Subreport;

			// Only the first table of the DataSet is bound; any other tables are ignored, and an
			// empty Tables collection throws here.
			subreport.DataSource.Recordset = dsSource.Tables[0];

			SetReportFields(subreport, parameters);
		}

		public void SuppressSubreport(int subreportSectionIndex, bool isSuppressed)
		{
			// Will break if dont have anything at all being passed in
			ValidateReportViewer();

			SuppressSubreport(ReportDocument, subreportSectionIndex, isSuppressed);
		}

		public void SuppressSubreport(object parentReportDoc, int subreportSectionIndex, bool isSuppressed)
		{		
			C1.Win.C1Report.C1Report parentReport = (C1.Win.C1Report.C1Report)parentReportDoc;

			// Looks the field up by position rather than by name, so the index depends on field
			// order in the report layout.
			Field f = parentReport.Fields[subreportSectionIndex];

			// Visible is set to the inverse of the flag, so a true argument hides the field.
			f.Visible = !isSuppressed;
		}

		public byte[] GeneratePrintStream(string reportName, 
									 System.Collections.Hashtable parameters, 
									 System.Data.DataSet dataset)
		{
			return GenerateExportStream(ExportFormat.PDF, reportName, parameters, dataset);
		}

		public byte[] GeneratePrintStream()
		{
			return GenerateExportStream(ExportFormat.PDF);
		}

		/// <summary>
		/// Indicates the number of pages rendered on current report viewer.
		/// </summary>
		/// <returns>Page count</returns>
		public int PageCount
		{
			get 
			{
				// Always zero, whatever has been rendered.
				return 0;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Key of report configuration information in Web.Config. 
		/// </summary>
		/// <example>
		/// -------------------- Web.Config ----------------------
		/// <add key = "Your_Application_Namespace.ReportPath"
		///		 value = "c:\MyApplication\Reports" />
		///
		/// Key = "Your_Application_Namespace.ReportPath"
		/// Value = "c:\MyApplication\Reports"
		/// </example>
		public string ReportLocatorConfigKey
		{
			get {return i_ReportLocatorConfigKey;}
			set {i_ReportLocatorConfigKey = value;}
		}

		/// <summary>
		/// Path to directory Report resides in.
		/// </summary>
		public string ReportFileName
		{
			get {return i_ReportFileName;}
			set {i_ReportFileName = value;}
		}

		#endregion

		#region Private Methods

		private void ValidateViewerType(System.Web.UI.WebControls.WebControl viewer)
		{
			// Break if we arent passed in a C1 web report viewer
			if (viewer as C1ReportViewer == null)
			{
				// A null viewer also lands here, and then GetType throws a NullReferenceException
				// instead of this exception.
				throw new Exceptions.InvalidViewerTypeException(" Invalid ReportViewer type '" + viewer.GetType().ToString() + "' passed. Viewer must be of type '" + typeof(C1ReportViewer).ToString() + "'. ");
			}
		}

		private void SetDefaultViewerOptions()
		{
			// If we allow drill down, we are going to get a nice circular dependency exception
			ReportViewer.DrillDown = false;

			// There is no scrolling for us
			ReportViewer.Scrollable = false;

			// We dont want this thing to get broken up into pages
			ReportViewer.Paged = false;

			// If this is true and we are passing in new datasets like crazy we 
			// are going to get constraints problems in the dataset because this is
			// going to be caching stuff that we shouldnt care about
			ReportViewer.Cache.Enabled = false;

			// They have plenty of other controls for letting us page the document.
			// Dont allow this to be paged with three different controls
			ReportViewer.NavigationBar.Visible = false;
		}

		/// <summary>
		/// Sets the report document with all the proper information
		/// </summary>
		/// <param name="reportName">name of the file in the cr folder</param>
		/// <param name="parameters">list of parameters to set before we view it</param>
		/// <param name="dataset">stuff that will be on the page</param>
		private void InitializeReportWith(string reportName, 
										  System.Collections.Hashtable parameters, 
										  System.Data.DataSet dataset)
		{
			// The layout file is ReportFilePath plus the name plus ".xml", for example
			// "c:\Reports\" + "Sales" + ".xml"; the configured path needs its own trailing
			// separator.
			ReportViewer.ReportSource.ReportName = reportName;
			ReportViewer.ReportSource.FileName   = ReportFilePath + reportName + REPORT_EXTENSION;	

			// Runs after the source is set and before data binding, so the options are in place
			// before ReportDocument is touched.
			SetDefaultViewerOptions();

			// This adds all the data to bind to the report
			ReportDocument.DataSource.Recordset = dataset.Tables[0];

			// This adds all the variables we are going to be binding to, so
			// when the report renders it has what to get drawn with
			SetReportFields(ReportDocument, parameters);
		}

		private void SetReportFields(C1.Win.C1Report.C1Report c1Report, 
									 System.Collections.Hashtable parameters)
		{
			// A null parameters table throws here, because every caller passes it straight
			// through.
			System.Collections.IEnumerator keys = parameters.Keys.GetEnumerator();

			string key = String.Empty;

			object value = null;

			// Loop through all the rows we get back
			while(keys.MoveNext())
			{	
				key = keys.Current.ToString();

				// Keys are read back through ToString, so only string keys find their values
				// again; any other key type yields null.
				value = parameters[keys.Current.ToString()];

				// If the parameter requires different handling, set that
				if(ParameterIsCustomized(key))
				{
					SetCustomParameter(c1Report, key, value);
				}
				else
				{
					SetReportField(c1Report, key, value);
				}
			}
		}

		private bool ParameterIsCustomized(string key)
		{
			// Only names added in the constructor count as custom; currently that is only
			// DataFilter.
			return CustomParameters.Contains(key);
		}

		/// <summary>
		/// Possible custom parameters
		/// </summary>
		/// <param name="c1Report">parent report object</param>
		/// <param name="key">name of the parameters</param>
		/// <param name="value">instructions as to how the report needs to be setup</param>
		private void SetCustomParameter(C1.Win.C1Report.C1Report c1Report, 
										string key, 
										object value)
		{
			if(key == DATA_FILTER_KEY)
			{
				// The value is passed as text to the data source filter, so it must be in the
				// filter syntax the data source accepts.
				c1Report.DataSource.Filter = value.ToString();
			}
		}

		/// <summary>
		/// Just use simple recordset binding
		/// </summary>
		/// <param name="c1Report">report that has the field in it</param>
		/// <param name="key">name of the field</param>
		/// <param name="value">value to bind to the field</param>
		private void SetReportField(C1.Win.C1Report.C1Report c1Report, 
									string key, 
									object value)
		{
			// Doesnt have the attribute, chances are some spell checking issue
			// with our code rather than a mistake in the c1report.
			if(c1Report.Fields.Contains(key) == false)
			{
				throw new Exceptions.InvalidParameterException(" Invalid Parameter '" + key + "' passed to the report. Make sure that parameter is one of the fields on the report, with exact name.");
			}

			// Assigning replaces whatever value the layout gave the field.
			Field f = c1Report.Fields[key];

			f.Value = value;
		}

		/// <summary>
		/// Create a new stream, calls the C1 rendering framework and then caches
		/// the results. We can then use this data anywhere.
		/// </summary>
		/// <param name="format">what format to export in</param>
		/// <returns>Binary data</returns>
		private byte[] ExportStreamUsing(ExportFormat format)
		{
			// Holds PDF and RTF output; for XLS the filter writes to the unique file and this
			// stream stays unused.
			System.IO.MemoryStream stream = new System.IO.MemoryStream();

			// No C1 bug here, so we just generate something random and use that as the
			// cached file
			string uniqueFileName = UniqueFilePathFrom(ExportPath, ReportViewer.ReportSource.ReportName);

			// The export path is read before rendering, so a missing setting fails before any file
			// is written.
			ExportFilter exportFilter = ExportFilterFrom(format, stream, uniqueFileName);

			// Do the actual generation of the document
			ReportDocument.RenderToFilter(exportFilter);

			// Cache the results so we can do everything we need with it afterwards
			byte[] exportDataStream = ExportBinaryFrom(format, stream, uniqueFileName);

			return exportDataStream;
		}

		/// <summary>
		/// Cache the stream data in a byte array
		/// </summary>
		/// <param name="format">what format it is being exported in</param>
		/// <param name="stream">the data steam for the file</param>
		/// <param name="uniqueFileName">in case of xls, which fileName we are</param>
		/// <returns></returns>
		private byte[] ExportBinaryFrom(ExportFormat format, 
										System.IO.Stream stream, 
										string uniqueFileName)
		{
			byte[] exportData;

			// XLS is the only exception
			if(format == ExportFormat.XLS)
			{
				// Just go ahead and grab it now
				stream = System.IO.File.OpenRead(uniqueFileName);
			}
			
			// Cache the data
			exportData = ConvertToBytes(stream);

			// Remove the file if it exists
			if(format == ExportFormat.XLS)
			{
				// The file is deleted only after its bytes are in memory, and ConvertToBytes has
				// already closed its handle.
				RemoveFile(uniqueFileName);
			}

			return exportData;
		}

		/// <summary>
		/// Creates a unique file name in the provided directory
		/// </summary>
		/// <param name="filePath">to the main export directory</param>
		/// <param name="reportName">name of the report</param>
		/// <returns>Full path to the file</returns>
		private string UniqueFilePathFrom(string filePath, string reportName)
		{
			// With path "c:\Test\", report "Sales", ticks 6331234567890123456 and a Guid, the
			// result is "c:\Test\Sales3312345678<guid>.xls": ten digits from the second tick digit
			// on, then the Guid, so parallel exports do not collide.
			return String.Format(UNIQUE_FILE_FORMAT, 
                filePath, 
                reportName,
                DateTime.Now.Ticks.ToString().Substring(1, 10),
                Guid.NewGuid().ToString());
		}

		/// <summary>
		/// Delete the XLS file
		/// </summary>
		/// <param name="filePath">path to the newly created file</param>
		private void RemoveFile(string filePath)
		{
			// Skipping missing files keeps deletion from throwing if the filter produced nothing.
			if(System.IO.File.Exists(filePath) == true)
			{
				System.IO.File.Delete(filePath);
			}
		}

		/// <summary>
		/// Creates a byte array of all the  contents of a stream object
		/// </summary>
		/// <param name="stream">where the contents are actually located</param>
		/// <returns>A byte array of the contents</returns>
		private byte[] ConvertToBytes(System.IO.Stream stream)
		{
			// Create a little bit of space to put the data in
			byte[] exportData = new byte[stream.Length];		

			// Try and grab the data, if something bad happens close the 
			// connection up.
			try
			{
				// Start from the beginning
				stream.Position = 0;

				// Copy the bytes in the stream to the cached array
				stream.Read(exportData, 0, Convert.ToInt32(stream.Length));
			}
			finally
			{
				// Close the connection
				stream.Close();
			}

			// Return the cached data
			return exportData;
		}

		/// <summary>
		/// Create a new filter starting from the desired format
		/// </summary>
		/// <param name="format">format to go from</param>
		/// <param name="stream">stream to house the information</param>
		/// <param name="uniqueFileName">used for the XLS (since the api is stupid) so we have a second handle to keep</param>
		/// <returns>Filter to start the rendering</returns>
		private ExportFilter ExportFilterFrom(ExportFormat format, 
											  System.IO.Stream stream,
											  string uniqueFileName)
		{
			// Default filter configuraions
			ExportFilter exportFilter = null;
			// Kept separate from exportFilter so Outline can be set before the filter is handed
			// back as the base type.
			PdfFilter pdfFilter		  = null;

			switch(format)
			{
				case ExportFormat.PDF:
				{
					// Use the most current stream
					pdfFilter = new PdfFilter(stream);

					// We dont want our printer to be dragging all over the page
					pdfFilter.Outline = false;

					// Set the filter we are view
					exportFilter = pdfFilter;

					break;
				}
				case ExportFormat.RTF:
				{
					exportFilter = new RtfLabelFilter(stream);
					break;
				}
				case ExportFormat.XLS:
				{
					// XLS is rendered to the file named by uniqueFileName rather than to the
					// stream, which is why ExportBinaryFrom reopens that file.
					XlsFilter f = new XlsFilter(uniqueFileName);
					f.Shading = true;

					// Important to do this outside of the constructor, c1report stupidity
					exportFilter = f;
					
					break;
				}
				// Unknown formats fall back to PDF with the same settings as the PDF case.
				default:
				{
					// Use the most current stream
					pdfFilter = new PdfFilter(stream);

					// We dont want our printer to be dragging all over the page
					pdfFilter.Outline = false;

					// Set the filter we are view
					exportFilter = pdfFilter;

					break;
				}
			}

			return exportFilter;
		}

		private System.Collections.Hashtable CreateExportFilters(System.IO.Stream stream, 
																 string uniqueFileName)
		{
			// Builds every filter at once, sharing one stream between the PDF and RTF entries.
			System.Collections.Hashtable filters = new System.Collections.Hashtable();
	
			// PDF stuff
			PdfFilter pdfFilter = new PdfFilter(stream);
			pdfFilter.Outline = false;
			filters.Add(ExportFormat.PDF, pdfFilter);

			// RTF
			RtfLabelFilter rtfFilter = new RtfLabelFilter(stream);
			filters.Add(ExportFormat.RTF, rtfFilter);

			// EXCEL
			XlsFilter f = new XlsFilter(uniqueFileName);
			f.Shading = true;
			filters.Add(ExportFormat.XLS, f);

			return filters;
			
		}

		private void ValidateReportViewer()
		{
			if(ReportViewer == null)
			{
				// Raised when neither RenderOn nor the full GenerateExportStream overload has run
				// on this instance.
				throw new Exceptions.ReportNotInitializedException(" ReportDocument is not initialized. Use one of the current method's overload or call RenderOn to intialize Report. ");
			}
		}

		#endregion

		#region Web.Config Configuration Stuff

		/// <summary>
		/// Where the reports file system lives
		/// </summary>
		private string ReportFilePath
		{
			get 
			{
				// The key set through ReportLocatorConfigKey must be present first, or the lookup
				// uses a null key.
				return Configuration.ApplicationConfiguration.Settings[this.ReportLocatorConfigKey];
			}
		}

		/// <summary>
		/// Where new reports should be exported to
		/// </summary>
		private string ExportPath
		{
			get 
			{
				// Pull the path
				string exportPath = Configuration.ApplicationConfiguration.Settings[CONFIG_EXPORT_PATH];

				// Verify we have something there
				if(exportPath == null || 
				   exportPath == String.Empty)
				{
					throw new Configuration.Exceptions.SettingIsNotAvailableException(CONFIG_EXPORT_PATH, CONFIG_EXPORT_PATH_MISSING_MEESSAGE);
				}

				// Return the location we are going to be using 
				return exportPath;
			}
		}

		#endregion

		#region Friendly Or Private Properties

		private ArrayList CustomParameters
		{
			get {return i_CustomParameters;}
			set {i_CustomParameters = value;}
		}

		[XmlIgnore()]
		private C1ReportViewer ReportViewer 
		{
			get {return i_C1WebReport;}
			set {i_C1WebReport = value;}
		}

		#endregion

		#region Private Utility Properties

		/// <summary>
		/// Shortcut
		/// </summary>
		[XmlIgnore()]
		private C1.Win.C1Report.C1Report ReportDocument 
		{
			// Throws a NullReferenceException if no viewer has been set yet, so public callers
			// check with ValidateReportViewer first.
			get {return ReportViewer.Report;}
		}

		#endregion

		public ComponentOneProvider()
		{
			// Registers DataFilter so SetReportFields routes it to the data source instead of
			// looking for a report field of that name.
			CustomParameters = new ArrayList();

			CustomParameters.Add(DATA_FILTER_KEY);
		}
	}
}
