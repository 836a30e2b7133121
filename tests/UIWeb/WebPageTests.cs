using NUnit.Framework;

namespace Quatalia.Framework.UI.Web
{
	/// <summary>
	/// Serves the example site's page, built on AbstractPage and AbstractControl, through the
	/// in-process ASP.NET host; its UIBuilder rules enable or disable the controls from the request.
	/// </summary>
	[TestFixture]
	public class WebPageTests
	{
		[Test]
		public void TestRulesEnableControlsFromTheRequest()
		{
			WebHost.Program host = WebHost.Program.Create("../examples/WebSite");

			// The admin rule stops processing, so the clerk rule after it does not disable Save.
			string admin = host.Serve("Default.aspx?role=admin&order=7");
			StringAssert.Contains("Welcome to the order desk (default.aspx), order 7", admin);
			StringAssert.Contains("value=\"Save\" id=\"SaveButton\"", admin);
			StringAssert.Contains("value=\"Delete\" id=\"DeleteButton\"", admin);
			StringAssert.Contains("orderpanel.ascx for role admin", admin);
			StringAssert.Contains("value=\"Ship\" id=\"Panel_ShipButton\"", admin);

			string clerk = host.Serve("Default.aspx?role=clerk");
			StringAssert.Contains("value=\"Save\" id=\"SaveButton\"", clerk);
			StringAssert.Contains("value=\"Delete\" disabled=\"disabled\" id=\"DeleteButton\"", clerk);
			StringAssert.Contains("value=\"Ship\" disabled=\"disabled\" id=\"Panel_ShipButton\"", clerk);
		}
	}
}
