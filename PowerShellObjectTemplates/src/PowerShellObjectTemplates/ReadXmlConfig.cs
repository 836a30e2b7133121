using System;
using System.Collections;
using System.Management.Automation;
using System.Xml;

namespace PowerShellObjectTemplates
{
  public class ReadXmlConfig
  {
    private EngineIntrinsics i_ExecutionContext;

    public EngineIntrinsics ExecutionContext {get {return i_ExecutionContext;}}

    public ReadXmlConfig(EngineIntrinsics executionContext)
    {
      i_ExecutionContext = executionContext;
    }

    public ReadXmlConfig()
    {
    }

    // Expand a XmlNode value or XmlAttribute value to the string it references if an execution context is available.
    private string ExpandString(string str)
    {
      if(ExecutionContext == null || str == null)
      {
        return str;
      }
      return ExecutionContext.InvokeCommand.ExpandString(str);
    }

    // Add each attribute to the hash table.
    void AddNodeAttributes(Hashtable ht, XmlAttributeCollection attributes)
    {
      if(attributes != null)
      {
        foreach(XmlAttribute attribute in attributes)
        {
          // Attribute values expand only when a context was given; Add throws on duplicate names.
          ht.Add(attribute.Name, ExpandString(attribute.Value));
        }
      }
    }

    // Returns the entry for key in ht, expected to be an ArrayList. If it doesn't exist, this
    // will put an ArrayList there.
    private ArrayList GetArrayListFromHashTable(Hashtable ht, string key)
    {
      ArrayList arrayList;

      if(ht.ContainsKey(key))
      {
        // The cast assumes every entry under this key was put there by this method, which is true
        // inside the child table built here.
        arrayList = (ArrayList)ht[key];
      }
      else
      {
        arrayList = new ArrayList();
        ht[key] = arrayList;
      }

      return arrayList;
    }

    private void AddChildValueIfOne(Hashtable childHashTable, XmlNode childNode)
    {
      Object childVal = Parse(childNode);

      // Skip hash tables without entries
      if(childVal is PSObject)
      {
        PSObject childPsObject = childVal as PSObject;
        Hashtable childHashtableVal = childPsObject.BaseObject as Hashtable;

        // Elements with no attributes and no content give an empty table and are dropped, so they
        // never create an entry.
        if(childHashtableVal.Count > 0)
        {
          ArrayList childArrayList = GetArrayListFromHashTable(childHashTable, childNode.Name);
          childArrayList.Add(childPsObject);
        }
      }
      else
      {
        // Text values are always kept, even if empty.
        ArrayList childArrayList = GetArrayListFromHashTable(childHashTable, childNode.Name);
        childArrayList.Add(childVal);
      }
    }

    // Add each child node as a hash table entry.
    void AddChildNodes(Hashtable ht, XmlNode node)
    {
      if(node.HasChildNodes)
      {
        Hashtable childHashTable = new Hashtable();

        foreach(XmlNode childNode in node.ChildNodes)
        {
          AddChildValueIfOne(childHashTable, childNode);
        }

        // Children are first collected by name so that repeated elements end up in one array.
        foreach(string key in childHashTable.Keys)
        {
          if(childHashTable[key] is ArrayList)
          {
            ArrayList nodeArray = childHashTable[key] as ArrayList;
            // Every child element becomes an array, even with one entry, for example
            // <a><b>1</b></a> gives {b = @("1")}; FlattenArrays can collapse these.
            PSObject psObj = new PSObject(nodeArray.ToArray());
            ht[key] = psObj;
          }
          else
          {
            ht[key] = childHashTable[key];
          }
        }
      }
    }

    // Parse recursivly turns an XmlNode object into a Hash table
    // with entries for subnodes and attributes.
    // Recursion Terminiation Node Type: XmlText: Returns the
    // node value as a string.
    Object Parse(XmlNode node)
    {
      // Text content wins: attributes and child elements of such a node are not read.
      if(node.FirstChild is XmlText)
      {
        return ExpandString(((XmlText)node.FirstChild).Value);
      }
      else
      {
        Hashtable ht = new Hashtable();
        AddNodeAttributes(ht, node.Attributes);
        AddChildNodes(ht, node);
        return new PSObject(ht);
      }
    }

    public object ReadFile(string filename)
    {
      XmlDocument doc = new XmlDocument();
			using(XmlTextReader reader = new XmlTextReader(filename))
      {
        // No resolver, so external references in the file are not resolved.
        reader.XmlResolver = null;
        doc.Load(reader);
      }
      XmlElement rootElement = doc.DocumentElement;
      object ht = Parse(rootElement);

      return ht;
    }
  }
}
