<%@ Page Language="C#" Inherits="Quatalia.Framework.UI.Web.AbstractPage" %>
<%@ Import Namespace="Quatalia.Framework.Domain.Rules" %>
<%@ Register TagPrefix="example" TagName="OrderPanel" Src="~/OrderPanel.ascx" %>
<script runat="server">
	// Holds when the request's role is the one the rule names; a stopping rule that holds ends the build.
	class RoleRule : IRule
	{
		private string i_Role;
		private bool i_Stop;
		private bool i_Holds;

		public RoleRule(string role, bool stop)
		{
			i_Role = role;
			i_Stop = stop;
		}

		public void ApplyTo(object context)
		{
		}

		public bool CanBeAppliedTo(object context)
		{
			i_Holds = i_Role == (string) context;
			return i_Holds;
		}

		public bool ShouldStopProcessing()
		{
			return i_Stop && i_Holds;
		}
	}

	protected override void InitializeComponent()
	{
		Builder.AddRule(new RoleRule("admin", true), new string[] { "DeleteButton", "SaveButton" });
		Builder.AddRule(new RoleRule("clerk", false), new string[] { "SaveButton" });
	}

	protected override void InitializeHandlers()
	{
		Load += delegate { AddContext("Role", Request.QueryString["role"]); Model = Request.QueryString["order"]; };
	}

	protected override void UpdateView()
	{
		Builder.Build(this, ContextVariables["Role"]);
		Heading.Text = Settings["Example.Greeting"] + " (" + PageName + "), order " + Model;
	}
</script>
<html>
<body>
	<form runat="server">
		<asp:Label id="Heading" runat="server" />
		<asp:Button id="SaveButton" Text="Save" runat="server" />
		<asp:Button id="DeleteButton" Text="Delete" runat="server" />
		<example:OrderPanel id="Panel" runat="server" />
	</form>
</body>
</html>
