/*
 * Describes one exception handler by assembly name, type name and a set of string runtime
 * settings, and builds that handler when it is first needed. HandlerInstance creates the object
 * through AppDomain.CreateInstanceAndUnwrap on its first read and caches it. Setting AssemblyName
 * or TypeName drops the cache, so the next read builds the handler again. Load failures and types
 * that do not implement IExceptionHandler both surface as ConfigurationErrorsException. After
 * construction the settings live in one NameValueCollection that is never null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;

using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging.Configuration
{
  [Serializable()]
  public class ExceptionHandlerSpecification
  {
    #region Private Message Constants
    /// <summary>
    /// Placeholders are {0} assembly, {1} type and {2} reason, which is the argument order
    /// ConstructHandlerInstance passes to string.Format.
    /// </summary>
    private const string ERROR_COULD_NOT_INSTANTIATE_HANDLER = "Could not instantiate excteption handler of type {1} from assembly {0} due to the following error: {2}";
    private const string REASON_DOES_NOT_IMPLEMENT_INTERFACE = "Class does not implement IExceptionHandler";
    private const string REASON_ASSEMBLY_NOT_FOUND = "Could not load file or assembly '{0}' or one of its dependencies.";
    #endregion

    #region Instance Member Fields
    private string i_AssemblyName;
    private string i_TypeName;
    private NameValueCollection i_RuntimeSettings;
    private IExceptionHandler i_HandlerInstance;
    #endregion

    #region Constructors
    /// <summary>
    /// Both names start empty, and the settings start as an empty collection because the null from
    /// the next constructor goes through the primRuntimeSettings setter.
    /// </summary>
    public ExceptionHandlerSpecification() :
      this(string.Empty, string.Empty)
    {
    }

    public ExceptionHandlerSpecification(string assemblyName, string typeName) :
      this(assemblyName, typeName, (NameValueCollection)null)
    {
    }

    /// <summary>
    /// The Hashtable entries are turned into strings by RuntimeSettingsFrom before the main
    /// constructor runs.
    /// </summary>
    public ExceptionHandlerSpecification(string assemblyName, string typeName, Hashtable runtimeSettings) :
      this(assemblyName, typeName, RuntimeSettingsFrom(runtimeSettings))
    {
    }

    /// <summary>
    /// A non-null collection is stored as the same object and is not copied, so later changes the
    /// caller makes to it show up here. A null collection becomes a new empty one.
    /// </summary>
    public ExceptionHandlerSpecification(string assemblyName, string typeName, NameValueCollection runtimeSettings)
    {
      this.AssemblyName = assemblyName;
      this.TypeName = typeName;
      this.primRuntimeSettings = runtimeSettings;
      this.primHandlerInstance = null;
    }
    #endregion

    #region Public Interface
    /// <summary>
    /// Set replaces any existing value, so a name never holds more than one value. Null or empty
    /// names and null values are ignored without error, but an empty value is stored.
    /// </summary>
    public void AddRuntimeSetting(string settingName, string settingValue)
    {
      if ((settingName != null && !settingName.Equals(string.Empty)) && settingValue != null)
      {
        this.primRuntimeSettings.Set(settingName, settingValue);
      }
    }

    public void ClearRuntimeSettings()
    {
      this.primRuntimeSettings.Clear();
    }

    public void RemoveRuntimeSetting(string settingName)
    {
      if (settingName != null)
      {
        this.primRuntimeSettings.Remove(settingName);
      }
    }

    /// <summary>
    /// Returns null when no setting has that name.
    /// </summary>
    public string RuntimeSettingNamed(string settingName)
    {
      return this.primRuntimeSettings[settingName];
    }
    #endregion

    #region Public Properties
    public string AssemblyName
    {
      get
      {
        return this.i_AssemblyName;
      }
      set
      {
        this.i_AssemblyName = value;
        this.primHandlerInstance = null;
      }
    }

    public string TypeName
    {
      get
      {
        return this.i_TypeName;
      }
      set
      {
        this.i_TypeName = value;
        this.primHandlerInstance = null;
      }
    }

    /// <summary>
    /// Each read returns a new copy, so edits to the result do not reach this specification; the
    /// Add, Remove and Clear methods change the stored collection.
    /// </summary>
    public NameValueCollection RuntimeSettings
    {
      get
      {
        return new NameValueCollection(this.primRuntimeSettings);
      }
    }

    /// <summary>
    /// Built on the first read and reused until AssemblyName or TypeName changes. If construction
    /// throws, the cache stays null and the next read tries again.
    /// </summary>
    public IExceptionHandler HandlerInstance
    {
      get
      {
        if (this.primHandlerInstance == null)
        {
          this.ConstructHandlerInstance();
        }

        return primHandlerInstance;
      }
    }

    /// <summary>
    /// Public despite its prefix. Assigning null installs an empty collection, which lets the
    /// setting methods use it without null checks.
    /// </summary>
    public NameValueCollection primRuntimeSettings
    {
      get
      {
        return this.i_RuntimeSettings;
      }
      set
      {
        this.i_RuntimeSettings = value;

        if (this.i_RuntimeSettings == null)
        {
          this.i_RuntimeSettings = new NameValueCollection();
        }
      }
    }
    #endregion

    #region Private Methods
    private void ConstructHandlerInstance()
    {
      object instance = null;
      string message = null;

      try
      {
        // Needs a public parameterless constructor on the type. AssemblyName is resolved by the
        // runtime as an assembly name and TypeName as a full type name inside it.
        instance = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(this.AssemblyName, this.TypeName);
      }
      catch (Exception error)
      {
        // Mono words a missing assembly differently; the reason keeps the .NET wording.
        string reason = error is FileNotFoundException ? string.Format(REASON_ASSEMBLY_NOT_FOUND, this.AssemblyName) : error.Message;
        message = string.Format(ERROR_COULD_NOT_INSTANTIATE_HANDLER, this.AssemblyName, this.TypeName, reason);
        throw new ConfigurationErrorsException(message, error);
      }

      // For an object of some other type, 'as' yields null, so the new object is discarded and the
      // cache stays null when the exception below is thrown.
      this.primHandlerInstance = instance as IExceptionHandler;

      if (this.primHandlerInstance == null)
      {
        message = string.Format(ERROR_COULD_NOT_INSTANTIATE_HANDLER, this.AssemblyName, this.TypeName, REASON_DOES_NOT_IMPLEMENT_INTERFACE);
        throw new ConfigurationErrorsException(message);
      }
    }
    #endregion

    #region Private Properties
    private IExceptionHandler primHandlerInstance
    {
      get
      {
        return this.i_HandlerInstance;
      }
      set
      {
        this.i_HandlerInstance = value;
      }
    }
    #endregion

    #region Utility Methods
    /// <summary>
    /// Skips entries whose value is null and stores keys and values as their ToString text. For
    /// example, {Setting1: Value1, a date key: null} yields only Setting1=Value1.
    /// </summary>
    static private NameValueCollection RuntimeSettingsFrom(Hashtable runtimeSettings)
    {
      NameValueCollection results = new NameValueCollection();
      
      if (runtimeSettings != null)
      {
        foreach (DictionaryEntry setting in runtimeSettings)
        {
          if (setting.Key != null && setting.Value != null)
          {
            results.Set(setting.Key.ToString(), setting.Value.ToString());
          }
        }
      }

      return results;
    }
    #endregion
  }
}
