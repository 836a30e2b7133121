/*
 * Unit tests that pin down the expected behaviour of ExceptionLoggingConfiguration: its defaults,
 * a keyed store of general settings, lists of handler specifications kept per Severity, and how
 * general settings are merged into a handler specification when it is added. Every test builds its
 * own configuration and handler specifications, so no state is shared between tests and they can
 * run in any order. Each test mutates the configuration in steps and asserts counts or values
 * after each step, so a failure points to the exact step that broke. The fixture relies on
 * AddGeneralSetting, GeneralSettingNamed, RemoveGeneralSetting, ClearGeneralSettings,
 * AddHandlerSpecification, HandlerSpecificationsMatching, ClearHandlerSpecificationsMatching and
 * ClearAllHandlerSpecifications.
 */
using System;
using NUnit.Framework;
using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging.Configuration
{
	/// <summary>
	/// Unit testing fixture for the ExceptionLoggingConfiguration class.
	/// </summary>
	[TestFixture]
	public class ExceptionLoggingConfigurationTests
	{
		/// <summary>
		/// Failure messages passed to NUnit asserts. The two that contain {0} are filled through
		/// String.Format, either with a Severity name or with a setting string, so a failing assert
		/// names the case that broke.
		/// </summary>
		private const string MSG_WRONG_CAPTURE_STACK_VALUE          = "Expecting different value for CaptureStack";
		private const string MSG_WRONG_ENABLED_VALUE                = "Expecting different value for IsLoggingEnabled";
		private const string MSG_WRONG_RECURSIVE_VALUE              = "Expecting different value for RecursiveLogging";
		private const string MSG_WRONG_SETTINGS_COUNT               = "Expecting different count of General Settings";
		private const string MSG_WRONG_SETTING_VALUE                = "Expecting different setting value for {0}";
		private const string MSG_WRONG_HANDLER_SPECS_COUNT          = "Expecting different count of Handler Specifications for Severity: {0}";

		/// <summary>
		/// Two distinct setting name and value pairs. Using two names lets the tests check that
		/// changing or removing one key leaves the other untouched.
		/// </summary>
		private const string TEST_SETTING_NAME                      = "Setting1";
		private const string TEST_SETTING_VALUE                     = "Value1";

		private const string TEST_ANOTHER_SETTING_NAME              = "Setting2";
		private const string TEST_ANOTHER_SETTING_VALUE             = "Value2";
		
		/// <summary>
		/// Assembly name and full type names used to build two different handler specifications.
		/// The tests here only count specifications and read their runtime settings; nothing
		/// asserts on these names themselves.
		/// </summary>
		private const string TEST_ASSEMBLY_NAME						= "Quatalia.Framework.Logging";
		private const string TEST_TYPE_NAME							= "Quatalia.Framework.Logging.ExceptionHandlers.SQLLogHandler";
		private const string TEST_ANOTHER_TYPE_NAME					= "Quatalia.Framework.Logging.ExceptionHandlers.EventLogHandler";
		
		
		/// <summary>
		/// Left empty because every test creates its own configuration, so there is nothing to
		/// prepare or dispose between tests.
		/// </summary>
		[SetUp]
		public void SetUpExceptionLoggingConfigurationTests()
		{

		}

		[TearDown]
		public void TearDownExceptionLoggingConfigurationTests()
		{

		}

		/// <summary>
		/// Tests the empty constructor of ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestEmptyConstructor()
		{
			// A fresh configuration is expected to have logging enabled, recursive logging off,
			// stack capture on, and no general settings. A maintainer changing any default in the
			// constructor must update these asserts together.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			Assert.IsTrue(config.IsLoggingEnabled, MSG_WRONG_ENABLED_VALUE);
			Assert.IsFalse(config.RecursiveLogging, MSG_WRONG_RECURSIVE_VALUE);
			Assert.IsTrue(config.CaptureStack, MSG_WRONG_CAPTURE_STACK_VALUE);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			
			// All five severities are queried to show that HandlerSpecificationsMatching returns
			// an empty collection with a Count, rather than null, for a severity that never had a
			// specification added.
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
		}
		
		/// <summary>
		/// Tests End-To-End behavior of adding settings to ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestAddingGeneralSettings()
		{
			// The steps run in sequence on one configuration, so each assert depends on the state
			// left by the steps before it.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			
			// First add of a new name: the count goes from 0 to 1 and the value can be read back
			// by name.
			config.AddGeneralSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
			Assert.AreEqual(1, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(TEST_SETTING_VALUE, config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			
			// Adding an existing name again is expected to replace its value, not add a second
			// entry, so the count stays 1. An empty string is accepted as a value here, unlike
			// null, which the invalid-input test expects to be rejected.
			config.AddGeneralSetting(TEST_SETTING_NAME, String.Empty);
			Assert.AreEqual(1, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(String.Empty, config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			
			// A second, different name grows the store to 2, showing that the replace step above
			// affected only the matching key.
			config.AddGeneralSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);
			Assert.AreEqual(2, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
			
			// Replacing the second key's value with an empty string must again leave the count at
			// 2 and must not disturb the first key.
			config.AddGeneralSetting(TEST_ANOTHER_SETTING_NAME, String.Empty);
			Assert.AreEqual(2, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(String.Empty, config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
		}
		
		/// <summary>
		/// Tests End-To-End behavior of adding invalid settings to ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestAddingInvalidGeneralSettings()
		{
			// Each invalid call below is checked against a count of 0, so none of these inputs may
			// create an entry, not even a partial one.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			// A null name with a null value is expected to be ignored without throwing.
			config.AddGeneralSetting(null, null);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			
			// An empty name is rejected even when the value is valid, so an empty string is not
			// usable as a key.
			config.AddGeneralSetting(String.Empty, TEST_SETTING_VALUE);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			
			// A valid name with a null value is rejected too. An empty value, by contrast, is
			// accepted in the test above, so null and empty are treated differently for values.
			config.AddGeneralSetting(TEST_SETTING_NAME, null);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
		}
		
		/// <summary>
		/// Tests End-To-End behavior of removing settings from ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestRemovingGeneralSettings()
		{
			// Two settings are loaded first so that each removal can be checked against both a key
			// that is gone and a key that must survive.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			config.AddGeneralSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
			config.AddGeneralSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);
			Assert.AreEqual(2, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(TEST_SETTING_VALUE, config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
			
			// Removing one name drops the count from 2 to 1.
			config.RemoveGeneralSetting(TEST_SETTING_NAME);
			Assert.AreEqual(1, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			// GeneralSettingNamed is expected to return null, not throw, for a name that is no
			// longer present.
			Assert.IsNull(config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
			
			config.RemoveGeneralSetting(TEST_ANOTHER_SETTING_NAME);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.IsNull(config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			Assert.IsNull(config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
			
			// The time string is only a name that was never added, so this checks that removing an
			// unknown key neither throws nor changes the empty store.
			config.RemoveGeneralSetting(DateTime.Now.ToString()); // Should have no effect
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			
			// Removing names that were already removed must also be a no-op on an empty store.
			config.RemoveGeneralSetting(TEST_SETTING_NAME); // Should have no effect
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			
			config.RemoveGeneralSetting(TEST_ANOTHER_SETTING_NAME); // Should have no effect
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
		}
		
		/// <summary>
		/// Tests End-To-End behavior of removing a null setting from ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestRemovingNullGeneralSettings()
		{
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			// On a fresh, empty configuration, removing a null name is expected not to throw and
			// to leave the count at 0.
			config.RemoveGeneralSetting(null);
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
		}
		
		/// <summary>
		/// Tests correct clearing of the ExceptionLoggingConfiguration general settings.
		/// </summary>
		[Test]
		public void TestClearingGeneralSettings()
		{
			// Two settings are added and checked before clearing, so the final count of 0 proves
			// the clear removed existing entries and did not just start from an empty store.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			config.AddGeneralSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
			config.AddGeneralSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);
			Assert.AreEqual(2, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
			Assert.AreEqual(TEST_SETTING_VALUE, config.GeneralSettingNamed(TEST_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
			Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, config.GeneralSettingNamed(TEST_ANOTHER_SETTING_NAME), String.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
			
			config.ClearGeneralSettings();
			Assert.AreEqual(0, config.GeneralSettings.Count, MSG_WRONG_SETTINGS_COUNT);
		}
		
		/// <summary>
		/// Tests End-To-End behavior of adding handlers to ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestAddingHandlerSpecifications()
		{
			// Two distinct specifications are each shared across several severities. The counts
			// below show that every severity keeps its own list, whichever instance it holds.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			ExceptionHandlerSpecification firstSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);
			ExceptionHandlerSpecification secondSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_ANOTHER_TYPE_NAME);
			
			// One specification per severity gives a count of 1 for each, which shows that adding
			// to one severity does not add to the others.
			config.AddHandlerSpecification(Severity.Fatal, firstSpec);
			config.AddHandlerSpecification(Severity.Error, secondSpec);
			config.AddHandlerSpecification(Severity.Warning, firstSpec);
			config.AddHandlerSpecification(Severity.Info, secondSpec);
			config.AddHandlerSpecification(Severity.Debug, firstSpec);
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			// The same instances are added to the same severities a second time and every count
			// rises to 2. The per-severity lists therefore keep duplicates instead of merging
			// them.
			config.AddHandlerSpecification(Severity.Fatal, firstSpec);
			config.AddHandlerSpecification(Severity.Error, secondSpec);
			config.AddHandlerSpecification(Severity.Warning, firstSpec);
			config.AddHandlerSpecification(Severity.Info, secondSpec);
			config.AddHandlerSpecification(Severity.Debug, firstSpec);
			Assert.AreEqual(2, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(2, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(2, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(2, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(2, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
		}
		
		/// <summary>
		/// Tests End-To-End behavior of clearing a specific Severity level from ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestClearingHandelSpecifications()
		{
			// Setup matches the adding test, with one specification per severity, so each clear
			// below starts from a known count of 1.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			ExceptionHandlerSpecification firstSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);
			ExceptionHandlerSpecification secondSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_ANOTHER_TYPE_NAME);
			
			config.AddHandlerSpecification(Severity.Fatal, firstSpec);
			config.AddHandlerSpecification(Severity.Error, secondSpec);
			config.AddHandlerSpecification(Severity.Warning, firstSpec);
			config.AddHandlerSpecification(Severity.Info, secondSpec);
			config.AddHandlerSpecification(Severity.Debug, firstSpec);
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			// The severities are cleared one at a time in the order Fatal, Error, Warning, Info,
			// Debug. After each step all five counts are checked, so a clear that reached another
			// severity, or an earlier clear that was undone, would show up.
			config.ClearHandlerSpecificationsMatching(Severity.Fatal);	// Should leave every Severity level EXCEPT Fatal
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			config.ClearHandlerSpecificationsMatching(Severity.Error);	// Should leave every Severity level EXCEPT Fatal & Error
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			config.ClearHandlerSpecificationsMatching(Severity.Warning);	// Should leave every Severity level EXCEPT Fatal, Error, & Warning
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			config.ClearHandlerSpecificationsMatching(Severity.Info);	// Should leave every Severity level EXCEPT Fatal, Error, Warning, & Info
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			// After the last single-severity clear every list is at 0, the same end state that
			// ClearAllHandlerSpecifications is expected to reach in one call in the next test.
			config.ClearHandlerSpecificationsMatching(Severity.Debug);	// Should clear every Severity level
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
		}
		
		/// <summary>
		/// Tests End-To-End behavior of clearing all Severity levels from ExceptionLoggingConfiguration.
		/// </summary>
		[Test]
		public void TestClearingAllHandelSpecifications()
		{
			// Setup is the same as in the previous test, so clearing all severities in one call
			// can be compared with clearing them one at a time.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			ExceptionHandlerSpecification firstSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);
			ExceptionHandlerSpecification secondSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_ANOTHER_TYPE_NAME);
			
			config.AddHandlerSpecification(Severity.Fatal, firstSpec);
			config.AddHandlerSpecification(Severity.Error, secondSpec);
			config.AddHandlerSpecification(Severity.Warning, firstSpec);
			config.AddHandlerSpecification(Severity.Info, secondSpec);
			config.AddHandlerSpecification(Severity.Debug, firstSpec);
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(1, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
			
			config.ClearAllHandlerSpecifications();	// Should clear every Severity level
			// All five severities must read 0 after the single call, so no severity may be skipped
			// by ClearAllHandlerSpecifications.
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Fatal).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Fatal.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Error).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Error.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Warning).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Warning.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Info).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Info.ToString()));
			Assert.AreEqual(0, config.HandlerSpecificationsMatching(Severity.Debug).Count, String.Format(MSG_WRONG_HANDLER_SPECS_COUNT, Severity.Debug.ToString()));
		}

		/// <summary>
		/// Tests the merging of ExceptionHandlerSpecification settings to make sure that if we are attempting to add
		/// a handler that has the same name as an existing handler (meaning that the configuration settings might be
		/// slightly different) it merges the newly passed in settings with the old ones for consistency.
		/// </summary>
		[Test]
		public void TestMergingSettings()
		{
			// The general setting is added before any specification is added, because the merge is
			// expected to happen when AddHandlerSpecification runs.
			ExceptionLoggingConfiguration config = new ExceptionLoggingConfiguration();
			config.AddGeneralSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
			
			ExceptionHandlerSpecification firstSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);
			// The new specification starts with no runtime settings, so any runtime setting seen
			// after it is added can only have come from the configuration's general settings.
			Assert.AreEqual(0, firstSpec.RuntimeSettings.Count);
			config.AddHandlerSpecification(Severity.Info, firstSpec); 	// Should copy over general settings
			// The asserts read firstSpec itself, so the test expects the configuration to write
			// the merged settings into the caller's specification object, not into a separate
			// copy.
			Assert.AreEqual(1, firstSpec.RuntimeSettings.Count);
			Assert.AreEqual(TEST_SETTING_VALUE, firstSpec.RuntimeSettingNamed(TEST_SETTING_NAME));
			
			ExceptionHandlerSpecification secondSpec = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_ANOTHER_TYPE_NAME);
			// The second specification already holds the same setting name as the general setting,
			// with an empty value, to test which of the two wins.
			secondSpec.AddRuntimeSetting(TEST_SETTING_NAME, String.Empty);
			Assert.AreEqual(1, secondSpec.RuntimeSettings.Count);
			Assert.AreEqual(String.Empty, secondSpec.RuntimeSettingNamed(TEST_SETTING_NAME));
			
			// The empty value is still there afterwards and the count is still 1, so an existing
			// runtime setting takes precedence over a general setting with the same name, even
			// when its value is empty.
			config.AddHandlerSpecification(Severity.Debug, secondSpec);	// Should do nothing because general settings should not override runtime settings
			Assert.AreEqual(1, secondSpec.RuntimeSettings.Count);
			Assert.AreEqual(String.Empty, secondSpec.RuntimeSettingNamed(TEST_SETTING_NAME));
		}
		
	}
}
