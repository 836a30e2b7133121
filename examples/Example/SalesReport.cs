using System.Collections;
using System.Data;
using Quatalia.Framework.Reports;

namespace Example
{
	/// <summary>
	/// A report as an application writes one: it supplies the data and parameters, and the provider
	/// named by the settings Reports.Provider.Path and Reports.Provider.Class renders it.
	/// </summary>
	public class SalesReport : AbstractReport
	{
		public SalesReport()
		{
			Name = "Sales";
		}

		public override DataSet CreateReportData()
		{
			DataTable sales = new DataTable("Sales");
			sales.Columns.Add("Product");
			sales.Columns.Add("Amount", typeof(decimal));
			sales.Rows.Add("Widgets", 1250.50m);
			sales.Rows.Add("Gadgets", 980.00m);
			DataSet data = new DataSet();
			data.Tables.Add(sales);
			return data;
		}

		public override Hashtable CreateReportParameters()
		{
			Hashtable parameters = new Hashtable();
			parameters["Title"] = "Quarterly sales";
			parameters["Region"] = "North";
			return parameters;
		}
	}
}
