/*
 * Unit tests for ExceptionLoggingSectionHandler. Most tests load an XML file from the working
 * directory, pass its root element straight to handler.Create, and check the resulting
 * ExceptionLoggingConfiguration with ValidateConfiguration or ValidateEmptyConfiguration. The
 * direct file, the redirect file, the redirect given as a full path and the section read through
 * ConfigurationManager must all yield the same expected configuration. Failure cases rely on
 * ExpectedException attributes rather than asserts. Each test builds its own node and handler, so
 * no state is shared between tests.
 */
using System;
using System.Xml;
using System.Xml.Schema;

using System.Collections;
using System.Configuration;
using System.IO;

using NUnit.Framework;
using Quatalia.Framework.Domain.Exceptions;

using System.Diagnostics;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Logging.Configuration;


namespace Quatalia.Framework.Logging.Configuration
{
	/// <date>03/03/05</date>
	[TestFixture()]
	public class ExceptionLoggingSectionHandlerTests
	{
		#region Constants

		/// <summary>
		/// These XML files are loaded by relative path, so they must sit in the test working
		/// directory.
		/// </summary>
		private const string CONFIGURATION_FILE_NAME                = "Quatalia.ExceptionLogging.xml";
		private const string CONFIGURATION_FILE_NAME_EMPTY_SETTINGS = "Quatalia.ExceptionLogging.Empty.xml";
		private const string CONFIGURATION_FILE_NAME_NOT_MATCHING_SCHEMA = "Quatalia.ExceptionLogging.Invalid.xml";
		/// <summary>
		/// The root element of this file carries a Redirect attribute naming another file, which
		/// the full-path test rewrites in memory.
		/// </summary>
		private const string CONFIGURATION_FILE_NAME_WITH_REDIRECT = "Quatalia.ExceptionLogging.Redirect.xml";
		private const string CONFIGURATION_FILE_NAME_WITH_REDIRECT_UNK = "Quatalia.ExceptionLogging.RedirectToUnknown.xml";
		/// <summary>
		/// This file must not exist in the working directory, or the not-found test stops throwing
		/// and fails.
		/// </summary>
		private const string CONFIGURATION_FILE_NAME_NOT_FOUND      = "NotFound.xml";
		
		/// <summary>
		/// Must match the section name declared in the application config file, or GetSection
		/// returns null.
		/// </summary>
		private const string SECTION_NAME                           = "Quatalia.ExceptionLogging";
        
		private const string MSG_EXPECTING_VALID_CONFIG_SECTION     = "Expecting valid ConfigurationManager.GetSection result";
		private const string MSG_EXPECTING_VALID_CONFIGURATION_OBJECT = "Expecting valid ExceptionLoggingConfiguration instance";
		private const string MSG_WRONG_CAPTURE_STACK_VALUE           = "Expecting different value for CaptureStack";
		private const string MSG_WRONG_ENABLED_VALUE                = "Expecting different value for IsLoggingEnabled";
		private const string MSG_WRONG_RECURSIVE_VALUE              = "Expecting different value for RecursiveLogging";
		private const string MSG_WRONG_SETTINGS_COUNT               = "Expecting different count of General Settings";
		/// <summary>
		/// Format strings: {0} is filled with the setting name here and with the Severity value in
		/// the next message.
		/// </summary>
		private const string MSG_WRONG_SETTING_VALUE                = "Expecting different setting value for {0}";
		private const string MSG_WRONG_HANDLER_SPECS_COUNT          = "Expecting different count of Handler Specifications for Severity: {0}";

		/// <summary>
		/// Names and expected values are matched by index, so the two arrays must stay in the same
		/// order and be the same length.
		/// </summary>
		private readonly string[] GENERAL_SETTINGS                  = 
			{"EventLog.LogName", "EventLog.Source", "SQLLog.ConnectionString"};
		/// <summary>
		/// The third expected value is not a literal; it comes from
		/// ApplicationConfiguration.ConfigurationNamed when the fixture is constructed, so the
		/// SQLLog.ConnectionString in each valid XML source must equal whatever that call returns.
		/// </summary>
		private readonly string[] GENERAL_SETTING_VALUES            = 
			{"Application", "Quatalia.Framework", ApplicationConfiguration.ConfigurationNamed("ConnectionString")};
		
		#endregion Constants

		/// <summary>
		/// SetUp and TearDown are empty because every test creates its own document and handler.
		/// </summary>
		[SetUp]
		public void SetUpExceptionLoggingSectionHandlerTests()
		{
		}

		[TearDown]
		public void TearDownExceptionLoggingSectionHandlerTests()
		{
		}

		[Test()]
		public void TestCreatingConfigurationUsingXmlFile()
		{
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			// Create is called directly with null parent and context, so only the XML node drives
			// the result.
			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
			// Expects every flag on, three general settings, and two Critical plus one Error
			// handler specification.
			this.ValidateConfiguration(config);
		}

		[Test()]
		public void TestCreatingConfigurationUsingXmlFileWithRedirect()
		{
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_WITH_REDIRECT);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			// The handler is expected to follow the Redirect attribute, so the target file must
			// satisfy the same expectations as the direct file.
			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
			this.ValidateConfiguration(config);
		}

		[Test()]
		public void TestCreatingConfigurationUsingXmlFileWithRedirectUsingFullPath()
		{
			// Only the in-memory node is changed; the file on disk is untouched. For example, a
			// relative value of Target.xml becomes the current directory joined with Target.xml.
			XmlNode section                         = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_WITH_REDIRECT);
			// Turns the relative Redirect target into an absolute path to check that both forms
			// resolve to the same file.
			section.Attributes["Redirect"].Value    = Path.Combine(Environment.CurrentDirectory, section.Attributes["Redirect"].Value);

			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
			this.ValidateConfiguration(config);
		}

		[Test()]
		[ExpectedException(typeof(FileNotFoundException))]
		public void TestCreatingConfigurationUsingXmlFileWithRedirectToUnknown()
		{
			// The redirect points at a file that does not exist, so loading it must throw
			// FileNotFoundException.
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_WITH_REDIRECT_UNK);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			// The assignment is never reached; the test passes only if Create throws
			// FileNotFoundException, and a normal return fails it.
			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
		}

		[Test()]
		public void TestCreatingConfigurationUsingXmlFileEmptyConfiguration()
		{
			// With no settings given, recursion defaults to off while logging and stack capture
			// default to on.
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_EMPTY_SETTINGS);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
			// Besides the defaults, this requires an empty but non-null GeneralSettings and no
			// handler specifications for any severity.
			this.ValidateEmptyConfiguration(config);
		}

		[Test()]
		[ExpectedException(typeof(XmlSchemaValidationException))]
		public void TestCreatingConfigurationUsingXmlFileNotMatchingSchema()
		{
			// This file breaks the section schema, so validation inside Create must throw.
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_NOT_MATCHING_SCHEMA);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			// Only XmlSchemaValidationException passes; any other exception type, or none, fails
			// the test.
			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
		}

		[Test()]
		[ExpectedException(typeof(FileNotFoundException))]
		public void TestCreatingConfigurationUsingXmlFileNotFound()
		{
			// document.Load itself throws here, before the handler is ever called.
			XmlNode section             = this.ConfigurationNodeFrom(CONFIGURATION_FILE_NAME_NOT_FOUND);
			ExceptionLoggingSectionHandler handler = new ExceptionLoggingSectionHandler();

			// Unreachable, since ConfigurationNodeFrom already threw; the handler plays no part in
			// this test.
			ExceptionLoggingConfiguration config = handler.Create(null, null, section) as ExceptionLoggingConfiguration;
		}

		[Test()]
		public void TestCreatingConfigurationUsingConfigurationManager()
		{
			// Reads the section through the application's own config file, so that file must
			// declare this section and its handler.
			Object section = ConfigurationManager.GetSection(SECTION_NAME);
			// GetSection returns null when the section is undeclared; checking here gives a
			// clearer message than the later config check.
			Assert.IsNotNull(section, MSG_EXPECTING_VALID_CONFIG_SECTION);

			// The as cast yields null if the handler returns another type, which the first assert
			// in ValidateConfiguration then reports.
			ExceptionLoggingConfiguration config = section as ExceptionLoggingConfiguration;
			ValidateConfiguration(config);
		}

		/// <summary>
		/// A relative file name resolves against the process current directory, and a missing file
		/// makes Load throw FileNotFoundException. The root element is returned as the section node
		/// that Create receives.
		/// </summary>
		private XmlNode ConfigurationNodeFrom(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);

			return document.DocumentElement;
		}

		/// <summary>
		/// Holds the single set of expectations shared by the direct, redirect, full-path redirect
		/// and ConfigurationManager tests.
		/// </summary>
		private void ValidateConfiguration(ExceptionLoggingConfiguration config)
		{
			Assert.IsNotNull(config, MSG_EXPECTING_VALID_CONFIGURATION_OBJECT);

			Assert.IsTrue(config.IsLoggingEnabled, MSG_WRONG_ENABLED_VALUE);
			Assert.IsTrue(config.RecursiveLogging, MSG_WRONG_RECURSIVE_VALUE);
			Assert.IsTrue(config.CaptureStack, MSG_WRONG_CAPTURE_STACK_VALUE);

			Assert.IsNotNull(config.GeneralSettings);
			// The count is checked first, so an extra setting fails here even if all three named
			// settings hold the right values.
			Assert.AreEqual(GENERAL_SETTINGS.Length, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);

			// idx walks GENERAL_SETTING_VALUES in step with the foreach, so idx 1 pairs
			// EventLog.Source with the second expected value.
			int idx = 0;
			foreach(string settingName in GENERAL_SETTINGS)
			{
				Assert.AreEqual(GENERAL_SETTING_VALUES[idx], config.GeneralSettingNamed(settingName), string.Format(MSG_WRONG_SETTING_VALUE, settingName));
				idx++;
			}

			// HandlerSpecificationsMatching must return a list even for severities without
			// handlers; a null return would throw NullReferenceException on Count instead of
			// failing an assert.
			ArrayList critical          = config.HandlerSpecificationsMatching(Severity.Critical);
			// The fixture maps two handlers to Critical, one to Error and none to the lower
			// severities.
			Assert.AreEqual(2, critical.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Critical));

			ArrayList error             = config.HandlerSpecificationsMatching(Severity.Error);
			Assert.AreEqual(1, error.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error));

			ArrayList warning             = config.HandlerSpecificationsMatching(Severity.Warning);
			Assert.AreEqual(0, warning.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning));
            
			ArrayList undefined             = config.HandlerSpecificationsMatching(Severity.Undefined);
			Assert.AreEqual(0, undefined.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Undefined));

			ArrayList debug             = config.HandlerSpecificationsMatching(Severity.Debug);
			Assert.AreEqual(0, debug.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug));
		}

		/// <summary>
		/// Mirrors ValidateConfiguration except that RecursiveLogging must be false and every count
		/// must be zero.
		/// </summary>
		private void ValidateEmptyConfiguration(ExceptionLoggingConfiguration config)
		{
			Assert.IsNotNull(config, MSG_EXPECTING_VALID_CONFIGURATION_OBJECT);

			Assert.IsTrue(config.IsLoggingEnabled, MSG_WRONG_ENABLED_VALUE);
			Assert.IsFalse(config.RecursiveLogging, MSG_WRONG_RECURSIVE_VALUE);
			Assert.IsTrue(config.CaptureStack, MSG_WRONG_CAPTURE_STACK_VALUE);

			Assert.IsNotNull(config.GeneralSettings);
			// An empty section must still produce a settings collection rather than null, or the
			// previous assert fails.
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);

			// Every severity, including Undefined and Debug, must come back as an empty list
			// rather than null.
			ArrayList critical          = config.HandlerSpecificationsMatching(Severity.Critical);
			Assert.AreEqual(0, critical.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Critical));

			ArrayList error             = config.HandlerSpecificationsMatching(Severity.Error);
			Assert.AreEqual(0, error.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error));

			ArrayList warning             = config.HandlerSpecificationsMatching(Severity.Warning);
			Assert.AreEqual(0, warning.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning));

			ArrayList undefined             = config.HandlerSpecificationsMatching(Severity.Undefined);
			Assert.AreEqual(0, undefined.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Undefined));

			ArrayList debug             = config.HandlerSpecificationsMatching(Severity.Debug);
			Assert.AreEqual(0, debug.Count, string.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug));
		}
	}
}
