/*
 * Holds the exception logging configuration: on/off flags, a set of general string settings, and
 * lists of handler specifications grouped by Severity in a Hashtable. When a specification is
 * added, every general setting it does not already define is copied into it first, so general
 * settings act as defaults. They are applied only at that moment, so later changes to general
 * settings do not reach specifications already added. The list for a severity is created on its
 * first lookup, and callers receive copies of the lists and of the general settings.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;

using Quatalia.Framework.Logging.ExceptionHandlers;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging.Configuration
{
  [Serializable()]
  public class ExceptionLoggingConfiguration
  {
    #region Instance Member Fields
    private Hashtable i_HandlerSpecifications;
    private bool i_IsLoggingEnabled;
    private bool i_CaptureStack;
    private bool i_RecursiveLogging;
    private NameValueCollection i_GeneralSettings;
    #endregion

    #region Constructor
    /// <summary>
    /// Defaults are stack capture on, recursive logging off, logging enabled, no handlers and no
    /// general settings.
    /// </summary>
    public ExceptionLoggingConfiguration()
    {
      this.CaptureStack = true;
      this.RecursiveLogging = false;
      this.IsLoggingEnabled = true;
      this.HandlerSpecifications = new Hashtable();
      this.primGeneralSettings = new NameValueCollection();
    }
    #endregion

    #region Public Interface
    /// <summary>
    /// Set replaces an existing value. Null or empty names and null values are ignored, while an
    /// empty value is stored.
    /// </summary>
    public void AddGeneralSetting(string settingName, string settingValue)
    {
      if ((settingName != null && !settingName.Equals(string.Empty)) && settingValue != null)
      {
        this.primGeneralSettings.Set(settingName, settingValue);
      }
    }

    /// <summary>
    /// Adds default settings to the specification passed in, then stores that same object. The
    /// specification must not be null whenever general settings exist, because it is used once for
    /// each key. Adding the same specification twice stores it twice.
    /// </summary>
    public void AddHandlerSpecification(Severity severity, ExceptionHandlerSpecification specification)
    {
      ArrayList specifications = this.primHandlerSpecificationsMatching(severity);

      this.AppendGeneralSettingsTo(specification);

      specifications.Add(specification);
    }

    public void ClearAllHandlerSpecifications()
    {
      this.HandlerSpecifications.Clear();
    }

    public void ClearGeneralSettings()
    {
      this.primGeneralSettings.Clear();
    }

    /// <summary>
    /// Removes the severity key; a later lookup recreates an empty list for it.
    /// </summary>
    public void ClearHandlerSpecificationsMatching(Severity severity)
    {
      this.HandlerSpecifications.Remove(severity);
    }

    public string GeneralSettingNamed(string settingName)
    {
      return this.primGeneralSettings[settingName];
    }

    /// <summary>
    /// Even this read creates and stores an empty list for a severity not seen before. The clone is
    /// shallow: adding or removing items in it leaves the stored list alone, but the specifications
    /// inside are the same shared objects.
    /// </summary>
    public ArrayList HandlerSpecificationsMatching(Severity severity)
    {
      ArrayList specifications = this.primHandlerSpecificationsMatching(severity);

      return specifications.Clone() as ArrayList;
    }

    public void RemoveGeneralSetting(string settingName)
    {
      if (settingName != null)
      {
        this.primGeneralSettings.Remove(settingName);
      }
    }
    #endregion

    #region Public Properties
    public bool CaptureStack
    {
      get
      {
        return this.i_CaptureStack;
      }
      set
      {
        this.i_CaptureStack = value;
      }
    }
    /// <summary>
    /// Returns a new copy on each read; changes go through the Add, Remove and Clear methods.
    /// </summary>
    public NameValueCollection GeneralSettings
    {
      get
      {
        return new NameValueCollection(this.primGeneralSettings);
      }
    }
    public bool IsLoggingEnabled
    {
      get
      {
        return i_IsLoggingEnabled;
      }
      set
      {
        this.i_IsLoggingEnabled = value;
      }
    }
    public bool RecursiveLogging
    {
      get
      {
        return this.i_RecursiveLogging;
      }
      set
      {
        this.i_RecursiveLogging = value;
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Example: general settings {Timeout=30, Db=Main} and a specification that holds Db=Other end
    /// with Db=Other and Timeout=30. General settings only enter through AddGeneralSetting, so
    /// names are non-empty, values are non-null and AddRuntimeSetting accepts every one.
    /// </summary>
    private void AppendGeneralSettingsTo(ExceptionHandlerSpecification specification)
    {
      string generalSetting;

      string[] generalSettings = this.primGeneralSettings.AllKeys;

      for (int i = 0; i < generalSettings.Length; i++)
      {
        generalSetting = generalSettings[i];

        if (specification.RuntimeSettingNamed(generalSetting) == null)
        {
          specification.AddRuntimeSetting(generalSetting, this.primGeneralSettings[generalSetting]);
        }
      }
    }

    /// <summary>
    /// Creates the list for a severity on first use and returns the stored list itself, so the
    /// caller in this class adds to it directly.
    /// </summary>
    private ArrayList primHandlerSpecificationsMatching(Severity severity)
    {
      if (!this.HandlerSpecifications.ContainsKey(severity))
      {
        this.HandlerSpecifications[severity] = new ArrayList();
      }

      return (ArrayList)this.HandlerSpecifications[severity];
    }
    #endregion

    #region Private Properties
    private Hashtable HandlerSpecifications
    {
      get
      {
        return this.i_HandlerSpecifications;
      }
      set
      {
        this.i_HandlerSpecifications = value;
      }
    }

    private NameValueCollection primGeneralSettings
    {
      get
      {
        return this.i_GeneralSettings;
      }
      set
      {
        this.i_GeneralSettings = value;
      }
    }
    #endregion
  }
}
