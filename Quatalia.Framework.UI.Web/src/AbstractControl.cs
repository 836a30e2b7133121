  /*
   * Base user control that gives derived controls hooks for setup and view refresh. OnInit runs
   * InitializeComponent and then InitializeHandlers before base initialization, and OnPreRender
   * calls UpdateView just before rendering. It also holds a per-instance model object and a
   * UIBuilder created in the constructor, and it offers shortcuts to the current request's item
   * dictionary and to application settings.
   */
  using System;
  using Quatalia.Framework.Configuration;
  using System.Collections;
  using System.Collections.Specialized;

  namespace Quatalia.Framework.UI.Web 
  {
    public class AbstractControl : 
      System.Web.UI.UserControl
    {
      #region Constructors
      public AbstractControl()
      {
        Builder = new UIBuilder();
      }
      #endregion

      #region Private Members
      private object i_Model;
      private UIBuilder i_Builder;
      #endregion

      #region Public Methods
      public virtual void UpdateModel()
      {
      }

      public virtual void UpdateView()
      {
      }
      #endregion

      #region Protected Methods
      protected virtual void AddContext(string Key ,  object Value)
      {
        // The value is stored in the request's Items dictionary, so the page and other controls
        // can read it during the same request only, and an existing key is overwritten.
        ContextVariables[Key] = Value;
      }

      protected virtual void InitializeComponent()
      {
      }
    
      protected virtual void InitializeHandlers()
      {
      }
      /// <summary>
      /// Components are set up before handlers are wired, and both run before base.OnInit, so
      /// handlers are in place when the Init event fires.
      /// </summary>
      protected override void OnInit(EventArgs e)
      {
        //
        // Required for Designer support.
        //
        InitializeComponent();
        InitializeHandlers();
        base.OnInit(e);
      }
      protected virtual void ResetSession()
      {
      }
    
      protected virtual void Transfer(string url)
      {
        Server.Transfer(url);
      }
      protected override void OnPreRender(EventArgs e)
      {
        // PreRender comes after postback event handling, so UpdateView sees any model changes made
        // by event handlers.
        UpdateView();
        base.OnPreRender(e);
      }
      #endregion

      #region Public Members
      public virtual object Model
      {
        get
        {
          return i_Model;
        }
        set 
        {
          i_Model = value;
        }
      }
      #endregion

      #region Protected Members
      protected virtual string PageName
      {
        get
        {
          // For a type named menu_ascx this yields menu.ascx, and a name without _ascx comes back
          // unchanged.
          return this.GetType().Name.Replace("_ascx",".ascx");
        }
      }
    
      protected UIBuilder Builder
      {
        get 
        {
          return i_Builder;
        }
        set
        {
          i_Builder = value;
        }
      }

      protected IDictionary ContextVariables
      {
        get 
        {
          return System.Web.HttpContext.Current.Items;
        }
      }

      protected NameValueCollection Settings
      {
        get 
        {
          return ApplicationConfiguration.Settings;
        }
      }
      #endregion
    }
  }
