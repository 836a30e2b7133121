  /*
   * Base page that mirrors the user-control base. OnInit runs InitializeComponent and then
   * InitializeHandlers before base initialization, and OnPreRender calls UpdateView before
   * rendering. Here UpdateModel and UpdateView are protected rather than public, and SetModel is
   * an extra empty hook. The page carries a model object and a UIBuilder made in the constructor,
   * and it gives access to request items and application settings.
   */
  using System;
  using Quatalia.Framework.Configuration;
  using System.Collections;
  using System.Collections.Specialized;

  namespace Quatalia.Framework.UI.Web 
  {
		public class AbstractPage : System.Web.UI.Page
		{
			#region Constructors
			public AbstractPage()
			{
				Builder = new UIBuilder();
			}
			#endregion

			#region Private Members
			private object i_Model;
			private UIBuilder i_Builder;
			#endregion
			#region Protected Methods
			protected void AddContext(string Key , object Value)
			{
				// Items last for one request, and setting an existing key replaces its value.
				ContextVariables[Key] = Value;
			}
			protected virtual void InitializeComponent()
			{
			}

			protected virtual void InitializeHandlers()
			{
			}

			protected override void OnInit(EventArgs e)
			{
				//
				// Required for Designer support.
				//
				InitializeComponent();
				InitializeHandlers();
				base.OnInit(e);
			}

			protected override void OnPreRender(EventArgs e)
			{
				UpdateView();
				base.OnPreRender(e);
			}

			protected virtual void ResetSession()
			{
			}

			protected virtual void SetModel()
			{
			}

			protected virtual void Transfer(string url)
			{
				Server.Transfer(url);
			}

			protected virtual void UpdateModel()
			{
			}

			protected virtual void UpdateView()
			{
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
			protected virtual UIBuilder Builder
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
	
			protected virtual IDictionary ContextVariables
			{
				get 
				{
					// This needs a current HTTP request, and the same dictionary is shared with
					// the controls on the page.
					return System.Web.HttpContext.Current.Items;
				}
			}

			protected virtual string PageName
			{
				get
				{
					// For a type named default_aspx this gives default.aspx.
					return this.GetType().Name.Replace("_aspx" , ".aspx");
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
