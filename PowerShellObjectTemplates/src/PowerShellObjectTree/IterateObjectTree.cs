/*
 * Runs a script block on every object reached by following a path of member names through a
 * PSObject tree. The walk fans out across ArrayList members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;


namespace PowerShellObjectTree
{
  public class IterateObjectTree
  {
    ScriptBlock i_Script;

    public IterateObjectTree()
    {
    }

    public void Execute(PSObject obj, string path, ScriptBlock script)
    {
      // Convert the path string into a stack
      string[] pathArray = path.Split(new char[] {'\\', '/', '.' });
      List<string> pathList = new List<string>(pathArray);
      // The Stack constructor pushes items in list order, so reversing first puts the first
      // segment on top: "a.b" pops a, then b.
      pathList.Reverse();
      Stack<string> pathStack = new Stack<string>(pathList);

      Execute(obj, pathStack, script);
    }

    private void Execute(PSObject obj, Stack<string> pathStack, ScriptBlock script)
    {
      // With all segments used, this object is a target.
      if(pathStack.Count == 0)
      {
        script.Invoke(obj);
        return;
      }

      string name = pathStack.Pop();

      PSMemberInfo member = obj.Members[name];
      if (member != null)
      {
        object val = member.Value;
        // Only PSObject and ArrayList values are followed; a missing member or any other value
        // ends this branch silently.
        if(val is PSObject)
        {
          Execute(val as PSObject, pathStack, script);
        }
        else if(val is ArrayList)
        {
          Execute(val as ArrayList, pathStack, script);
        }
      }

      // Pushing the name back lets the next ArrayList item walk the same remaining path.
      pathStack.Push(name);
    }

    private void Execute(ArrayList array, Stack<string> pathStack, ScriptBlock script)
    {
      foreach(object item in array)
      {
        // Items that are not PSObjects are skipped.
        if(item is PSObject)
        {
          Execute(item as PSObject, pathStack, script);
        }
      }
    }
  }
}
