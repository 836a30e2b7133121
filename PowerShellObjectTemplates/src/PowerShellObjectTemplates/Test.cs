/*
 * Builds a sample PSObject whose visible properties are script properties that read hidden note
 * properties.
 */
using System;
using System.Collections;
using System.Management.Automation;

namespace PowerShellObjectTemplates
{
  public class Test
  {
    EngineIntrinsics ExecutionContext;
    
    public Test(EngineIntrinsics executionContext)
    {
      ExecutionContext = executionContext;
    }

    

    /// <summary>
    /// The value goes into a note property named "_" plus name. A script property under the plain
    /// name runs "$this._name", so reading Dog returns "Rin Tin Tin". This needs a non-null
    /// ExecutionContext.
    /// </summary>
    void AddProperty(PSObject obj, string name, Object value)
    {
      string valueName = "_" + name;
      obj.Members.Add(new PSNoteProperty(valueName, value));

      string script = "$this._"+ name;
      ScriptBlock block = ExecutionContext.InvokeCommand.NewScriptBlock(script);

      obj.Properties.Add(new PSScriptProperty(name, block));
    }

    public PSObject M1()
    {
      PSObject obj = new PSObject();

      AddProperty(obj, "Dog","Rin Tin Tin");
      ArrayList list = new ArrayList();
      list.Add(1);
      list.Add("two");
      list.Add(System.DateTime.Now);

      AddProperty(obj, "x", list);

      return obj;
    }

    
  }
}
