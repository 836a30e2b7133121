# Checks each job of PowerShellObjectTemplates in PowerShell 7; prints "N passed, N failed".
Import-Module (Join-Path $PSScriptRoot '../../bin/PowerShellObjectTemplates.psd1')
$xml = Join-Path ([IO.Path]::GetTempPath()) 'PowerShellObjectTemplatesTests.xml'
Set-Content $xml '<config home="$HOME"><server host="h1" port="1"/><user name="a"/><user name="b"/><list><item>x</item></list><dir>$HOME</dir></config>'
$script:passed = 0; $script:failed = 0
function Check([string]$name, [scriptblock]$test) {
    try { if (& $test) { $script:passed++ } else { $script:failed++; "FAILED: $name" } }
    catch { $script:failed++; "FAILED: $name ($_)" }
}
function Throws([scriptblock]$block) { try { & $block; $false } catch { $true } }

Check 'Get-XmlConfig writes the name with " mod2"' { (Get-XmlConfig $xml) -eq "$xml mod2" }
Check 'Get-XmlConfig refuses an empty name' { Throws { Get-XmlConfig '' } }
$tables = [PowerShellObjectTemplates.ReadXmlConfig]::new($ExecutionContext).ReadFile($xml)
Check 'ReadXmlConfig expands attributes and element text and nests tables' { $tables.home -eq $HOME -and $tables.dir[0] -eq $HOME -and @($tables.user).Count -eq 2 -and $tables.server[0].port -eq '1' }
Check 'ReadXmlConfig without a context leaves attributes as written' { [PowerShellObjectTemplates.ReadXmlConfig]::new().ReadFile($xml).home -eq '$HOME' }
$flatten = [PowerShellObjectTemplates.FlattenArrays]::new($tables)
$flatten.Process('server'); $flatten.Process('list')
Check 'FlattenArrays merges a one-item array of several keys into its parent' { $tables.host -eq 'h1' -and -not $tables.ContainsKey('server') }
Check 'FlattenArrays gives a one-key array that key''s value' { @($tables.list)[0] -eq 'x' }
Check 'FlattenArrays refuses an array of more than one item' { Throws { $flatten.Process('user') } }
$tree = [PowerShellObjectTree.ObjectTreeReader]::new($ExecutionContext).ReadFile($xml)
Check 'ObjectTreeReader reads members and lists' { $tree.server.host -eq 'h1' -and $tree.user.Count -eq 2 -and $tree.home -eq $HOME }
$names = [System.Collections.ArrayList]::new()
[PowerShellObjectTree.IterateObjectTree]::new().Execute($tree, 'user', { param($o) [void]$names.Add($o.name) })
Check 'IterateObjectTree runs the script on each object on the path' { ($names -join ',') -eq 'a,b' }
$m1 = [PowerShellObjectTemplates.Test]::new($ExecutionContext).M1()
Check 'Test.M1 builds script properties' { $m1.Dog -eq 'Rin Tin Tin' -and $m1.x.Count -eq 3 -and $m1._Dog -eq 'Rin Tin Tin' }
Remove-Item $xml
"$($script:passed) passed, $($script:failed) failed"
