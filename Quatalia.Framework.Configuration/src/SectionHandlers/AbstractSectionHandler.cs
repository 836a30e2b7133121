using System;
using System.Collections;
using System.IO;
using System.Configuration;
using System.Xml;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Configuration.SectionHandlers;

namespace Quatalia.Framework.Configuration.SectionHandlers
{
    /// <summary>
    /// Flattens the configSets of a section into one appSettings node, then hands that node to
    /// NameValueFileSectionHandler. Subclasses decide through ShouldProcessNode which configMaps
    /// apply.
    /// </summary>
    [Serializable()]
	public abstract class AbstractSectionHandler : IConfigurationSectionHandler
	{
		#region Constants

		// The kind of things that are in parenthesis
		const string ATTRIBUTE_NAME = "name";
		const string ATTRIBUTE_HOSTNAME = "hostname";
		const string ATTRIBUTE_SET = "set";
		const string ATTRIBUTE_APPCONFIG_XML = "ApplicationConfigXml";
		const string ATTRIBUTE_KEY = "key";
		const string ATTRIBUTE_VALUE = "value";

		// The table of elements that we will be manipulating
		const string APPSETTINGS_TAG = "appSettings";
		const string CONFIGMAP_TAG = "configMap";
		const string ADD_TAG = "add";
		const string REMOVE_TAG = "remove";
		const string CLEAR_TAG = "clear";
		const string INCLUDE_TAG = "include";
		const string CONFIGSET_TAG = "configSet";
		const string APPLICATION_SET_TAG = "applicationSet";
		const string COMMENT_TAG = "#comment";
		const string WHITESPACE_TAG = "#whitespace";

		//Xpath static components that we'll need.
		const string CONFIG_SET_XPATH = "../../configSet[@name=\"{0}\"]";

		// MESSAGES
		private const string INFINITE_RECURSION_ERROR_MESSAGE = "Infintite recursion path found processing configSets: {0} ";
		private const string INVALID_CONFIG_SECTION_MESSAGE = "Invalid configuration section found inside appSettings - {0}";
		private const string MISSING_HOSTNAME_MESSAGE = "Missing hostname o configuration node: {0}";
		private const string MISSING_SET_ATTRIBUTE_MESSAGE = "Missing 'set' attribute in configuration: {0}";
		private const string INVALID_CONFIGURATION_MESSAGE = "Invalid configuration: {0}";
		#endregion Constants

		#region Public Methods


		public virtual object Create(object parent, object configContext, XmlNode section)
		{
			// The result is built in the section's own document so cloned nodes can be appended to
			// it; a node from another document would be rejected.
			XmlNode retVal;

			// Create the node that we will use to keep the final XML document.
			retVal = section.OwnerDocument.CreateNode(XmlNodeType.Element, APPSETTINGS_TAG, section.NamespaceURI);
		
			// Start parsing the SnConfigSet rooted at the section that was passed in
			ParseConfigSet(retVal, section, new Stack());
		
			// This class handles the actual parsing of the <appSettings> sections that we came up with
			NameValueFileSectionHandler handler = new NameValueFileSectionHandler();
			// The gathered add, remove and clear elements are applied in document order, and a
			// clear drops everything gathered before it.
			return handler.Create(parent, configContext, retVal);
		}
		#endregion Public Methods

		#region Members to implement

		// Method used to decide whether or not to include the configSet
		// that is contained in a configMap
		protected abstract bool ShouldProcessNode(string hostname);
		#endregion Members to implement

		#region Protected Methods

		/// <summary>
		///		Parses a configset - handles the include statements.
		/// </summary>
		/// <param name="newNode">
		///		The XmlElement that we are adding to.
		/// </param>
		/// <param name="configSet">
		///		The configSet that we are parsing right now.
		/// </param>
		/// <param name="processStack">
		///		The stack that we use to perform our recursion.
		/// </param>
		protected void ParseConfigSet(XmlNode newNode, XmlNode configSet, Stack processStack) 
		{
			// get the name of the config section to see where we are in the recursion
			XmlAttribute att = configSet.Attributes[ATTRIBUTE_NAME];
			string setName = null;
			// The section root has no name attribute, so it is tracked as "appSettings". A
			// configSet actually named "appSettings" would therefore be reported as a loop.
			if(att == null)
			{
				setName = APPSETTINGS_TAG;
			}
			else
			{
				setName = att.Value;
			}

			
			// check the stack to make sure we are not in a loop
			if(processStack.Contains(setName))
			{
				// we are in a loop, let's construct an error message that shows this
				string debugPath = setName;
				// The path is rebuilt from the stack top down. With the section including A, A
				// including B and B including A, it reads "appSettings --> A --> B --> A".
				while(processStack.Count > 0)
				{
					debugPath = (string)processStack.Pop() + " --> " + debugPath;
				}
				throw new ConfigurationErrorsException(String.Format(INFINITE_RECURSION_ERROR_MESSAGE, debugPath));
			}


			// okay, this must not be a loop, push this config set onto the stack
			processStack.Push(setName);


			// now go through the children of the configuration set we will look for
			// all the elements, and the actual configsets to process
			foreach(XmlNode node in configSet.ChildNodes)
			{
				// This set is already on the stack here, so includes below it detect a cycle back
				// to it. Sets are popped on exit, so only the current path is checked, and
				// including the same set twice in sequence is allowed.
				switch(node.Name) 
				{
					case CONFIGMAP_TAG:
						// pass this off to handle <configMap>s
						ParseConfigMap(newNode, node, processStack);
						break;
					case ADD_TAG:
					case REMOVE_TAG:
						// handle <add> or <remove> elements
						ParseAddRemove(newNode, node);
						break;
					case CLEAR_TAG:
						// handle <clear> element
						ParseClear(newNode, node);
						break;
					case INCLUDE_TAG:
						// When we hit an include, pass it off to another method
						ParseInclude(newNode, node, processStack);
						break;
					case APPLICATION_SET_TAG: 
						// Handle <applicationConfig> - we need to do this
						// because having XML inside XML is nasty, doing this
						// handles the obfuscation we need to do.
						ParseApplicationSet(newNode, node);
						break;
					case CONFIGSET_TAG:
					case COMMENT_TAG:
					case WHITESPACE_TAG:
						// Don't do anything for <configSet> tags, since they are handled
						// by other methods
						// Don't do anything for <#comment> tags either, don't want them
						// to end up in our config files... not really all that overly useful
						// as they stand now.
						// Also not doing anything for raw #whitespace... all the whitespace
						// will be in the final generated document.
						break;
					// Text content (named "#text") and any element not listed above end up here
					// and fail the whole section.
					default:
						// uh-oh, invalid section contained in appSettings.
						throw new ConfigurationErrorsException(String.Format(INVALID_CONFIG_SECTION_MESSAGE, node.Name));
				}
			}

			//pop this config set back off the stack before we exit - we are done with it.
			processStack.Pop();
		}//end ParseConfigSet


		/// <summary>
		///		Checks a configMap to see if we need to process all the includes in that
		///		configMap.
		/// </summary>
		/// <param name="configMap">
		///		The configMap that we are checking
		/// </param>
		/// <returns>
		///		A boolean value indicating whether or not we need to process the includes
		///		in this configMap.
		/// </returns>
		protected virtual bool CheckConfigMap(XmlNode configMap)
		{
			string attrVal = null;

			// check that the configMap contains a hostname
			XmlAttribute hostnameAtt = configMap.Attributes[ATTRIBUTE_HOSTNAME];
			// A configMap without a hostname is an error; it is not simply skipped.
			if(hostnameAtt != null)
			{
				attrVal = hostnameAtt.Value;
			}
			else
			{
				throw new ConfigurationErrorsException(String.Format(MISSING_HOSTNAME_MESSAGE, configMap.OuterXml));
			}//end if
			
			// delegate to another method so programmers can decide what to do with the hostname
			return (ShouldProcessNode(attrVal));
		}//end CheckConfigMap

		#endregion Protected Methods

		#region Private Methods


		/// <summary>
		/// Parses an include element
		/// </summary>
		/// <param name="newNode">The XmlElement that we are building up</param>
		/// <param name="node">The XmlElement containing the include instructions</param>
		/// <param name="processStack">The Stack that we are using to process the configuration sets</param>
		private void ParseInclude(XmlNode newNode, XmlNode node, Stack processStack) 
		{
			// first check that we have another set included
			XmlAttribute setAtt = node.Attributes[ATTRIBUTE_SET];
			// The XPath looks for configSet children of the include's grandparent. For an include
			// inside a configMap under the section, or directly inside a top-level configSet, that
			// grandparent is the section itself.
			if(setAtt != null) // There was a config set
			{
				// here's the magic part, construct an Xpath to the configSet we need based on the
				// name that we see for that configSet
				// note: they need to be top level configSets!!!
				XmlNode includedSet = node.SelectSingleNode(String.Format(CONFIG_SET_XPATH, setAtt.Value));
				// An include naming a set that does not match is silently ignored.
				if(includedSet != null)
				{
					ParseConfigSet(newNode, includedSet, processStack);
				}
			}
			else	// error situation, a set element came up without a set
			{
				throw new ConfigurationErrorsException(String.Format(MISSING_SET_ATTRIBUTE_MESSAGE, node.OuterXml));
			}
		}//end ParseInclude
		
		/// <summary>
		/// Parses the <code>configMap</code> element.  Sees if the configSets should
		/// be included or not.
		/// </summary>
		/// <param name="newNode">The node that we are keeping adding to</param>
		/// <param name="node">The configMap element that we are processing</param>
		/// <param name="processStack">The stack that we are using to process the actual configSets</param>
		private void ParseConfigMap(XmlNode newNode, XmlNode node, Stack processStack) 
		{
			// check to see if we need to process this configMap
			if(CheckConfigMap(node))
			{
				// Cool, this is a config map that we should do something for
				foreach(XmlNode childNode in node.SelectNodes(INCLUDE_TAG))
				{
					// process all of the includes that exist in this configMap
					ParseInclude(newNode, childNode, processStack);
				}
			}
		}//end ParseConfigMap
		
		/// <summary>
		/// Parses the addremove element, and adds them to the 
		/// configuration we are building up.
		/// </summary>
		/// <param name="newNode">
		///		The final node that we are building up.  Will eventually
		///		contain the complete config doc.
		///	<param>
		/// <param name="node">
		///		The add/remove node that we are currently parsing.
		/// </param>
		private void ParseAddRemove(XmlNode newNode, XmlNode node) 
		{
			// I tried doing this a few different ways, and using CloneNode was the 
			// least painful.  I got a lot of errors caused by having things occur in
			// the wrong scope when I tried a number of other implementations.
			try
			{
				// Deep copy, so the source element stays in the configuration. Any failure is
				// reported with the offending element's XML.
				newNode.AppendChild(node.CloneNode(true));
			}
			catch
			{
				throw new ConfigurationErrorsException(String.Format(INVALID_CONFIGURATION_MESSAGE, node.OuterXml));
			}
		}//end ParseAddRemove
		
		/// <summary>
		/// Clears the nodes that we have already created.
		/// </summary>
		/// <param name="newNode">
		///		The final node that we are building up.  Will eventually
		///		contain the complete config doc.
		///	<param>
		/// <param name="node">
		///		The clear node that we are currently parsing.
		/// </param>
		private void ParseClear(XmlNode newNode, XmlNode node) 
		{
			//This just deletes all the child nodes of the current new XmlNode
			try
			{
				// RemoveAll clears every child and attribute of the result node. This includes
				// settings from enclosing sets, not just those from the current set.
				newNode.RemoveAll();
			}
			catch
			{
				throw new ConfigurationErrorsException(String.Format(INVALID_CONFIGURATION_MESSAGE, node.OuterXml));
			}
		}//end ParseClear

		/// <summary>
		/// Parses the applicationConfiguration element
		/// </summary>
		/// <param name="newNode">
		///		The final node that we are building up.  Will eventually
		///		contain the complete config doc.
		///	<param>
		/// <param name="node">
		///		The clear node that we are currently parsing.
		/// </param>
		private void ParseApplicationSet(XmlNode newNode, XmlNode node) 
		{
			// I think that the ConfigSectionHandler does something with
			// some of the special XML stuff (stuff like &lt; and &gt
			// ... is there an XML term for this?  The node coming in
			// has no special characters, and when we output the XmlNode
			// we get all the weird characters that we would expect because
			// it does some sort of special character translation.  For
			// now I'll just encode the raw XML during the parsing, and
			// decode it back in the configuration file parser later.
			// Seems like a reasonable hack.
			try
			{
				// We will use our utility method to produce the same kind of node
				// that our <add> elements would produce.
				XmlNode keyValue = CreateKeyValueNode(newNode, ATTRIBUTE_APPCONFIG_XML, node.OuterXml);
				// The whole applicationSet element, markup included, becomes the string value of
				// the ApplicationConfigXml key.
				newNode.AppendChild(keyValue.CloneNode(true));
			}
			catch
			{
				throw new ConfigurationErrorsException(String.Format(INVALID_CONFIGURATION_MESSAGE, node.OuterXml));
			}
		}//end ParseApplicationSet


		/// <summary>
		/// Creates a simple <add> key/value node that contains the content for the 
		/// applicationConfiguration element's XML.
		/// </summary>
		/// <param name="newNode">The node we are building up.</param>
		/// <param name="key">The key of the add node.</param>
		/// <param name="value">The value of the add node.</param>
		/// <returns>
		/// <add /> node.  
		/// </returns>
		private XmlNode CreateKeyValueNode(XmlNode newNode, string key, string value) 
		{
			// Same shape as an <add key value/> element, so NameValueFileSectionHandler reads it
			// like any other setting.
			XmlElement addElement = newNode.OwnerDocument.CreateElement(string.Empty, ADD_TAG, string.Empty);
			XmlAttribute keyAtt = newNode.OwnerDocument.CreateAttribute(string.Empty, ATTRIBUTE_KEY, string.Empty);
			keyAtt.Value = key;
			XmlAttribute valueAtt = newNode.OwnerDocument.CreateAttribute(string.Empty, ATTRIBUTE_VALUE, string.Empty);
			valueAtt.Value = value;
			addElement.Attributes.Append(keyAtt);
			addElement.Attributes.Append(valueAtt);

			return addElement;
		}//end CreateKeyValueNode
		
		#endregion Private Methods
	}
}
