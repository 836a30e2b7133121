// Stand-in for ComponentOne's web report viewer (C1.Web.C1WebReport), which can't be had here: a web
// control holding the report named by its source, loaded from the source's layout file.
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.C1WebReport
{
	public class C1WebReport : WebControl
	{
		private ReportSource i_ReportSource = new ReportSource();
		private C1.Win.C1Report.C1Report i_Report;
		private string i_LoadedFileName;
		private bool i_DrillDown = true;
		private bool i_Scrollable = true;
		private bool i_Paged = true;
		private Switch i_Cache = new Switch();
		private Switch i_NavigationBar = new Switch();

		public ReportSource ReportSource
		{
			get { return i_ReportSource; }
		}

		/// <summary>
		/// The report of the source's layout file, loaded again when the source names another file.
		/// </summary>
		public C1.Win.C1Report.C1Report Report
		{
			get
			{
				if (i_Report == null) i_Report = new C1.Win.C1Report.C1Report();
				string fileName = ReportSource.FileName;
				if (fileName != i_LoadedFileName && File.Exists(fileName))
				{
					i_Report.Load(fileName);
					i_LoadedFileName = fileName;
				}
				return i_Report;
			}
		}

		public bool DrillDown
		{
			get { return i_DrillDown; }
			set { i_DrillDown = value; }
		}

		public bool Scrollable
		{
			get { return i_Scrollable; }
			set { i_Scrollable = value; }
		}

		public bool Paged
		{
			get { return i_Paged; }
			set { i_Paged = value; }
		}

		public Switch Cache
		{
			get { return i_Cache; }
		}

		public Switch NavigationBar
		{
			get { return i_NavigationBar; }
		}

		/// <summary>
		/// Writes the rendered report into the page.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Pre);
			writer.WriteEncodedText(Report.RenderText());
			writer.RenderEndTag();
		}
	}

	public class ReportSource
	{
		private string i_ReportName;
		private string i_FileName;

		public string ReportName
		{
			get { return i_ReportName; }
			set { i_ReportName = value; }
		}

		public string FileName
		{
			get { return i_FileName; }
			set { i_FileName = value; }
		}
	}

	/// <summary>
	/// A display option that is on or off.
	/// </summary>
	public class Switch
	{
		private bool i_Enabled = true;
		private bool i_Visible = true;

		public bool Enabled
		{
			get { return i_Enabled; }
			set { i_Enabled = value; }
		}

		public bool Visible
		{
			get { return i_Visible; }
			set { i_Visible = value; }
		}
	}
}
