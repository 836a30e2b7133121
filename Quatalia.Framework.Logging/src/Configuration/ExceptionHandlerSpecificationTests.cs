/*
 * NUnit fixture that checks ExceptionHandlerSpecification: constructor defaults, the rules for
 * adding, replacing, removing and clearing runtime settings, and creating the handler on demand.
 * The creation tests load handler types by name from the Quatalia.Framework.Logging assembly, so
 * that assembly and its SQLLogHandler and EventLogHandler types must be loadable at run time. Each
 * failure test catches the exception, checks its message against a regular expression, then
 * rethrows so the ExpectedException attribute can confirm the exception type. Every test builds
 * its own specification, so no state is shared and the empty SetUp and TearDown hooks have nothing
 * to do.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Text.RegularExpressions;

using NUnit.Framework;

using Quatalia.Framework.Logging.ExceptionHandlers;

namespace Quatalia.Framework.Logging.Configuration
{
  [TestFixture]
  public class ExceptionHandlerSpecificationTests
  {
    private const string MSG_INVALID_ASSEMBLY_NAME = "Invalid AssemblyName property";
    private const string MSG_INVALID_TYPE_NAME = "Invalid TypeName property";
    private const string MSG_INVALID_HANDLER_INSTANCE = "Expecting non-null instance of the IEceptionHandler";
    private const string MSG_INVALID_HANDLER_TYPE = "Expecting different type of the IEceptionHandler";
    private const string MSG_NULL_RUNTIME_SETTINGS = "Expecting non-null value for RuntimeSettings property";
    private const string MSG_WRONG_SETTING_VALUE = "Expecting different setting value for {0}";
    private const string MSG_INVALID_EXCEPTION_MESSAGE = "Expecting different message on the exception thrown";
    private const string MSG_WRONG_SETTINGS_COUNT = "Expecting different count of RuntimeSettings";    
    private const string TEST_ASSEMBLY_NAME = "Quatalia.Framework.Logging";
    private const string TEST_INVALID_ASSEMBLY_NAME = "InvalidAssembly";
    /// <summary>
    /// Must name a real IExceptionHandler type in TEST_ASSEMBLY_NAME, because the creation tests
    /// expect an actual SQLLogHandler back.
    /// </summary>
    private const string TEST_TYPE_NAME = "Quatalia.Framework.Logging.ExceptionHandlers.SQLLogHandler";
    private const string TEST_ANOTHER_TYPE_NAME = "Quatalia.Framework.Logging.ExceptionHandlers.EventLogHandler";
    /// <summary>
    /// Names a real type with a parameterless constructor that does not implement
    /// IExceptionHandler, so creation succeeds and only the interface check fails.
    /// </summary>
    private const string TEST_TYPE_NAME_NO_INTERFACE = "Quatalia.Framework.Logging.Configuration.ExceptionHandlerSpecification";
    /// <summary>
    /// Has no namespace and is not found in the assembly, so the runtime's type-load error becomes
    /// the reason text.
    /// </summary>
    private const string TEST_INVALID_TYPE_NAME = "InvalidTypeName";
    private const string TEST_SETTING_NAME = "Setting1";
    private const string TEST_SETTING_VALUE = "Value1";
    private const string TEST_ANOTHER_SETTING_NAME = "Setting2";
    private const string TEST_ANOTHER_SETTING_VALUE = "Value2";
    /// <summary>
    /// Must match the reason constant in ExceptionHandlerSpecification, because it is matched
    /// against the wrapped message.
    /// </summary>
    private const string SIGNATURE_NO_INTERFACE = "Class does not implement IExceptionHandler";
    /// <summary>
    /// Expects the runtime's own type-load message, which ConstructHandlerInstance passes through
    /// unchanged as the reason.
    /// </summary>
    private const string SIGNATURE_COULD_NOT_LOAD_TYPE = @"Could not load type .* from assembly .*";
    /// <summary>
    /// Matches the fixed reason used for FileNotFoundException; each .* covers the quoted assembly
    /// name and the text between the fixed words.
    /// </summary>
    private const string SIGNATURE_COULD_NOT_LOAD_ASSEMBLY = @"Could not load file or assembly .* or one of its dependencies";

    [SetUp]
    public void SetUpExceptionHandlerSpecificationTests()
    {
    }

    [TearDown]
    public void TearDownExceptionHandlerSpecificationTests()
    {
    }

    [Test]
    public void TestEmptyConstructor()
    {
      // The parameterless constructor must give empty strings, not null, and a settings collection
      // that exists but has no entries.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();      

      Assert.AreEqual(string.Empty, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(string.Empty, specification.TypeName, MSG_INVALID_TYPE_NAME);      
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
    }

    [Test]
    public void TestConstructorWithoutSettings()
    {
      // Without settings, the two-argument constructor passes null on, and that null must still
      // become an empty collection.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);

      Assert.AreEqual(TEST_ASSEMBLY_NAME, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(TEST_TYPE_NAME, specification.TypeName, MSG_INVALID_TYPE_NAME);      
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
    }

    [Test]
    public void TestFullConstructorWithHashtable()
    {
      Hashtable runtimeSettings = new Hashtable();

      runtimeSettings[TEST_SETTING_NAME] = TEST_SETTING_VALUE;
      runtimeSettings[TEST_ANOTHER_SETTING_NAME] = TEST_ANOTHER_SETTING_VALUE;
      // A non-string key with a null value. RuntimeSettingsFrom drops it, so only two settings
      // remain and a lookup by the date's text returns null.
      runtimeSettings[DateTime.Today] = null;

      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME, runtimeSettings);

      Assert.AreEqual(TEST_ASSEMBLY_NAME, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(TEST_TYPE_NAME, specification.TypeName, MSG_INVALID_TYPE_NAME);
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      // A count of two shows the two string pairs were copied and the null-valued entry was
      // skipped.
      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_VALUE));
      Assert.IsNull(specification.RuntimeSettingNamed(DateTime.Today.ToString()), string.Format(MSG_WRONG_SETTING_VALUE, DateTime.Today.ToString()));
    }

    [Test]
    public void TestFullConstructorWithNULLHashtable()
    {
      // The cast selects the Hashtable overload, and a null table must still produce an empty
      // collection.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME, (Hashtable)null);

      Assert.AreEqual(TEST_ASSEMBLY_NAME, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(TEST_TYPE_NAME, specification.TypeName, MSG_INVALID_TYPE_NAME);      
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
    }

    [Test]
    public void TestFullConstructorWithRuntimeSettings()
    {
      System.Collections.Specialized.NameValueCollection runtimeSettings = new System.Collections.Specialized.NameValueCollection();

      runtimeSettings[TEST_SETTING_NAME] = TEST_SETTING_VALUE;
      runtimeSettings[TEST_ANOTHER_SETTING_NAME] = TEST_ANOTHER_SETTING_VALUE;

      // Uses the NameValueCollection overload, so both pairs arrive with no conversion step.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME, runtimeSettings);

      Assert.AreEqual(TEST_ASSEMBLY_NAME, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(TEST_TYPE_NAME, specification.TypeName, MSG_INVALID_TYPE_NAME);      
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_VALUE));      
    }

    [Test]
    public void TestFullConstructorWithNULLRuntimeSettings()
    {
      // Here the null reaches the primRuntimeSettings setter directly, and the setter must
      // substitute an empty collection.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME, (System.Collections.Specialized.NameValueCollection)null);

      Assert.AreEqual(TEST_ASSEMBLY_NAME, specification.AssemblyName, MSG_INVALID_ASSEMBLY_NAME);
      Assert.AreEqual(TEST_TYPE_NAME, specification.TypeName, MSG_INVALID_TYPE_NAME);      
      Assert.IsNotNull(specification.RuntimeSettings, MSG_NULL_RUNTIME_SETTINGS);
      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
    }

    [Test]
    public void TestAddingRuntimeSettings()
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();

      specification.AddRuntimeSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);

      Assert.AreEqual(1, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));

      // Adding a name that already exists replaces its value, so the count stays at one and the
      // empty string is kept as a real value.
      specification.AddRuntimeSetting(TEST_SETTING_NAME, string.Empty);

      Assert.AreEqual(1, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(string.Empty, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));

      specification.AddRuntimeSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);

      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));

      // The same replacement rule applies to the second name, so the count stays at two.
      specification.AddRuntimeSetting(TEST_ANOTHER_SETTING_NAME, string.Empty);

      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(string.Empty, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));
    }

    [Test]
    public void TestAddingInvalidRuntimeSettings()
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();

      // The three calls each hit a different guard in AddRuntimeSetting (null name, empty name,
      // null value), and none of them may add an entry.
      specification.AddRuntimeSetting(null, null);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);

      specification.AddRuntimeSetting(String.Empty, TEST_SETTING_VALUE);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);

      specification.AddRuntimeSetting(TEST_SETTING_NAME, null);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);      
    }

    [Test]
    public void TestRemovingRuntimeSettings()
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();

      specification.AddRuntimeSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
      specification.AddRuntimeSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);

      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));

      // Removing one name leaves the other in place, and lookups of the removed name return null.
      specification.RemoveRuntimeSetting(TEST_SETTING_NAME);

      Assert.AreEqual(1, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.IsNull(specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));

      specification.RemoveRuntimeSetting(TEST_ANOTHER_SETTING_NAME);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.IsNull(specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.IsNull(specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));

      // Removing names that are absent, including ones already removed, must be a no-op that
      // throws nothing and leaves the count at zero.
      specification.RemoveRuntimeSetting(DateTime.Now.ToString());

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);

      specification.RemoveRuntimeSetting(TEST_SETTING_NAME);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);

      specification.RemoveRuntimeSetting(TEST_ANOTHER_SETTING_NAME);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
    }

    [Test]
    public void TestRemovingNullRuntimeSettings()
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();

      // A null name must be stopped by the guard in RemoveRuntimeSetting instead of being passed
      // on to the collection.
      specification.RemoveRuntimeSetting(null);

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);    
    }

    [Test]
    public void TestClearingRuntimeSettings()    
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification();

      specification.AddRuntimeSetting(TEST_SETTING_NAME, TEST_SETTING_VALUE);
      specification.AddRuntimeSetting(TEST_ANOTHER_SETTING_NAME, TEST_ANOTHER_SETTING_VALUE);

      Assert.AreEqual(2, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);
      Assert.AreEqual(TEST_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_SETTING_VALUE));
      Assert.AreEqual(TEST_ANOTHER_SETTING_VALUE, specification.RuntimeSettingNamed(TEST_ANOTHER_SETTING_NAME), string.Format(MSG_WRONG_SETTING_VALUE, TEST_ANOTHER_SETTING_NAME));

      // Clear must empty the stored collection itself, since the RuntimeSettings reads that follow
      // each return a fresh copy of it.
      specification.ClearRuntimeSettings();

      Assert.AreEqual(0, specification.RuntimeSettings.Count, MSG_WRONG_SETTINGS_COUNT);       
    }

    [Test]
    public void TestHandlerInstanceCreation()
    {
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME);

      // The first read of HandlerInstance triggers construction from the assembly and type names.
      IExceptionHandler handler = specification.HandlerInstance;

      Assert.IsNotNull(handler, MSG_INVALID_HANDLER_INSTANCE);
      // Checks the concrete type to show that the type name, not just any handler, decided which
      // class was built.
      Assert.IsTrue(handler is SQLLogHandler, MSG_INVALID_HANDLER_TYPE);
    }

    [Test, ExpectedException(typeof(ConfigurationErrorsException))]
    public void TestHandlerInstanceCreationWithInvalidAssembly()
    {
      // An assembly name that cannot be resolved makes CreateInstanceAndUnwrap throw
      // FileNotFoundException, so the fixed assembly reason is used.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_INVALID_ASSEMBLY_NAME, TEST_TYPE_NAME);

      try
      {
        // The local is never used; reading the property is what starts the load.
        IExceptionHandler handler = specification.HandlerInstance;
      }
      catch (Exception error)
      {
        Assert.IsTrue( Regex.IsMatch( error.Message, SIGNATURE_COULD_NOT_LOAD_ASSEMBLY ), MSG_INVALID_EXCEPTION_MESSAGE );
        // Rethrowing passes the exception on unchanged so ExpectedException can confirm it is a
        // ConfigurationErrorsException.
        throw;
      }
    }

    [Test, ExpectedException(typeof(ConfigurationErrorsException))]
    public void TestHandlerInstanceCreationWithInvalidType()
    {
      // A valid assembly with an unknown type name, so the runtime's type-load message becomes the
      // reason.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_INVALID_TYPE_NAME);

      try
      {
        IExceptionHandler handler = specification.HandlerInstance;
      }
      catch (Exception error)
      {
        Assert.IsTrue( Regex.IsMatch( error.Message, SIGNATURE_COULD_NOT_LOAD_TYPE), MSG_INVALID_EXCEPTION_MESSAGE );
        throw;
      }
    }

    [Test, ExpectedException(typeof(ConfigurationErrorsException))]
    public void TestHandlerInstanceCreationWithTypeNotRealizingInterface()
    {
      // Creation succeeds here, so the exception comes from the interface check after the 'as'
      // cast and has no inner exception.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_TYPE_NAME_NO_INTERFACE);

      try
      {
        IExceptionHandler handler = specification.HandlerInstance;
      }
      catch (Exception error)
      {
        // Matches the fixed reason text rather than a runtime message.
        Assert.IsTrue( Regex.IsMatch( error.Message, SIGNATURE_NO_INTERFACE ), MSG_INVALID_EXCEPTION_MESSAGE );
        throw;
      }
    }

    [Test]
    public void TestHandlerInstanceAfterChangingProperties()
    {
      // Starts with a type name that fails, so the first read throws and leaves nothing cached.
      ExceptionHandlerSpecification specification = new ExceptionHandlerSpecification(TEST_ASSEMBLY_NAME, TEST_INVALID_TYPE_NAME);

      try
      {
        // Any exception is swallowed here; the test checks only what happens afterwards.
        IExceptionHandler handler = specification.HandlerInstance;
      }
      catch
      {
      }

      // The TypeName setter clears the cache, so the next read builds a SQLLogHandler instead of
      // failing again.
      specification.TypeName = TEST_TYPE_NAME;

      IExceptionHandler anotherHandler = specification.HandlerInstance;

      Assert.IsNotNull(anotherHandler, MSG_INVALID_HANDLER_INSTANCE);
      Assert.IsTrue(anotherHandler is SQLLogHandler, MSG_INVALID_HANDLER_TYPE);

      // A second change must replace the cached SQLLogHandler, showing that the setter clears a
      // successful instance as well as a failed one.
      specification.TypeName = TEST_ANOTHER_TYPE_NAME;

      IExceptionHandler yetAnotherHandler = specification.HandlerInstance;

      Assert.IsNotNull(yetAnotherHandler, MSG_INVALID_HANDLER_INSTANCE);
      // Getting an EventLogHandler back confirms the earlier cached object was not reused.
      Assert.IsTrue(yetAnotherHandler is EventLogHandler, MSG_INVALID_HANDLER_TYPE);
    }
  }
}
