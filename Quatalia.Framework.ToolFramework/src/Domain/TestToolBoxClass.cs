/*
 * Exposes ToolBox's protected and internal configuration members through internal wrappers so
 * tests in this assembly can reach them. Its constructor still runs the full ToolBox load, so
 * TestReadToolboxConfig loads everything a second time.
 */
using System.Xml;
using System.Xml.Schema;

namespace Quatalia.Framework.ToolFramework.Domain
{
	internal class TestToolBoxClass : ToolBox
	{
		internal string TestConfigFileName 
		{
			get{ return ConfigFileName; }
		}


		internal bool TestValidateToolboxConfig(string XMLText)
		{
			return ValidateToolboxConfig(XMLText);
		}


		internal void TestReadToolboxConfig()
		{
			ReadToolboxConfig();
		}


		internal XmlDocument TestConfigXmlDoc
		{
			get{ return this.ConfigXmlDoc; }
		}


		public TestToolBoxClass(string configFileName, ValidationEventHandler validationError) : base(configFileName, validationError)
		{
		}
	}
}
