using System.ComponentModel;
using System.Management.Automation;

namespace PowerShellObjectTemplates
{
  /// <summary>
  /// Lets the installer utility register this assembly as a shell extension.
  /// </summary>
  [RunInstaller(true)]
  public class ZendavoCommonSnapin : PSSnapIn
  {
    /// Create an instance of the snap-in class.
    public ZendavoCommonSnapin()
    {
    }

    /// Get the name of the snap-in.
    /// The name is used as the PSSnapInName when importing this snap-in,
    /// or when using the Get-PSSnapIn command.
    public override string Name
    {
      get
      {
        // This name is what scripts pass to add the extension to a session.
        return "ZendavoCommon";
      }
    }

    /// Get the vendor of the snap-in.
    public override string Vendor
    {
      get
      {
        return "SolnotecSystems";
      }
    }

    /// Get the resource file and resource base name for the vendor.
    public override string VendorResource
    {
      get
      {
        // Given as resource base name and resource name, separated by a comma.
        return "ZendavoCommon,SolnotecSystems";
      }
    }

    public override string Description
    {
      get
      {
        return "This is a PowerShell snap-in for ZendavoCommon.";
      }
    }
  }
}
