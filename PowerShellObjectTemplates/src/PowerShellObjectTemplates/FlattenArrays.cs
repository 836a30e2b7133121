/*
 * Collapses one-element arrays found at a slash-separated path inside a tree of Hashtables, object
 * arrays and PSObjects. The object overload of Process dispatches by type. The array overload
 * sends the same remaining path to every element. The Hashtable overload uses up one segment per
 * level, and at the last segment replaces that entry's array with its Hashtable's contents. All
 * levels share one segment list: each level pops a segment on entry and pushes it back before
 * returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;

namespace PowerShellObjectTemplates
{
  public class FlattenArrays
  {
    private object i_Root;

    private List<string> CovertPathArray(string path)
    {
      // Both separators are accepted, so "a/b\c" gives the segments a, b and c.
      string[] pathArray = path.Split(new char[] {'/', '\\'});
      return new List<string>(pathArray);
    }

    private string PopPath(List<string> pathList)
    {
      string path = pathList[0];
      pathList.RemoveAt(0);
      return path;
    }

    private void PushPath(string path, List<string> pathList)
    {
      pathList.Insert(0, path);
    }

    // Add the elements of the hash table to the target hash table.
    // For now it is an error if the elements overlap.
    private void ReKeyHashTableEntry(Hashtable ht, string key, object val)
    {
      Hashtable targetHashTable = val as Hashtable;

      // If the inner table has several keys, they all replace the outer key: A holding @{x=1; y=2}
      // leaves x=1 and y=2 on ht and no A. With one key, only the value is kept, so @{x=1} makes A
      // equal 1. An empty inner table leaves the entry unchanged.
      if(targetHashTable.Keys.Count > 1)
      {
        // Multiple Targets
        ht.Remove(key);
        foreach(string targetKey in targetHashTable.Keys)
        {
          if(ht.ContainsKey(targetKey))
          {
            throw new Exception("Attempting to Flatten to a Hash Table with Name Conflict.");
          }
          ht.Add(targetKey, targetHashTable[targetKey]);
        }
      }
      else
      {
        // Single Target
        foreach(string targetKey in targetHashTable.Keys)
        {
          ht[key] = targetHashTable[targetKey];
        }
      }
    }

    private object FlattenArrayToHashTableEntry(Hashtable ht, string key, object[] inArray)
    {
      if(inArray.Length > 1)
      {
        throw new Exception("Attempting to Flatten an Array with more than one entry.");
      }

      object val = inArray[0];

      // A Hashtable wrapped in a PSObject is unwrapped, so it is accepted here too.
      if(val is PSObject)
      {
        val = (val as PSObject).BaseObject;
      }

      if(val is Hashtable)
      {
        ReKeyHashTableEntry(ht, key, val);
      }
      else
      {
        throw new Exception("Attempting to Flatten an Array without a Hashtable");
      }

      return val;
    }

    private void FlattenHashTableEntry(Hashtable ht, string key)
    {
      object val = ht[key];

      if(val != null)
      {
        if(val is PSObject)
        {
          val = (val as PSObject).BaseObject;
        }

        // Values that are not arrays are left as they are.
        if(val is object[])
        {
          val = FlattenArrayToHashTableEntry(ht, key, val as object[]);
        }
      }
    }

    object Process(Hashtable ht, List<string> pathList)
    {
      string path = PopPath(pathList);

      // When more segments remain, descend into the child and store the returned value back. A
      // PSObject child comes back as a new wrapper. A missing key gives null, which is then stored
      // under that name.
      if(pathList.Count > 0)
      {
        ht[path] = Process(ht[path], pathList);
      }
      else
      {
        FlattenHashTableEntry(ht, path);
      }

      // Restoring the segment lets the array overload hand the same path to the next element.
      PushPath(path, pathList);

      return ht;
    }

    object Process(object[] array, List<string> pathList)
    {
      for(int i = 0; i < array.Length; i++)
      {
        array[i] = Process(array[i], pathList);
      }
      return array;
    }

    object Process(object val, List<string> pathList)
    {
      if(val != null)
      {
        if(val is PSObject)
        {
          PSObject psobj = val as PSObject;
          object baseObject = Process(psobj.BaseObject, pathList);
          // The base object is processed and rewrapped in a new PSObject.
          val = new PSObject(baseObject);
        }
        else if(val is Hashtable)
        {
          val = Process(val as Hashtable, pathList);
        }
        else if(val is object[])
        {
           val = Process(val as object[], pathList);
        }
        else
        {
          // Reaching a value of any other type while path segments remain throws.
          throw new Exception("Invalid path for Flatten");
        }
      }

      return val;
    }

    public object Root
    {
      get {return i_Root;}
      set {i_Root = value;}
    }


    public FlattenArrays(object root)
    {
      Root = root;
    }

    public void Process(string pathstring)
    {
      // The return value is discarded, because the Hashtables and arrays under Root are changed in
      // place.
      Process(Root, CovertPathArray(pathstring));
    }

  }

}
