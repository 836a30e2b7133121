# Runs each job of PowerShellObjectTemplates on the XML file given: pwsh -File Run.ps1 <file.xml>
param([Parameter(Mandatory)][string]$XmlFile)
$XmlFile = (Resolve-Path $XmlFile).Path
Import-Module (Join-Path $PSScriptRoot '../../bin/PowerShellObjectTemplates.psd1')

"Get-XmlConfig: " + (Get-XmlConfig $XmlFile)
try { Get-XmlConfig '' } catch { "Get-XmlConfig '': refused ($($_.FullyQualifiedErrorId))" }

$tables = [PowerShellObjectTemplates.ReadXmlConfig]::new($ExecutionContext).ReadFile($XmlFile)
"ReadXmlConfig: " + ($tables | ConvertTo-Json -Depth 8 -Compress)
$root = $tables.psobject.BaseObject
# Collapse each element that occurs once and holds a table (FlattenArrays refuses text).
foreach ($key in @($root.Keys)) {
    if (@($root[$key]).Count -eq 1 -and @($root[$key])[0] -is [hashtable]) { [PowerShellObjectTemplates.FlattenArrays]::new($tables).Process($key) }
}
"FlattenArrays: " + ($tables | ConvertTo-Json -Depth 8 -Compress)

$tree = [PowerShellObjectTree.ObjectTreeReader]::new($ExecutionContext).ReadFile($XmlFile)
"ObjectTreeReader: " + ($tree | ConvertTo-Json -Depth 8 -Compress)
$first = @($tree.PSObject.Properties | Where-Object { $_.Value -is [System.Collections.ArrayList] })[0]
if ($first) {
    $seen = [System.Collections.ArrayList]::new()
    [PowerShellObjectTree.IterateObjectTree]::new().Execute($tree, $first.Name, { param($o) [void]$seen.Add(($o.PSObject.Properties | ForEach-Object { "$($_.Name)=$($_.Value)" }) -join ' ') })
    "IterateObjectTree over '$($first.Name)': " + ($seen -join '; ')
}

$m1 = [PowerShellObjectTemplates.Test]::new($ExecutionContext).M1()
"Test.M1: Dog=$($m1.Dog) x=$($m1.x -join ',')"
