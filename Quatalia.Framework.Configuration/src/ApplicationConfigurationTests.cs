/*
 * NUnit tests that check how setting lookups combine configuration sections: the two default
 * sections, registering and unregistering AnotherSection, and reloading after the config file on
 * disk changes. Before each test, SetUp writes the expected AnotherSection value back into the
 * config file. After each test, TearDown unregisters AnotherSection, because the registered
 * section set is static and shared by every test. Each expected value is the key name followed by
 * ".Value", built from FORMAT_TEST_VALUE. The two refresh tests are marked Ignore.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Configuration;

using Quatalia.Framework;

using NUnit.Framework;

#endregion

namespace Quatalia.Framework.Configuration
{
	/// <summary>
	/// ApplicationConfigurationTests
	/// </summary>
	[TestFixture]
	public class ApplicationConfigurationTests
	{
		#region TestSource
		//************************************TestSource************************************
		private const	   string FORMAT_TEST_VALUE			   = "{0}.Value";
		/// <summary>
		/// Written into the file by the refresh tests so that a reload can be told apart from the
		/// cached value.
		/// </summary>
		private const	   string TEST_NEW_VALUE			   = "NewValue";
		private const	   string TEST_SECTION_NAME			   = "AnotherSection";
		private const	   string TEST_APP_SETTING			   = "AppSetting1";
		private const	   string TEST_EXTENDED_SETTING		   = "Quatalia.AppSetting1";
		/// <summary>
		/// The tests expect this key only in AnotherSection, so it reads as null until that section
		/// is registered.
		/// </summary>
		private const	   string TEST_ANOTHER_SETTING		   = "AnotherSection.Setting1";

		[SetUp()]
		public void SetUpApplicationConfigurationTests()
		{
			//Reinstate the old config file.
			RestoreConfigurationFile();
		}
		/// <summary>
		/// Without this, a test that ran after TestRegisteringExtraSections would still see
		/// AnotherSection registered, and its null checks would fail.
		/// </summary>
		[TearDown()]
		public void TearDownApplicationConfigurationTests()
		{
			ApplicationConfiguration.UnRegisterSection( TEST_SECTION_NAME );
		}


		[Test()]
		public void TestAppSettings()
		{
			NameValueCollection
					settings			   = null;
			string  actualValue			   = null;
			string  expectedValue		   = null;

			// Settings builds a new merged collection from every registered section on each call,
			// so keys from appSettings and Quatalia.AppSettings both appear in it.
			settings						= ApplicationConfiguration.Settings;

			actualValue						= settings[ TEST_APP_SETTING ];
			// For example, "AppSetting1" gives "AppSetting1.Value".
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_APP_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_APP_SETTING );

			actualValue						= settings[ TEST_EXTENDED_SETTING ];
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_EXTENDED_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_EXTENDED_SETTING );

			actualValue						= settings[ TEST_ANOTHER_SETTING ];
			// AnotherSection is not among the default sections, so the merged collection lacks
			// this key.
			Assert.IsNull( actualValue, TEST_ANOTHER_SETTING );
		}

		[Test()]
		public void TestConfigurationNamed()
		{
			string  actualValue			   = null;
			string  expectedValue		   = null;

			// ConfigurationNamed walks the registered sections and stops at the first one that
			// gives a non-null value.
			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_APP_SETTING );
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_APP_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_APP_SETTING );

			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_EXTENDED_SETTING );
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_EXTENDED_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_EXTENDED_SETTING );

			actualValue						 = ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			Assert.IsNull( actualValue, TEST_ANOTHER_SETTING );
		}


		[Test()]
		public void TestRegisteringExtraSections()
		{
			string  actualValue			   = null;
			string  expectedValue		   = null;
			NameValueCollection
					settings			   = null;

			// Confirms the starting state: TearDown of earlier tests left AnotherSection
			// unregistered.
			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			Assert.IsNull( actualValue, TEST_ANOTHER_SETTING );

			// Besides adding the name, RegisterSection calls Refresh on the section.
			ApplicationConfiguration.RegisterSection( TEST_SECTION_NAME );

			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			settings						= ApplicationConfiguration.Settings;

			actualValue						= settings[ TEST_ANOTHER_SETTING ];
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			// Lookups only walk registered names, so the key disappears from both access paths
			// even though ConfigurationManager can still load the section.
			ApplicationConfiguration.UnRegisterSection( TEST_SECTION_NAME );
			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			Assert.IsNull( actualValue, TEST_ANOTHER_SETTING );

			settings						= ApplicationConfiguration.Settings;

			actualValue						= settings[ TEST_ANOTHER_SETTING ];
			Assert.IsNull( actualValue, TEST_ANOTHER_SETTING );
		}

		[Test()]
		[Ignore( "The .NET code to refresh from disk does not seem to work from within unit tests." )]
		public void TestRefreshing()
		{
			string  actualValue			   = null;
			string  expectedValue		   = null;

			ApplicationConfiguration.RegisterSection( TEST_SECTION_NAME );

			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			actualValue						= String.Empty;
			// The file now holds the new value, but the next assertion expects the cached old
			// value until the section is refreshed.
			UpdateConfigurationWith( TEST_NEW_VALUE );

			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue					= String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			actualValue						= String.Empty;
			// The section is already registered, so the RegisterSection call that follows only
			// refreshes it once more.
			ApplicationConfiguration.Refresh( TEST_SECTION_NAME );
			ApplicationConfiguration.RegisterSection( TEST_SECTION_NAME );

			actualValue						= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue					= TEST_NEW_VALUE;
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );
		}

		[Test()]
		[Ignore( "The .NET code to refresh from disk does not seem to work from within unit tests." )]
		public void TestRefreshAll()

		{
			string  actualValue			= null;
			string  expectedValue		= null;

			ApplicationConfiguration.RegisterSection( TEST_SECTION_NAME );

			actualValue							= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue						= String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			UpdateConfigurationWith( TEST_NEW_VALUE );

			actualValue							= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue						= String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING );
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

			// RefreshAll refreshes every registered name, including AnotherSection registered
			// above.
			ApplicationConfiguration.RefreshAll();

			actualValue							= ApplicationConfiguration.ConfigurationNamed( TEST_ANOTHER_SETTING );
			expectedValue						= TEST_NEW_VALUE;
			Assert.AreEqual( expectedValue, actualValue, TEST_ANOTHER_SETTING );

		}

		private void RestoreConfigurationFile()
		{
			// Puts the expected value back so that every test starts from the same file content.
			UpdateConfigurationWith( String.Format( FORMAT_TEST_VALUE, TEST_ANOTHER_SETTING ) );

		}

		private void UpdateConfigurationWith( string newValue )
		{
			System.Xml.XmlNode
									setting			= null;
			System.Xml.XmlDocument
									document		= null;
			string					configFile		= null;
			string					actualFile		= null;

			configFile						= AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			// Every ".temp" in the path is removed, so "x.temp.config" becomes "x.config".
			actualFile										= configFile.Replace( ".temp", String.Empty );

			document						= new System.Xml.XmlDocument();
			document.Load( actualFile );

			// If no such add element exists, SelectSingleNode returns null and the next line
			// throws a NullReferenceException.
			setting							= document.SelectSingleNode( "configuration/AnotherSection/add[@key='AnotherSection.Setting1']" );
			setting.Attributes[ "value" ].Value = newValue;
			// This only writes to disk: the running process keeps its cached section until that
			// section is refreshed.
			document.Save( actualFile );
		}

		//************************************TestSource************************************
		#endregion
	}
}
