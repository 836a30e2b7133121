/*
 * NUnit tests that build a toolbox through TestToolBoxClass from config files found by relative
 * path, then check construction, XSD validation and the parsed contents. The constructor tests
 * expect an EnterpriseException for configs that name a bad visitor, factory or data source class,
 * and a FileNotFoundException when the config or its XSD is missing. Every toolbox gets
 * ValidationError as its validation listener, and that method has no body. Validation failures
 * therefore show up only through TestValidateToolboxConfig's return value.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using NUnit.Framework;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// Summary description for ToolBoxTests.
	/// </summary>
    public class ToolBoxTests
    {
        //Config Key for retrieving the Toolbox config application xsd
        public const string APP_CONFIG_TOOLBOX_CONFIG_XSD = "toolBoxConfigXSD";
        /// <summary>
        /// Name the XSD is moved to during Test01MissingXSD. Being relative, it resolves against
        /// the working directory.
        /// </summary>
        public const string APP_CONFIG_ALT_TOOLBOX_CONFIG_XSD = "ZZtoolBoxConfigXSD";

        /// <summary>
        /// Expected value of the taskFactory typeName attribute in HaikuToolBox.config.
        /// </summary>
        public const string TASK_FACTORY_TYPE = "HaikuTaskFactory";
        public const string CONFIG_DELIMITER_KEY = "DelimiterChar";
        public const string CONFIG_DELIMITER_VALUE = ",";

        //Message Strings
        public const string MSG_CONFIG_FILENAME_NOT_SET = "The config File was not set";
        public const string MSG_XSD_FILENAME_NOT_IN_CONFIG = "The key:{0} did not find the XSD FileName";
        public const string MSG_XML_VALIDATION_FAILED = "Config File: {0} failed Validation against XSD: {1}";

        public const string MSG_INVALID_VISITOR_COUNT = "Invalid Number of Visitor Entries found.";
        public const string MSG_INVALID_SETTINGS_COUNT = "Invalid Number of toolSettings entries found.";
        public const string MSG_WRONG_TASK_FACTORY_TYPE = "Wrong Factory Type Found.";
        public const string MSG_WRONG_VALUE_FOR_SETTING_KEY = "Wrong value found the setting Key: {0}";
        public const string MSG_MISSING_INSTANCE = "Missing Instance: {0}";

		//Query strings
		public const string XPATH_QRY_DATASOURCE		= "//dataSource";
		public const string XPATH_QRY_VISITORS			= "//visitors";
		public const string XPATH_QRY_TOOL_SETTINGS		= "//toolSettings";
		public const string XPATH_QRY_TASK_FACTORY_TYPE	= "//taskFactory/@typeName";

        public const string CONFIG_FILENAME = "HaikuToolBox.config";
        public const string CONFIG_ERR_DATASOURCE = "Err_DataSource.config";
        public const string CONFIG_ERR_FACTORY = "Err_Factory.config";
        public const string CONFIG_ERR_VISITOR = "Err_Visitor.config";

        /// <summary>
        /// ToolConfiguration.Settings must hold exactly this many entries, 8, after reading
        /// HaikuToolBox.config, so adding a setting to that file means changing this number.
        /// </summary>
        public const int SETTINGS_NODE_COUNT = 3+5; //3 tags + 5 dev tags
        /// <summary>
        /// Must equal the number of visitors the toolbox loads from HaikuToolBox.config.
        /// </summary>
        public const int VISITOR_NODE_COUNT = 4;

        [SetUp]
        public void SetUpToolBoxTests()
        {
        }

        [TearDown]
        public void TearDownToolBoxTests()
        {
        }

        /// <summary>
        /// Nothing but the constructor is called, so the expected exception must come from
        /// construction itself.
        /// </summary>
        [Test, ExpectedException(typeof(EnterpriseException))]
        public void TestInvalidVisitorClass()
        {
            TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_ERR_VISITOR, new ValidationEventHandler(ValidationError));
        }
        [Test, ExpectedException(typeof(EnterpriseException))]
        public void TestInvalidFactoryClass()
        {
            TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_ERR_FACTORY, new ValidationEventHandler(ValidationError));
        }

        [Test, ExpectedException(typeof(EnterpriseException))]
		public void TestInvalidDataSourceClass()
		{
            TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_ERR_DATASOURCE, new ValidationEventHandler(ValidationError));
		}

		/// <summary>
		/// Test Constructor of toolBox.
		/// </summary>
		[Test]
		public void TestConstructor()
		{
            // The XSD path is read from application settings under toolBoxConfigXSD, and the
            // assert below checks that the key is present.
            string xsdFileName = ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];

		    TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_FILENAME, new ValidationEventHandler(ValidationError));

            Assert.AreEqual(CONFIG_FILENAME, objToolBox.TestConfigFileName,MSG_CONFIG_FILENAME_NOT_SET);
            Assert.IsNotNull(xsdFileName, String.Format(MSG_XSD_FILENAME_NOT_IN_CONFIG,APP_CONFIG_TOOLBOX_CONFIG_XSD));

		    objToolBox = null;
        }

        /// <summary>
        /// Test Validate Toolbox Config method
        /// </summary>
        [Test]
        public void TestValidateToolboxConfig()
        {
            TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_FILENAME, new ValidationEventHandler(ValidationError));
            // The raw text of the config file the toolbox was given is validated directly against
            // the XSD.
            string xmlText = GetConfigXMLText(objToolBox.TestConfigFileName);
            string xsdFileName = ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];
            Assert.IsTrue(objToolBox.TestValidateToolboxConfig(xmlText),
				string.Format(MSG_XML_VALIDATION_FAILED, objToolBox.TestConfigFileName, xsdFileName));
        }

        [Test, ExpectedException(typeof(FileNotFoundException))]
        public void Test01MissingXSD()
        {
			// Moves the real XSD aside so the toolbox cannot find it. The finally block moves it
			// back even when the expected FileNotFoundException is thrown, so later tests still
			// find the XSD.
			string toolBoxConfigXSD=ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];
			string tempFileName=APP_CONFIG_ALT_TOOLBOX_CONFIG_XSD;
            // A leftover file is deleted first because File.Move throws when the target already
            // exists.
            if (File.Exists(tempFileName))
            {
                File.Delete(tempFileName);
            }
			File.Move(toolBoxConfigXSD, tempFileName);

			TestToolBoxClass objToolBox=null;
			try
			{
				objToolBox = new TestToolBoxClass(CONFIG_FILENAME, new ValidationEventHandler(ValidationError));
			}
			finally
			{
				File.Move(tempFileName, toolBoxConfigXSD);
			}
		}

        [Test, ExpectedException(typeof(FileNotFoundException))]
        public void TestMissingToolConfig()
        {
			// A config name with no such file must make the constructor throw
			// FileNotFoundException.
			TestToolBoxClass objToolBox = new TestToolBoxClass("dummyXSDName", new ValidationEventHandler(ValidationError));
			objToolBox = null;
		}

		[Test]
        public void TestReadToolboxConfig()
        {
            TestToolBoxClass objToolBox = new TestToolBoxClass(CONFIG_FILENAME, new ValidationEventHandler(ValidationError));
            // Reading is a separate step after construction. The asserts below check the visitors,
            // settings and task factory afterwards.
            objToolBox.TestReadToolboxConfig();

			XmlNodeList visitorNodes=objToolBox.TestConfigXmlDoc.SelectSingleNode(XPATH_QRY_VISITORS).ChildNodes;
			Assert.AreEqual(VISITOR_NODE_COUNT, objToolBox.Visitors.Count, MSG_INVALID_VISITOR_COUNT);

            XmlNodeList toolSettingNodes = objToolBox.TestConfigXmlDoc.SelectSingleNode(XPATH_QRY_TOOL_SETTINGS).ChildNodes;
            Assert.AreEqual(SETTINGS_NODE_COUNT, ToolConfiguration.Settings.Count, MSG_INVALID_SETTINGS_COUNT);

            XmlNode taskFactoryTypeNode = objToolBox.TestConfigXmlDoc.SelectSingleNode(XPATH_QRY_TASK_FACTORY_TYPE);
            Assert.AreEqual(TASK_FACTORY_TYPE, taskFactoryTypeNode.Value, MSG_WRONG_TASK_FACTORY_TYPE);
            // The delimiter setting must come through as a comma.
            Assert.AreEqual(CONFIG_DELIMITER_VALUE, ToolConfiguration.Settings[CONFIG_DELIMITER_KEY], 
                            string.Format(MSG_WRONG_VALUE_FOR_SETTING_KEY, CONFIG_DELIMITER_KEY));
            Assert.IsNotNull(objToolBox.TaskFactory, string.Format(MSG_MISSING_INSTANCE, "TaskFactory"));

        }
        /// <summary>
        /// Having no body, this lets validation problems pass without failing a test.
        /// </summary>
        private void ValidationError(object sender, ValidationEventArgs arguments)
        {
            //Here catch all errors or determine the type of error
            //These errors are typcially XSD validation errors.
        }
        /// <summary>
        /// Returns the whole file as text. The finally block closes the reader even when reading
        /// throws, and a missing file throws from OpenText before anything is returned.
        /// </summary>
        private string GetConfigXMLText(string configFileName)
        {
            StreamReader sr = null;
            string xmlText = string.Empty;
            try
            {
                sr = File.OpenText(configFileName);
                xmlText = sr.ReadToEnd();
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return xmlText;
        }
    }
}
