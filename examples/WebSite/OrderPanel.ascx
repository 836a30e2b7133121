<%@ Control Language="C#" Inherits="Quatalia.Framework.UI.Web.AbstractControl" %>
<%@ Import Namespace="Quatalia.Framework.Domain.Rules" %>
<script runat="server">
	// Holds when an order number was given.
	class HasOrderRule : IRule
	{
		public void ApplyTo(object context)
		{
		}

		public bool CanBeAppliedTo(object context)
		{
			return !string.IsNullOrEmpty((string) context);
		}

		public bool ShouldStopProcessing()
		{
			return false;
		}
	}

	protected override void InitializeComponent()
	{
		Builder.AddRule(new HasOrderRule(), new string[] { "ShipButton" });
	}

	public override void UpdateView()
	{
		Builder.Build(this, Request.QueryString["order"]);
		PanelName.Text = PageName + " for role " + ContextVariables["Role"];
	}
</script>
<asp:Label id="PanelName" runat="server" />
<asp:Button id="ShipButton" Text="Ship" runat="server" />
