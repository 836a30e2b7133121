/*
 * Contract for a report engine: rendering into a web control, producing print and export bytes,
 * hiding subreports and binding subreport data. AbstractReport calls the overloads that take a
 * report name, parameters and data set. The parameterless print and export overloads carry no
 * report arguments.
 */
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Quatalia.Framework.Reports {
	public interface IReportProvider {
		int PageCount {
			get;
		}


		void RenderOn(string reportName, Hashtable parameters, DataSet dataset, WebControl viewer);


		byte[] GeneratePrintStream();
		byte[] GeneratePrintStream(string reportName, Hashtable parameters, DataSet dataset);


		byte[] GenerateExportStream(ExportFormat format);
		byte[] GenerateExportStream(ExportFormat format, string reportName, Hashtable parameters, DataSet dataset);



		void SuppressSubreport(object parentReportDoc, int subreportSectionIndex, bool isSuppressed);


		void SuppressSubreport(int subreportSectionIndex, bool isSuppressed);


		void SetSubreportDataSource(string reportName, string subreportName, Hashtable parameters, DataSet ds);
	}
}
