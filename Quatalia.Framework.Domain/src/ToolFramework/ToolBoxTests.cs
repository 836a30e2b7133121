/*
 * NUnit fixture that drives ToolBox through TestToolBoxClass, using config and schema files from
 * the test run's current directory. The valid runs load TestToolBox.config and check the stored
 * file name, schema validation, the counts of settings and visitors, the setting values and the
 * task factory. The error runs expect EnterpriseException from configs with unusable plugin
 * entries, and FileNotFoundException when the config or schema file is missing. Every test passes
 * a no-op validation handler, so schema messages do not stop loading.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Configuration;
using System.IO;

using NUnit.Framework;

using Quatalia.Framework.Domain;
using Quatalia.Framework.Domain.Parsing;
using Quatalia.Framework.Domain.Finders;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Configuration;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Summary description for ToolBoxTests.
	/// </summary>
	[TestFixture] public class ToolBoxTests    
	{
        #region Private Constants
        /// <summary>
        /// Key of the application setting that holds the schema file name used by the tests.
        /// ToolBox itself opens the fixed name ToolBox.config.xsd, so the tests that use this
        /// setting assume it names that same file.
        /// </summary>
        public const string      APP_CONFIG_TOOLBOX_CONFIG_XSD     = "toolBoxConfigXSD";
        /// <summary>
        /// Temporary name that TestMissingXSD moves the schema file to.
        /// </summary>
        public const string      APP_CONFIG_ALT_TOOLBOX_CONFIG_XSD = "ZZtoolBoxConfigXSD";
        /// <summary>
        /// Expected text of the typeName attribute of the taskFactory element in
        /// TestToolBox.config.
        /// </summary>
        public const string      TASK_FACTORY_TYPE                 = "EmptyTaskFactory";

        /// <summary>
        /// Patterns for the numbered settings: entry 1 is Setting1 with Value1, and so on.
        /// </summary>
        public const string      CONFIG_TOOLBOX_KEY   = "Setting{0}";
        public const string      CONFIG_TOOLBOX_VALUE = "Value{0}";

        public const string      MSG_CONFIG_FILENAME_NOT_SET      = "The config File was not set";
        public const string      MSG_XSD_FILENAME_NOT_IN_CONFIG   = "The key:{0} did not find the XSD FileName";
        public const string      MSG_XML_VALIDATION_FAILED        = "Config File: {0} failed Validation against XSD: {1}";
        public const string      MSG_INVALID_VISITOR_COUNT        = "Invalid Number of Visitor Entries found.";
        public const string      MSG_INVALID_SETTINGS_COUNT       = "Invalid Number of toolSettings entries found.";
        public const string      MSG_WRONG_TASK_FACTORY_TYPE      = "Wrong Factory Type Found.";
        public const string      MSG_WRONG_VALUE_FOR_SETTING_KEY  = "Wrong value found the setting Key: {0}";
        public const string      MSG_MISSING_INSTANCE             = "Missing Instance: {0}";

        public const string      XPATH_QRY_DATASOURCE          = "//dataSource";
        public const string      XPATH_QRY_VISITORS            = "//visitors";
        public const string      XPATH_QRY_TOOL_SETTINGS        = "//toolSettings";
        public const string      XPATH_QRY_TASK_FACTORY_TYPE   = "//taskFactory/@typeName";

        public const string      CONFIG_FILENAME = "TestToolBox.config";
        public const string      CONFIG_ERR_DATASOURCE = "Err_DataSource.config";
        public const string      CONFIG_ERR_FACTORY = "Err_Factory.config";
        public const string      CONFIG_ERR_VISITOR = "Err_Visitor.config";
        /// <summary>
        /// TestToolBox.config is expected to yield eight add entries. Six follow the Setting/Value
        /// pattern and are checked one by one; the other two are counted but not checked.
        /// </summary>
        public const int         SETTINGS_NODE_COUNT = 6 + 2;
        public const int         VISITOR_NODE_COUNT  = 1;

        #endregion

		#region Constructors
		public ToolBoxTests()
		{
		}
		
		#endregion

		#region Public Functions

        // ***************************************************************
        // SetUp/TearDown methods
        // Methods that are common to all test methods in the testFixture
        // ***************************************************************

        #region NUnit Tests

		[SetUp] 
        public void SetUpToolBoxTests()
        {
            //Nothing to do
        }
		
        [TearDown] 
        public void TearDownToolBoxTests()
        {
            //Nothing to do
        }

        /// <summary>
        /// The constructor does all loading, so the expected EnterpriseException must come from
        /// construction; CreateVisitors is where ToolBox wraps visitor creation failures.
        /// </summary>
        [Test]
        [ExpectedException(typeof(EnterpriseException))] 
        public void TestInvalidVisitorClass() 
        {
            TestToolBoxClass testableClass = new TestToolBoxClass(
                                                                   ToolBoxTests.CONFIG_ERR_VISITOR, 
                                                                   new ValidationEventHandler(ValidationError)
                                                                 );
        }
        /// <summary>
        /// Same pattern for the task factory entry; CreateTaskFactory wraps any failure to resolve
        /// or instantiate it in EnterpriseException.
        /// </summary>
        [Test]
        [ExpectedException(typeof(EnterpriseException))] 
        public void TestInvalidFactoryClass() 
        {
            TestToolBoxClass testableClass = new TestToolBoxClass(
                                                                    ToolBoxTests.CONFIG_ERR_FACTORY, 
                                                                    new ValidationEventHandler(ValidationError)
                                                                   );
        }

        /// <summary>
        /// Expects construction with this config to fail with EnterpriseException. ToolBox raises
        /// that type only while loading assemblies or creating the supplemental, task factory or
        /// visitor objects.
        /// </summary>
        [Test]
        [ExpectedException(typeof(EnterpriseException))] 
        public void TestInvalidDataSourceClass() 
        {
            TestToolBoxClass testableClass = new TestToolBoxClass(
                                                                   ToolBoxTests.CONFIG_ERR_DATASOURCE, 
                                                                   new ValidationEventHandler(ValidationError)
                                                                  ); 
        }

        /// <summary>
        /// Checks that the constructor keeps the given file name unchanged and that the application
        /// config names a schema file. An exception during construction fails the test before
        /// either assertion.
        /// </summary>
        [Test] 
        public void TestConstructor() 
        {
            string xsdFileName = ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];

            TestToolBoxClass returnedTestableClass;

            returnedTestableClass = new TestToolBoxClass(
                                                          ToolBoxTests.CONFIG_FILENAME, 
                                                          new ValidationEventHandler(ValidationError)
                                                        ); 
            Assert.AreEqual(
                            ToolBoxTests.CONFIG_FILENAME, 
                            returnedTestableClass.TestConfigFileName, 
                            ToolBoxTests.MSG_CONFIG_FILENAME_NOT_SET
                          ); 

            Assert.IsNotNull(
                             xsdFileName,
                             string.Format(
                                            ToolBoxTests.MSG_XSD_FILENAME_NOT_IN_CONFIG, 
                                            ToolBoxTests.APP_CONFIG_TOOLBOX_CONFIG_XSD
                                           )         
                            );
            returnedTestableClass = null;
        }

        /// <summary>
        /// Validates the same file text again, directly. With the no-op handler, the call returns
        /// the flag ValidateToolboxConfig sets at its start unless parsing throws.
        /// </summary>
        [Test]
        public void TestValidateToolboxConfig() 
        {
            TestToolBoxClass testableClass = new TestToolBoxClass(
                                                                   ToolBoxTests.CONFIG_FILENAME, 
                                                                   new ValidationEventHandler(ValidationError)
                                                                  );
            // Reads the file by the name the ToolBox stored, so this also relies on ConfigFileName
            // being kept as passed.
            string configXMLText           = GetConfigXMLText(testableClass.TestConfigFileName);
            string xsdFileName             = ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];
            Assert.IsTrue(
                          testableClass.TestValidateToolboxConfig(configXMLText), 
                          string.Format(
                                         ToolBoxTests.MSG_XML_VALIDATION_FAILED, 
                                         testableClass.TestConfigFileName, 
                                         xsdFileName
                                       )
                         );       
        }

        /// <summary>
        /// Moves the schema named by the application setting aside, so ToolBox's File.Exists check
        /// fails and raises FileNotFoundException, which ReadToolboxConfig does not catch. A
        /// leftover file under the temporary name is deleted first, because File.Move throws when
        /// the destination exists.
        /// </summary>
        [Test]
        [ExpectedException(typeof(FileNotFoundException))]
        public void TestMissingXSD() 
        {
            string xsdFileName    = ApplicationConfiguration.Settings[APP_CONFIG_TOOLBOX_CONFIG_XSD];
            string newXSDFileName = APP_CONFIG_ALT_TOOLBOX_CONFIG_XSD;
            if (File.Exists(newXSDFileName))
            {
                File.Delete(newXSDFileName);
            }
            File.Move(xsdFileName, newXSDFileName);
            TestToolBoxClass returnedTestableClass = null;
            try
            {
                returnedTestableClass = new TestToolBoxClass(
                                                              ToolBoxTests.CONFIG_FILENAME, 
                                                              new ValidationEventHandler(ValidationError)
                                                            );
            } 
            finally
            {
                // Restores the schema even when construction throws, so later tests still find it;
                // the expected exception still propagates after this block.
                File.Move(newXSDFileName, xsdFileName);
            }
        }

        /// <summary>
        /// Passes a name that does not exist as the config file, so File.OpenText in
        /// ReadToolboxConfig throws FileNotFoundException before any validation.
        /// </summary>
        [Test]
        [ExpectedException(typeof(FileNotFoundException))]
        public void TestMissingToolConfig() 
        {
            TestToolBoxClass returnedTestableClass = new TestToolBoxClass(
                                                                          "dummyXSDName", 
                                                                          new ValidationEventHandler(ValidationError)
                                                                         );
            returnedTestableClass = null;
        }

        /// <summary>
        /// The constructor has already loaded the config once, and this call loads it a second
        /// time. The counts stay the same because visitors and settings are rebuilt into new
        /// collections. Adding the same keys again to the old StringDictionary would throw, and the
        /// visitor count would be two instead of one.
        /// </summary>
        [Test]
        public void TestReadToolboxConfig() 
        {
            TestToolBoxClass testableClass = new TestToolBoxClass(
                                                                   ToolBoxTests.CONFIG_FILENAME, 
                                                                   new ValidationEventHandler(ValidationError)
                                                                 );
            testableClass.TestReadToolboxConfig();

            XmlNodeList visitorNodes = testableClass.TestConfigXmlDoc.SelectSingleNode(
                                                                                        ToolBoxTests.XPATH_QRY_VISITORS
                                                                                       ).ChildNodes;
            Assert.AreEqual(
                            ToolBoxTests.VISITOR_NODE_COUNT, 
                            testableClass.Visitors.Count, 
                            ToolBoxTests.MSG_INVALID_VISITOR_COUNT
                          );

            XmlNodeList settings = testableClass.TestConfigXmlDoc.SelectSingleNode(
                                                                                    ToolBoxTests.XPATH_QRY_TOOL_SETTINGS
                                                                                  ).ChildNodes;
            // ToolConfiguration.Settings is shared, so this count reflects the last config any
            // ToolBox loaded, here the reload just above.
            Assert.AreEqual(
                            ToolBoxTests.SETTINGS_NODE_COUNT, 
                            ToolConfiguration.Settings.Count, 
                            ToolBoxTests.MSG_INVALID_SETTINGS_COUNT
                          );

            // Checks the config text, not the created object; the attribute value must equal
            // EmptyTaskFactory exactly. The instance itself is only checked for being non-null at
            // the end.
            XmlNode factoryTypeNode = testableClass.TestConfigXmlDoc.SelectSingleNode(
                                                                                       ToolBoxTests.XPATH_QRY_TASK_FACTORY_TYPE
                                                                                     );
            Assert.AreEqual(
                            ToolBoxTests.TASK_FACTORY_TYPE, 
                            factoryTypeNode.Value, 
                            ToolBoxTests.MSG_WRONG_TASK_FACTORY_TYPE
                           );

            // Loops over the six patterned entries, count 0 to 5. For count 2, it expects key
            // Setting3 to map to Value3; StringDictionary lookup ignores case.
            for (int count = 0; count < ToolBoxTests.SETTINGS_NODE_COUNT-2; count++)
            {             
                string key   = string.Format(ToolBoxTests.CONFIG_TOOLBOX_KEY,   count + 1);
                string value = string.Format(ToolBoxTests.CONFIG_TOOLBOX_VALUE, count + 1);
                Assert.AreEqual(
                                value, 
                                ToolConfiguration.Settings[key], 
                                string.Format(
                                               ToolBoxTests.MSG_WRONG_VALUE_FOR_SETTING_KEY, 
                                               key
                                              )
                               );
            }
            Assert.IsNotNull(
                             testableClass.TaskFactory, 
                             string.Format(
                                            ToolBoxTests.MSG_MISSING_INSTANCE, 
                                            "TaskFactory"
                                           )
                            );
        }

        #endregion

        #region Helpers

        /// <summary>
        /// No-op handler, so schema warnings and errors never throw here, unlike ToolBox's default
        /// handler.
        /// </summary>
        private void ValidationError(
                                      object sender, 
                                      ValidationEventArgs arguments
                                    ) 
        {
            //Nothing to do
        }

        /// <summary>
        /// Reads the whole file as text for TestValidateToolboxConfig, closing the reader even when
        /// reading fails.
        /// </summary>
        private string GetConfigXMLText(string configFileName) 
        {
            StreamReader configStreamReader = null;
            string       configText         = string.Empty;

            try 
            {
                configStreamReader = File.OpenText(configFileName);
                configText         = configStreamReader.ReadToEnd();
            } 
            finally 
            {
                if (configStreamReader != null) 
                {
                    configStreamReader.Close();
                }
            }
            return configText;
        }
		#endregion
        #endregion
    }
}
