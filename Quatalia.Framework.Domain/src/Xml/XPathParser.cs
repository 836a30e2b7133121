using System;
using System.Collections;
using System.Xml;

namespace Quatalia.Framework.Domain.Xml
{
	/// <summary>
	/// Reads values out of an XML document by XPath expressions. An invalid expression raises
	/// System.Xml.XPath.XPathException.
	/// </summary>
	[Serializable]
	public class XPathParser
	{
		#region Fields
		private XmlDocument i_Document;
		#endregion

		#region Methods
		/// <summary>
		/// The value of the first node the expression matches: an attribute's or a text node's
		/// value; an empty string for an element or when nothing matches.
		/// </summary>
		public string ValueAt(string expression)
		{
			XmlNode node = Document.SelectSingleNode(expression);
			if (node == null || node.Value == null)
			{
				return string.Empty;
			}
			return node.Value;
		}

		/// <summary>
		/// The values of all the nodes the expression matches, in document order.
		/// </summary>
		public ICollection ValuesMatching(string expression)
		{
			ArrayList values = new ArrayList();
			foreach (XmlNode node in Document.SelectNodes(expression))
			{
				values.Add(node.Value == null ? string.Empty : node.Value);
			}
			return values;
		}
		#endregion

		#region Properties
		public XmlDocument Document
		{
			get { return i_Document; }
		}
		#endregion

		#region Constructors
		public XPathParser(XmlDocument document)
		{
			i_Document = document;
		}
		#endregion
	}
}
