using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
	/// <summary>
	/// Serves pages of a site folder in-process, the part a web server plays:
	/// WebHost.exe &lt;site folder&gt; &lt;page?query&gt; ... writes each page it serves.
	/// </summary>
	public class Program : MarshalByRefObject
	{
		public static int Main(string[] args)
		{
			Program host = Create(args[0]);
			for (int i = 1; i < args.Length; i++)
			{
				Console.WriteLine("==== {0}", args[i]);
				Console.WriteLine(host.Serve(args[i]));
			}
			return 0;
		}

		/// <summary>
		/// Starts ASP.NET on the site folder; the host runs in the site's application domain.
		/// </summary>
		public static Program Create(string siteFolder)
		{
			return (Program) ApplicationHost.CreateApplicationHost(typeof(Program), "/", Path.GetFullPath(siteFolder));
		}

		/// <summary>
		/// Processes one request, such as "Default.aspx?role=admin", and returns the response.
		/// </summary>
		public string Serve(string pageAndQuery)
		{
			string[] parts = pageAndQuery.Split(new char[] { '?' }, 2);
			StringWriter response = new StringWriter();
			HttpRuntime.ProcessRequest(new SimpleWorkerRequest(parts[0], parts.Length > 1 ? parts[1] : string.Empty, response));
			return response.ToString();
		}
	}
}
