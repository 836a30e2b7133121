/*
 * Checks that ComponentOneProvider rejects bad input before any report work starts. It covers a
 * viewer that is not a C1WebReport passed to RenderOn, and stream generation on a provider that
 * never had a viewer set. SetUp builds a fresh provider for each test, so every test starts with
 * no viewer.
 */
namespace Quatalia.Framework.Reports
{
    using NUnit.Framework;

	using System.Web.UI;
	using System.Web.UI.WebControls;

	using C1.Web.C1WebReport;

    [TestFixture()]
    public class ComponentOneProviderTests
    {
		#region Private Constants 

		private const string REPORT_NAME		= "Dummy";

		#endregion

		#region Private Variables 

		private ComponentOneProvider i_Provider;

        #endregion

		#region Test Setup Methods

        [SetUp]
        public void SetUpComponentOneProviderTests()
        {
			this.Provider = new ComponentOneProvider();
        }

        [TearDown]
        public void TearDownComponentOneProviderTests()
        {
        }

		#endregion

		#region Tests

		[Test()]
		[ExpectedException(typeof(Exceptions.InvalidViewerTypeException))]
		public void TestRenderOnHtmlViewer()
		{
			// The viewer type check runs first, so the null parameters and dataset are never read.
			Provider.RenderOn(REPORT_NAME, null, null, new Label());
		}

		[Test()]
		[ExpectedException(typeof(Exceptions.InvalidViewerTypeException))]
		public void TestRenderOnCrystalViewer()
		{
			WebControl viewer = new Label();

			Provider.RenderOn(REPORT_NAME, null, null, viewer);
		}

		[ExpectedException(typeof(Exceptions.ReportNotInitializedException))]
		[Test()]
		public void TestGenerateStreamWithoutParams()
		{
			// Neither RenderOn nor a full overload has run, so the viewer is null and the check
			// throws before any XLS file is written.
			Provider.GenerateExportStream(ExportFormat.XLS);
		}

		[ExpectedException(typeof(Exceptions.ReportNotInitializedException))]
		[Test()]
		public void TestGeneratePrintStreamWithoutParams()
		{
			// This reaches the same check through the PDF export overload.
			Provider.GeneratePrintStream();
		}

		#endregion

		#region Private Properties

		private ComponentOneProvider Provider
		{
			get {return i_Provider;}
			set {i_Provider = value;}
		}

		#endregion
    }
}
