/*
 * Checks two configuration behaviours: a named relative path resolves against the framework
 * assembly's directory and points at an existing file, and an unknown name raises
 * ConfigurationErrorsException. The section handlers choose which configSet to include by matching
 * configMap hostnames. The platform-based handler is expected to match the upper-cased machine
 * name, and the server-based handler the host of the current HTTP request.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;
using NUnit.Framework;
using Quatalia.Framework.Configuration.SectionHandlers;

namespace Quatalia.Framework.Configuration
{
	/// <summary>
	/// Paths relative to the assembly, and the configMaps of the per-machine and per-host section handlers.
	/// </summary>
	[TestFixture]
	public class SettingsTests
	{
		[Test]
		public void TestRationalizedPathNamed()
		{
			string path = ApplicationConfiguration.RationalizedPathNamed("Tests.RelativePath");
			// CodeBase is a URI, so LocalPath turns it into a file path before both directories
			// are compared.
			Assert.AreEqual(Path.GetDirectoryName(new Uri(typeof(ApplicationConfiguration).Assembly.CodeBase).LocalPath), Path.GetDirectoryName(path));
			Assert.IsTrue(File.Exists(path), path);
		}

		[Test]
		[ExpectedException(typeof(ConfigurationErrorsException), ExpectedMessage = "The key or name 'Tests.NoSuchPath' was not found.")]
		public void TestRationalizedPathNamedMissing()
		{
			ApplicationConfiguration.RationalizedPathNamed("Tests.NoSuchPath");
		}

		[Test]
		public void TestConfigMapOfThisMachine()
		{
			XmlDocument doc = new XmlDocument();
			// The first configMap names this machine, so the set "here" is included and its a=here
			// replaces the top-level a=all; the set "there" is never included, so b stays unset.
			doc.LoadXml(string.Format("<s><add key='a' value='all' /><configMap hostname='{0}'><include set='here' /></configMap>"
				+ "<configMap hostname='not-{0}'><include set='there' /></configMap><configSet name='here'><add key='a' value='here' /></configSet>"
				+ "<configSet name='there'><add key='b' value='there' /></configSet></s>", Environment.MachineName.ToUpper()));
			// The test passes null for parent and context, so the section XML alone decides the
			// result.
			NameValueCollection settings = (NameValueCollection) new PlatformBasedSectionHandler().Create(null, null, doc.DocumentElement);
			Assert.AreEqual("here", settings["a"]);
			Assert.IsNull(settings["b"]);
		}

		[Test]
		public void TestConfigMapOfThisHost()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<s><configMap hostname='localhost'><include set='here' /></configMap><configMap hostname='127.0.0.1'><include set='there' /></configMap>"
				+ "<configSet name='here'><add key='a' value='here' /></configSet><configSet name='there'><add key='b' value='there' /></configSet></s>");
			HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost:8080/Default.aspx", ""), new HttpResponse(new StringWriter()));
			try
			{
				NameValueCollection settings = (NameValueCollection) new ServerBasedSectionHandler().Create(null, null, doc.DocumentElement);
				Assert.AreEqual("here", settings["a"]);
				Assert.IsNull(settings["b"]);
			}
			finally
			{
				// Cleared in finally so the static context does not leak into later tests when an
				// assertion fails.
				HttpContext.Current = null;
			}
		}
	}
}
