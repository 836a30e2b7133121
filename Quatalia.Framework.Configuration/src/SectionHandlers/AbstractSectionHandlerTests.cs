using System;
using System.Xml;
using System.Configuration;
using System.Collections.Specialized;
using NUnit.Framework;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Configuration.Exceptions;
using Quatalia.Framework.Configuration.SectionHandlers;

namespace Quatalia.Framework.Configuration.SectionHandlers
{
	/// <summary>
	/// Test the methods of the 
	/// <see cref="AbstractSectionHandler" /> class.
	/// </summary>
	/// <remarks>
	///	This class actually inherits from <see cref="AbstractSectionHandler" />
	/// so we can have access to the <see cref="AbstractSectionHandler.Create" /> method.
	/// </remarks>
	[TestFixture]
	public class AbstractSectionHandlerTests : AbstractSectionHandler
	{
		#region Private Constants

		/// <summary>
		/// Only section nodes tagged with this exact, case-sensitive host name are handled by the
		/// override in this fixture.
		/// </summary>
		private const string HOSTNAME = "TestSectionHandler";
		private const string TEST_CONFIGURATION_FILE_NAME = "TestConfiguration.xml";
		private const string TEST_NO_APPSET_FILE_NAME = "TestConfigurationNoApplicationSet.xml";
		/// <summary>
		/// Placeholder 0 takes the application name; each name is expected to match exactly one
		/// node.
		/// </summary>
		private const string APPLICATION_NODE_XPATH = "applicationSet/application[@name='{0}']";
		private const string APPLICATION_ROOT = "RootApp";
		private const string APPLICATION_PARENT = "ParentApp";
		private const string APPLICATION_CHILD = "ChildApp";

		private const string INVALID_VALUE_FORMAT = "Invalid value for {0}.";
		private const string KEY_1 = "key1";
		private const string VALUE_1 = "value1";
		private const string KEY_2 = "key2";
		private const string VALUE_2 = "value2";
		private const string KEY_3 = "key3";
		private const string VALUE_3 = "value3";
		private const string KEY_4 = "key4";
		private const string VALUE_4 = "value4";
		private const string KEY_5 = "key5";
		private const string VALUE_5 = "value5";
		private const string KEY_6 = "key6";
		private const string VALUE_6 = "value6";
		private const string KEY_APPLICATION_SET = "ApplicationConfigXml";
		private const string VALUE_APPLICATION_SET = "applicationSet";
		/// <summary>
		/// Six plain keys plus the application set key; without the application set the count drops
		/// to six.
		/// </summary>
		private const long TOTAL_NUMBER_OF_CONFIGURATION_ELEMENTS = 7;				// this is including the child elements <applicationSet />

		#endregion

		#region Private Properties

		/// <summary>
		/// objects used to test the configration handling stuff
		/// </summary>
		private XmlDocument ConfigurationXmlWithApplicationSet
		{
			get
			{
				// Loaded lazily once per fixture instance; the tests build a separate handler
				// instance but read the document from this one.
				if( i_ConfigurationXmlWithApplicationSet == null )
				{
					i_ConfigurationXmlWithApplicationSet = new XmlDocument();
					i_ConfigurationXmlWithApplicationSet.Load( TEST_CONFIGURATION_FILE_NAME );			
				}
				return i_ConfigurationXmlWithApplicationSet;
			}
		}
		XmlDocument i_ConfigurationXmlWithApplicationSet;

		private XmlDocument ConfigurationXmlNoApplicationSet
		{
			get
			{
				if( i_ConfigurationXmlNoApplicationSet == null )
				{
					i_ConfigurationXmlNoApplicationSet = new XmlDocument();
					i_ConfigurationXmlNoApplicationSet.Load( TEST_NO_APPSET_FILE_NAME );			
				}
				return i_ConfigurationXmlNoApplicationSet;
			}
		}
		XmlDocument i_ConfigurationXmlNoApplicationSet;

		#endregion
		
		#region Test Setup/TearDown Methods

		/// <summary>
		/// SetUp for all AbstractSectionHandlerTests tests.
		/// </summary>
		[SetUp]
		public void SetUpAbstractSectionHandlerTests()
		{
		}

		/// <summary>
		/// TearDown for all AbstractSectionHandlerTests tests.
		/// </summary>
		[TearDown]
		public void TearDownAbstractSectionHandlerTests()
		{
		}

		#endregion

		#region Tests

		/// <summary>
		/// Test to verify that the Create method properly parses an
		/// Xml Doc Node representing a configuration object.  Use a 
		/// complete configuration file with an applicaiton set.
		/// </summary>
		[Test]
		public void TestConfigurationFileWithApplicationSet()
		{
			AbstractSectionHandlerTests myloader = new AbstractSectionHandlerTests();
			// The parent and context arguments are null, so this handler must not need a web
			// context, unlike the server-based one.
			object realSection = myloader.Create( null, null, ConfigurationXmlWithApplicationSet.DocumentElement );
			Assert.IsNotNull( realSection, string.Format( INVALID_VALUE_FORMAT, "Key/Value Collection" ) );
			// With "as", a result that is not a NameValueCollection turns into null and fails the
			// first assertion in AssertCorrectValues.
			this.AssertCorrectValues( realSection as NameValueCollection, true );
		}

		/// <summary>
		/// Test to verify that the Create method properly parses an
		/// Xml Doc Node representing a configuration object.  Use a 
		/// complete configuration file without an applicaiton set.
		/// </summary>
		[Test]
		public void TestConfigurationFileWithNoApplicationSet()
		{
			AbstractSectionHandlerTests myloader = new AbstractSectionHandlerTests();
			object realSection = myloader.Create( null, null, ConfigurationXmlNoApplicationSet.DocumentElement );
			Assert.IsNotNull( realSection, string.Format( INVALID_VALUE_FORMAT, "Key/Value Collection" ) );
			this.AssertCorrectValues( realSection as NameValueCollection, false );
		}

		#endregion

		#region ShouldProcessNode test method
		/// <summary>
		/// Determine if this node is for the Specified host name.
		/// </summary>
		/// <param name="hostname">The host name to compare.</param>
		/// <returns>True if this node should be processed.</returns>
		protected override bool ShouldProcessNode( string hostname )
		{
				// An exact ordinal comparison, unlike the case-insensitive machine-name match in
				// the platform handler.
				return hostname == HOSTNAME;
		}
		#endregion

		#region Utility Methods

		/// <summary>
		/// Verify that the configuration Key/Value Collection contains the 
		/// necessary items as defined by the test object.
		/// </summary>
		/// <param name="configSet">The Key/Value Collection to Test.</param>
		/// <param name="expectApplicationSet">Will there be an ApplicationConfig Key.</param>
		private void AssertCorrectValues( NameValueCollection configSet, bool expectApplicationSet )
		{
			Assert.IsNotNull( configSet );

			if( expectApplicationSet == true )
			{
				Assert.AreEqual( TOTAL_NUMBER_OF_CONFIGURATION_ELEMENTS, configSet.Count );
			}
			else
			{
				// The file without an application set must give exactly one key fewer.
				Assert.AreEqual( TOTAL_NUMBER_OF_CONFIGURATION_ELEMENTS - 1, configSet.Count );
			}

			Assert.AreEqual( VALUE_1, configSet[KEY_1] );
			Assert.AreEqual( VALUE_2, configSet[KEY_2] );
			Assert.AreEqual( VALUE_3, configSet[KEY_3] );
			Assert.AreEqual( VALUE_4, configSet[KEY_4] );
			Assert.AreEqual( VALUE_5, configSet[KEY_5] );
			Assert.AreEqual( VALUE_6, configSet[KEY_6] );

			if( expectApplicationSet == true )
			{
				XmlDocument xdoc = new XmlDocument();
				// The application set is kept as a raw XML string under one key, so it is parsed
				// here to check its contents.
				xdoc.LoadXml( configSet[KEY_APPLICATION_SET] ); 

				Assert.AreEqual( VALUE_APPLICATION_SET, xdoc.DocumentElement.Name );
				Assert.AreEqual( 1,		xdoc.SelectNodes( string.Format( APPLICATION_NODE_XPATH, APPLICATION_ROOT ) ).Count );
				Assert.AreEqual( 1,		xdoc.SelectNodes( string.Format( APPLICATION_NODE_XPATH, APPLICATION_PARENT ) ).Count );
				Assert.AreEqual( 1,		xdoc.SelectNodes( string.Format( APPLICATION_NODE_XPATH, APPLICATION_CHILD ) ).Count );
			}
			else
			{
				// With no application set the key has to be missing altogether, not present with
				// an empty value.
				Assert.IsNull( configSet[KEY_APPLICATION_SET] );
			}
		}
		#endregion
	}
}
