/*
 * Tests AbstractReport through a subclass that supplies one table of products and a parameter
 * table the tests can change. Exported bytes are decoded as UTF-8 and compared with a text layout
 * whose first line names the format (PDF, RTF, XLS). The tests cover print and export output,
 * rendering on a C1WebReport viewer with a data filter and a subreport, suppressing that
 * subreport, rejecting an unknown parameter, and failing construction when the named provider
 * class does not exist.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using C1.Web.C1WebReport;
using NUnit.Framework;
using Quatalia.Framework.Reports.Exceptions;

namespace Quatalia.Framework.Reports
{
	/// <summary>
	/// A report loads the provider the settings name and renders and exports its data through it.
	/// </summary>
	[TestFixture]
	public class ReportTests
	{
		private class TestReport : AbstractReport
		{
			/// <summary>
			/// CreateReportParameters returns this same table, so entries a test adds before
			/// generating reach the output.
			/// </summary>
			public Hashtable Parameters = new Hashtable();

			public TestReport()
			{
				Name = "TestReport";
				// Every expected output starts with "Title: Sales" after the format line.
				Parameters["Title"] = "Sales";
				((ComponentOneProvider) Provider).ReportLocatorConfigKey = "Tests.ReportPath";
			}

			public override DataSet CreateReportData()
			{
				DataTable table = new DataTable();
				table.Columns.Add("Product");
				table.Rows.Add("Widgets");
				table.Rows.Add("Gadgets");
				DataSet data = new DataSet();
				data.Tables.Add(table);
				return data;
			}

			public override Hashtable CreateReportParameters()
			{
				return Parameters;
			}
		}

		private static string Text(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		[Test]
		public void TestExportsCarryTheReportData()
		{
			TestReport report = new TestReport();

			// Before SetSubreportDataSource is called, the Details subreport prints an empty title
			// and no rows.
			Assert.AreEqual("PDF\nTitle: Sales\nDetails:\n  Title: \nProduct\nWidgets\nGadgets\n", Text(report.GeneratePrintStream()));
			Assert.IsTrue(Text(report.GenerateExportStream(ExportFormat.Word)).StartsWith("RTF\nTitle: Sales"));
			Assert.IsTrue(Text(report.GenerateExportStream(ExportFormat.Excel)).StartsWith("XLS\nTitle: Sales"));
			// The Excel export must leave no TestReport*.xls file behind in the working directory.
			Assert.AreEqual(0, Directory.GetFiles(".", "TestReport*.xls").Length);
		}

		[Test]
		public void TestRenderOnViewerAndSubreport()
		{
			TestReport report = new TestReport();
			// The filter limits rows to Gadgets in both the main report and the Details subreport.
			report.Parameters["DataFilter"] = "Product = 'Gadgets'";
			C1WebReport viewer = new C1WebReport();
			report.RenderOn(viewer);
			report.SetSubreportDataSource("Details");

			Assert.AreEqual("PDF\nTitle: Sales\nDetails:\n  Title: Sales\n  Product\n  Gadgets\nProduct\nGadgets\n", Text(report.Provider.GenerateExportStream(ExportFormat.PDF)));

			// A suppressed subreport is left out.
			report.Provider.SuppressSubreport(1, true);
			// With subreport 1 suppressed, the whole Details block disappears while the filtered
			// main rows remain.
			Assert.AreEqual("PDF\nTitle: Sales\nProduct\nGadgets\n", Text(report.Provider.GenerateExportStream(ExportFormat.PDF)));
		}

		[Test]
		[ExpectedException(typeof(InvalidParameterException))]
		public void TestUnknownParameter()
		{
			TestReport report = new TestReport();
			// The report has no Subtitle parameter, so generating the print stream must throw.
			report.Parameters["Subtitle"] = "none";
			report.GeneratePrintStream();
		}

		[Test]
		[ExpectedException(typeof(ProviderNotLoadedException))]
		public void TestMissingProviderClass()
		{
			new TestReportWithout();
		}

		private class TestReportWithout : AbstractReport
		{
			/// <summary>
			/// The assembly name is valid but the class does not exist, so the base constructor
			/// throws before this body runs.
			/// </summary>
			public TestReportWithout() : base("Quatalia.Framework.Reports.ComponentOne.dll", "Quatalia.Framework.Reports.NoSuchProvider")
			{
			}

			public override DataSet CreateReportData()
			{
				return null;
			}

			public override Hashtable CreateReportParameters()
			{
				return null;
			}
		}
	}
}
