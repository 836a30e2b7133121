# Module manifest: loads the cmdlets and object-tree readers of PowerShellObjectTemplates.dll.
@{
    RootModule        = 'PowerShellObjectTemplates.dll'
    ModuleVersion     = '1.0.0'
    GUID              = '5f0c3f2e-8d1a-4c55-9a57-3b1f0e6c2a41'
    CmdletsToExport   = @('Get-XmlConfig')
    FunctionsToExport = @()
    VariablesToExport = @()
    AliasesToExport   = @()
}
