  using System;
  using System.Collections;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using Quatalia.Framework.Domain.Rules;

  namespace Quatalia.Framework.UI.Web
  {
    [Serializable]
    public class UIBuilder
    {
      /// <summary>
      /// Constructor. 
      /// Initializes the UIBuilder to view the given context 
      /// </summary>
      /// <param name="Context"></param>
      public UIBuilder() : this(null){}
      /// <summary>
      /// The context is kept for Build(view) calls; null is accepted and passed to each rule
      /// unchanged.
      /// </summary>
      public UIBuilder(Object Context)
      {
        Rules = new ArrayList();
        this.Context = Context;
      }

      /// <summary>
      /// Attaches view items to a given rule.  
      /// If the given rule applies to this context, the ids of the controls 
      /// in the view that need to be enabled, are enabled. 
      /// If the rule does not apply then the controls are disabled 
      /// </summary>
      public void AddRule(IRule rule, ICollection consequences)
      {
        // Pairs the rule with its control ids; the same rule can be added more than once and each
        // pair is applied.
        DictionaryEntry rc = new DictionaryEntry(rule, consequences);
        Rules.Add(rc);
      }

      /// <summary>
      /// Build this <see cref="UIBuilder"/>, based on the current context 
      /// </summary>
      /// <param name="view"> The <see cref="Control"/> to update, based on this context </param>
      public virtual void Build(Control view)
      {
        Build(view, Context);
      }

      /// <summary>
      /// Build this <see cref="UIBuilder"/>, based on the given context 
      /// </summary>
      /// <param name="view"> The <see cref="Control"/> to update, based on this context </param>
      /// <param name="context"> The context to use when updating the given view </param>
      public virtual void Build(Control view , Object context)
      {
        // Rules run in the order they were added, and a later rule can override an Enabled value
        // set by an earlier one.
        foreach(DictionaryEntry anEntry in Rules)
        {
          ApplyTo(anEntry , view , context);
          IRule rule = (IRule)anEntry.Key;
          // Checked after the rule is applied, so a stopping rule still takes effect and only the
          // rules after it are skipped.
          if (rule.ShouldStopProcessing())
            break;
        }
      }

      /// <summary>
      /// Remove a rule and its view-mapping from this <see cref="UIBuilder"/>
      /// </summary>
      /// <param name="rule"> The <see cref="IRule"/> to remove from this builder </param>
      public void RemoveRule(IRule rule)
      {
        // Iterates a copy so the list can be modified inside the loop; only the first pair with
        // this exact rule instance is removed.
        foreach(DictionaryEntry anEntry in (ArrayList)Rules.Clone())
        {
          if (anEntry.Key == rule)
          {
            Rules.Remove(anEntry);
            break;
          }
        }
      }

      protected virtual void ApplyTo(DictionaryEntry anEntry , Control aView, Object Context)
      {
        IRule rule = (IRule)anEntry.Key;
        bool Value = rule.CanBeAppliedTo(Context);
        ICollection ids = (ICollection)anEntry.Value;
        WebControl currentControl = null;
        // Every id must be a string, or the loop throws an InvalidCastException.
        foreach (string id in ids)
        {
          // FindControl searches only the view's naming container; a found control that is not a
          // WebControl throws an InvalidCastException.
          currentControl = (WebControl)aView.FindControl(id);
          SetControl(currentControl , Value);
        }
      } 

      protected virtual void SetControl(WebControl control , bool Value)
      {
        // Ids with no matching control are skipped silently.
        if (null == control)	
          return;
        control.Enabled = Value;
      }

      protected object Context 
      {
        get { return i_Context; }
        set { i_Context = value; }
      }

      public ArrayList Rules 
      {
        get { return i_Rules; }
        set { i_Rules = value; }
      }

      private object i_Context;
      private ArrayList i_Rules;
    }
  }
