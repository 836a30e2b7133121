using System.Management.Automation;

namespace PowerShellObjectTemplates
{
	[Cmdlet(VerbsCommon.Get, "XmlConfig")]
	public class GetXmlConfig : PSCmdlet
	{
		private string i_ConfigFileName;

		// This Parameter will be constrained to be: Non Null and non empty.
    [Parameter(Position=0)]
    [ValidateNotNullOrEmpty]
    public string ConfigFileName
    {
			get {return i_ConfigFileName;}
			set {i_ConfigFileName = value;}
    }

		protected override void ProcessRecord()
		{
      // Writes the name with a fixed suffix; enumerating a string yields it as a single item.
      WriteObject(ConfigFileName + " mod2", true);
			return;
		}
	}
}
