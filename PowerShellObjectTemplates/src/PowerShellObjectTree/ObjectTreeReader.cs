using System;
using System.Collections;
using System.Management.Automation;
using System.Xml;


namespace PowerShellObjectTree
{
  public class ObjectTreeReader
  {
    private EngineIntrinsics i_ExecutionContext;
    private bool i_ExpandStrings;

    public EngineIntrinsics ExecutionContext {get {return i_ExecutionContext;}}

    public bool ExpandStrings
    {
      get {return i_ExpandStrings;}
      set {i_ExpandStrings = value;}
    }

    public ObjectTreeReader(EngineIntrinsics executionContext)
    {
      i_ExecutionContext = executionContext;
      // With an execution context, expansion is on by default; the parameterless constructor
      // leaves it off.
      ExpandStrings = true;
    }

    public ObjectTreeReader()
    {
      ExpandStrings = false;
    }

    // Expand a XmlNode value or XmlAttribute value to the string it references if appropriate, depending upon the setting of ExpandStrings.
    private string ExpandString(string str)
    {
      // Expansion happens only when enabled, a context exists and the value is not null; otherwise
      // the text is returned as it is.
      if(!(ExpandStrings && ExecutionContext != null && str != null))
      {
        return str;
      }
      return ExecutionContext.InvokeCommand.ExpandString(str);
    }

    // Add each attribute as a note property of psobj.
    private void AddNodeAttributes(PSObject psobj, XmlAttributeCollection attributes)
    {
      if(attributes != null)
      {
        foreach(XmlAttribute attribute in attributes)
        {
          // Adding a member whose name already exists, for example an attribute named like an
          // earlier one, fails in Add.
          psobj.Members.Add(new PSNoteProperty(attribute.Name,ExpandString(attribute.Value)));
        }
      }
    }

    // Add as an ArrayList.
    private void AddArrayMember(PSMemberInfo member, XmlNode childNode)
    {
      ArrayList array;
      if(member.Value is ArrayList)
      {
        array = member.Value as ArrayList;
      }
      else
      {
          array = new ArrayList();
          array.Add(member.Value);
          member.Value = array;
        
      }
      // Duplicate element names become a list: the first value is wrapped in a list, then each
      // later sibling is appended.
      array.Add(Parse(childNode));
      return;
    }


    // Add each child node as a note property of psobj.
    void AddChildNodes(PSObject psobj, XmlNode node)
    {
      if(node.HasChildNodes)
      {
        foreach(XmlNode childNode in node.ChildNodes)
        {
          // Names starting with '#' are text, comment and similar nodes, which are not turned into
          // members.
          if(childNode.Name[0] != '#')
          {
            PSMemberInfo member = psobj.Members[childNode.Name];
            if (member == null)
            {
              psobj.Members.Add(new PSNoteProperty(childNode.Name, Parse(childNode)));
            }
            else
            {
              AddArrayMember(member, childNode);
            }
            
          }
        }
      }
    }

    // Parse recursivly turns an XmlNode object into a PSObject
    // with memebrs representing subnodes and attributes.
    // Recursion Terminiation Node Type: XmlText: Returns the
    // node value as a PSObject.
    PSObject Parse(XmlNode node)
    {
      PSObject psobj;

      // Text content becomes the base value of the object, while attributes and child elements are
      // still added as members on top of it.
      if(node.FirstChild is XmlText)
      {
        string nodeValue = ((XmlText)node.FirstChild).Value;
        psobj = new PSObject(ExpandString(nodeValue));
      }
      else
      {
        psobj = new PSObject();
      }
      AddNodeAttributes(psobj, node.Attributes);
      AddChildNodes(psobj, node);
      return psobj;
    }

    public PSObject ReadFile(string filename)
    {
      XmlDocument doc = new XmlDocument();
			using(XmlTextReader reader = new XmlTextReader(filename))
      {
        // No resolver, so external entities and DTDs referenced by the file are not fetched.
        reader.XmlResolver = null;
        doc.Load(reader);
      }
      return ReadXml(doc);
    }

    public PSObject ReadXml(XmlDocument doc)
    {
      XmlElement rootElement = doc.DocumentElement;
      PSObject psobj = Parse(rootElement);
      return psobj;
    }
  }
}
