using System;
using System.Configuration;
using System.Web.Configuration;
using System.Xml;
using NUnit.Framework;
using Quatalia.Framework.Configuration.Exceptions;

namespace Quatalia.Framework.Configuration.SectionHandlers
{
	/// <summary>
	/// Test the methods of the 
	/// <see cref="ServerBasedSectionHandler" /> class.
	/// </summary>
	/// <remarks>
	///	This class actually inherits from <see cref="ServerBasedSectionHandler" />
	/// so we can have access to the <see cref="ServerBasedSectionHandler.Create" /> method.
	/// </remarks>
	[TestFixture]
	public class ServerBasedSectionHandlerTests : ServerBasedSectionHandler
	{
		#region Private Constants

		private const string TEST_CONFIGURATION_FILE_NAME = "TestConfiguration.xml";
		/// <summary>
		/// Count of keys the loaded section is expected to hold, the application set entry
		/// included; kept the same as the constant in the abstract handler tests.
		/// </summary>
		private const long TOTAL_NUMBER_OF_CONFIGURATION_ELEMENTS = 7;				// this is including the child elements

		#endregion

		#region Private Properties

		/// <summary>
		/// object used to test the configration handling stuff
		/// </summary>
		private XmlDocument ConfigurationXml
		{
			get
			{
				// The file is loaded once on first use and the same document is reused afterwards,
				// so an edit made to it would carry over into later tests on this instance.
				if( i_ConfigurationXml == null )
				{
					i_ConfigurationXml = new XmlDocument();
					// A relative name, so the file is read from the working directory of the test
					// run and must be copied there.
					i_ConfigurationXml.Load( TEST_CONFIGURATION_FILE_NAME );			
				}
				return i_ConfigurationXml;
			}
		}
		XmlDocument i_ConfigurationXml;

		#endregion

		#region Test Setup/TearDown Methods

		/// <summary>
		/// SetUp for all ServerBasedSectionHandlerTests tests.
		/// </summary>
		[SetUp]
		public void SetUpServerBasedSectionHandlerTests()
		{
		}

		/// <summary>
		/// TearDown for all ServerBasedSectionHandlerTests tests.
		/// </summary>
		[TearDown]
		public void TearDownServerBasedSectionHandlerTests()
		{
		}

		#endregion

		#region Exception Tests

		/// <summary>
		/// Test to verify an error occurs when trying to create a configuration object 
		/// without an <see cref="System.Web.HttpContext" /> active.
		/// </summary>
		[Test]
		[ExpectedException(typeof(HttpContextIsNotAvailableException))]
		public void TestConfigurationWithoutHttpContext()
		{
			// A fresh instance is used because the fixture itself derives from the handler, which
			// makes the protected Create reachable.
			ServerBasedSectionHandlerTests myloader = new ServerBasedSectionHandlerTests();
			// With no current web context the call is expected to throw; the result is never read
			// and the test passes only through the expected exception.
			object realSection = myloader.Create( null, null, ConfigurationXml.DocumentElement );
		}
		#endregion
	}
}
