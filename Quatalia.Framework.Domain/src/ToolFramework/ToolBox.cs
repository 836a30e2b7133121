/*
 * Builds a set of pluggable objects from an XML configuration file. The constructor reads the
 * file, validates it against the schema file ToolBox.config.xsd in the current directory and
 * parses it. It then fills the shared ToolConfiguration settings and creates the supplemental
 * object, the task factory and the visitor list. Each plugin entry gives an assembly name and a
 * type name; LoadObjectFrom resolves the assembly through a per-instance cache keyed by short
 * assembly name, loading it from disk when no cached key matches, then finds the type and
 * instantiates it. Failures while creating a plugin are wrapped in EnterpriseException, while a
 * missing config or schema file surfaces as FileNotFoundException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Text.RegularExpressions;

using Quatalia.Framework.Domain;
using Quatalia.Framework.Domain.Finders;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Summary description for ToolBox.
	/// </summary>
	/// 
	[Serializable()]
    public class ToolBox
	{
        #region Private Constants

        /// <summary>
        /// Relative name, so File.Exists and XmlTextReader look for it in the process's current
        /// directory, not next to the config file.
        /// </summary>
        private const string     APP_CONFIG_TOOLBOX_CONFIG_XSD = "ToolBox.config.xsd";
        /// <summary>
        /// Suffixes tried in this order when an assembly path does not exist as given. The leading
        /// space is removed by the Trim in AbsoluteFileSpecificationUsing, so "Tools" is tried as
        /// "Tools.dll" and then as "Tools.exe".
        /// </summary>
        private const string     ASSEMBLY_EXTENSIONS       = " .dll,.exe";

        private const string     ATTRIBUTE_NAME_ASSEMBLY_NAME = "assemblyName";
        private const string     ATTRIBUTE_NAME_KEY                   = "key";  
        private const string     ATTRIBUTE_NAME_TYPE_NAME          = "typeName";  
        private const string     ATTRIBUTE_NAME_VALUE              = "value";

        private const string     MSG_TYPE_NOT_FOUND                  = "Type {0} not found in assembly: {1}.";
        private const string     MSG_XSD_NOT_FOUND                 = "Toolbox Config XSD: {0} Not Found.";
        private const string     MSG_MISSING_CONFIG_ELEMENT    = "Missing element: {0} in config File: {1}";
        private const string     MSG_OBJECT_FAILED_TO_INSTANTIATE  = "Failed to instantiate type:{0} from assembly: {1}";
        private const string     MSG_FAILED_TO_LOAD_ASSEMBLY       = "Failed to load assembly: {0}";

        /// <summary>
        /// Treats a path as absolute if it starts with two backslashes or contains a drive letter
        /// followed by a colon and a backslash. The ^ anchor binds only the first alternative, so
        /// the drive form matches anywhere in the string.
        /// </summary>
        private const string     PATTERN_ABSOLUTE_FILE_SPEC       = @"^(?:\\\\)|(?:[a-zA-Z]\:\\)";
        
        private const string     XML_COMMENT                               = "#comment";  
        /// <summary>
        /// Compared against the lowercased node name, so "Visitor" or "ADD" in the config also
        /// match.
        /// </summary>
        private const string     XML_NODE_VISITOR                     = "visitor";
        private const string     XML_NODE_SETTING                      = "add";

        private const string     XPATH_QRY_DATASOURCE            = "//dataSource";
        /// <summary>
        /// Queries starting with // return the first matching element anywhere in the document, not
        /// only a child of the root.
        /// </summary>
        private const string     XPATH_QRY_SETTINGS                 = "//toolSettings";
        private const string     XPATH_QRY_STATISTICS              = "//statistics";
        private const string     XPATH_QRY_TASK_FACTORY         = "//taskFactory";
        private const string     XPATH_QRY_SUPPLEMENTAL         = "//supplemental";
        private const string     XPATH_QRY_VISITORS                = "//visitors";

        #endregion

        #region Private Instance Variables
        /// <summary>
        /// Every field is NonSerialized, so serializing a ToolBox carries no state. A deserialized
        /// instance has all fields null or false, and its constructor does not run.
        /// </summary>
        [NonSerialized()]
        private string                             i_ConfigFileName;

        [NonSerialized()]
        private bool                               i_ConfigFileIsValid;

        [NonSerialized()]
        private XmlDocument                    i_ConfigXmlDoc;

        /// <summary>
        /// Cache of loaded assemblies keyed by short name, which is the text before the first comma
        /// of the full name. CreateLoadedAssembliesHash seeds it with this assembly.
        /// </summary>
        [NonSerialized()]
        private Hashtable                         i_LoadedAssembliesHash;

        [NonSerialized()]
        private Regex                               i_RegexAbsoluteSpec;

        [NonSerialized()]
        private ITaskFactory                     i_TaskFactory;

        [NonSerialized()]
        private ICollection                        i_Visitors;

        [NonSerialized()]
        private ISupplemental                     i_Supplemental;

        [NonSerialized()]
        private ValidationEventHandler     i_ValidationEvent;
        #endregion

        #region Constructors
        /// <summary>
        /// ToolBox Constructor
        /// </summary>
        /// <param name="toolboxConfigFileName">String identifying the Tool Config File</param>
        /// <param name="validationEvent">ValidationEventHandler to handle Config XML validation events against the XSD schema</param>
		public ToolBox(
                       string toolboxConfigFileName, 
                       ValidationEventHandler validationEvent)
		{
            // A null handler is replaced by ValidationError, which throws on the first schema
            // message, so any validation message then aborts construction.
            if (
                validationEvent != null
               )
            {
			    ValidationEvent = validationEvent;
            }
            else
            {
                ValidationEvent = new ValidationEventHandler(ValidationError);
            }

			// Must be set before ReadToolboxConfig, which opens this file and copies the name into
			// ToolConfiguration.
			ConfigFileName = toolboxConfigFileName;

		    // The cache and the regex must exist before ReadToolboxConfig, because reading the
		    // config instantiates plugin types through AssemblyUsing and
		    // AbsoluteFileSpecificationUsing.
		    CreateLoadedAssembliesHash();

            this.RegexAbsoluteSpec = new Regex(PATTERN_ABSOLUTE_FILE_SPEC);

			// Does all the loading; any exception it raises propagates out of the constructor.
			this.ReadToolboxConfig();
		}

        #endregion
    
        #region Protected Interface

        /// <summary>
        /// Copies each "add" child of the first toolSettings element into a new StringDictionary on
        /// ToolConfiguration, replacing whatever an earlier call or another ToolBox put there. The
        /// config must contain a toolSettings element, or the ChildNodes access throws. Each add
        /// element needs both key and value attributes. StringDictionary keys ignore case and Add
        /// throws ArgumentException on a repeated key, so "Key1" and "key1" in one file fail.
        /// </summary>
        protected void LoadSettings()
        {    
            ToolConfiguration.ConfigFileName = this.ConfigFileName;
            ToolConfiguration.Settings = new StringDictionary();
            
            XmlNode settingsParentNode = ConfigXmlDoc.SelectSingleNode(
                                                                       XPATH_QRY_SETTINGS
                                                                      ) as XmlNode;
            XmlNodeList settingsNodes = settingsParentNode.ChildNodes;
            foreach (XmlNode node in settingsNodes)
            {
                // Comments, whitespace and other elements under toolSettings are skipped.
                if(node.Name.ToLower() == XML_NODE_SETTING)
                {
                    ToolConfiguration.Settings.Add(
                                                   node.Attributes[ATTRIBUTE_NAME_KEY].Value, 
                                                   node.Attributes[ATTRIBUTE_NAME_VALUE].Value
                                                  );
                }
            }
        }
        /// <summary>
        /// Rebuilds Visitors as a new ArrayList from every "visitor" child of the first visitors
        /// element, in document order. Any failure is wrapped in EnterpriseException naming the
        /// type and assembly of the entry being processed, including a missing visitors element, a
        /// missing attribute or an object that is not an IVisitor. Entries added before the failure
        /// stay in the list.
        /// </summary>
        protected virtual void CreateVisitors()
        {
            string typeName       = string.Empty;
            string
                assemblySpec      = string.Empty ;
            object visitorObject  = null;

            try
            {
                Visitors = new ArrayList();

                XmlNode visitorsParentNode = ConfigXmlDoc.SelectSingleNode(
                                                                           XPATH_QRY_VISITORS
                                                                          ) as XmlNode;
                XmlNodeList visitorNodes= visitorsParentNode.ChildNodes;
                IVisitor visitor;
                foreach (XmlNode visitorNode in visitorNodes)
                {
                    if(visitorNode.Name.ToLower() == XML_NODE_VISITOR)
                    {
                        assemblySpec      = visitorNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
                        typeName          = visitorNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value ;
                        visitorObject     = LoadObjectFrom(
                                                            assemblySpec, 
                                                            typeName
                                                          );

                        // The cast raises InvalidCastException for a type that does not implement
                        // IVisitor; the catch below reports it with this entry's names.
                        visitor = (IVisitor)visitorObject;

                        ((ArrayList)(this.Visitors)).Add(
                                                          visitor
                                                        );
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from AssemblyUsing are already EnterpriseException; here they become
                // the inner exception of a second one.
                throw new EnterpriseException(
                                             string.Format(
                                                            ToolBox.MSG_OBJECT_FAILED_TO_INSTANTIATE, 
                                                            typeName, 
                                                            assemblySpec
                                                          ),
                                             exception
                                            );
            }
        }

        /// <summary>
        /// Creates the optional supplemental object. With no supplemental element, Supplemental
        /// keeps its current value, which is null on a new ToolBox. When the element is present it
        /// needs assemblyName and typeName, and the created object must implement ISupplemental;
        /// otherwise the error is wrapped as in CreateVisitors.
        /// </summary>
        protected void CreateSupplemental()
        {
            string typeName       = string.Empty;
            string
                assemblySpec      = string.Empty ;
            object objectToCreate = null;
            ISupplemental supp = null;

            try
            {
                XmlNode supplementalNode = ConfigXmlDoc.SelectSingleNode(
                                                                         XPATH_QRY_SUPPLEMENTAL
                                                                        ) as XmlNode;
                if (supplementalNode != null)
                {
                    assemblySpec = supplementalNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
                    typeName     = supplementalNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value ;
                    objectToCreate    = LoadObjectFrom(
                                                       assemblySpec, 
                                                       typeName
                                                      );

                    supp = (ISupplemental)objectToCreate;

                    Supplemental = supp;
                }
            }
            catch (Exception exception)
            {
                throw new EnterpriseException(
                                             string.Format(
                                                            ToolBox.MSG_OBJECT_FAILED_TO_INSTANTIATE, 
                                                            typeName, 
                                                            assemblySpec
                                                          ),
                                             exception
                                            );
            }
        }
        /// <summary>
        /// Unlike the supplemental entry, the taskFactory element is required. With none, the
        /// attribute access throws NullReferenceException, which is reported as an
        /// EnterpriseException with empty type and assembly names. The created object must
        /// implement ITaskFactory.
        /// </summary>
        protected void CreateTaskFactory()
        {
            string typeName       = string.Empty;
            string
                assemblySpec      = string.Empty ;
            object objectToCreate = null;

            try
            {
                XmlNode taskFactoryNode = ConfigXmlDoc.SelectSingleNode(
                                                                        XPATH_QRY_TASK_FACTORY
                                                                       ) as XmlNode;
                assemblySpec = taskFactoryNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value ;
                typeName = taskFactoryNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value;
                objectToCreate = LoadObjectFrom(
                                                assemblySpec, 
                                                typeName
                                               );
                TaskFactory = (ITaskFactory)objectToCreate;
            }
            catch (Exception exception)
            {
                throw new EnterpriseException(
                                             string.Format(
                                                            ToolBox.MSG_OBJECT_FAILED_TO_INSTANTIATE, 
                                                            typeName, 
                                                            assemblySpec
                                                          ),
                                             exception
                                            );
            }
        }
        public ITaskFactory TaskFactory
        {
            get
            {
                return this.i_TaskFactory;
            }
            set 
            {
                this.i_TaskFactory = value;
            }
        }
        /// <summary>
        /// Holds an ArrayList after CreateVisitors. That method assigns a fresh list before
        /// casting, so a collection of another type set here does not break a later reload.
        /// </summary>
        public ICollection Visitors 
        {
            get
            {
                return this.i_Visitors;
            }
            set 
            {
                this.i_Visitors = value;
            }
        }

        public ISupplemental Supplemental 
        {
            get
            {
                return this.i_Supplemental;
            }
            set 
            {
                this.i_Supplemental = value;
            }
        }

        /// <summary>
        /// Starts a fresh cache holding only the assembly that contains ToolBox. Config entries
        /// naming it by short name, with or without an extension, are then served from memory
        /// instead of being loaded from disk.
        /// </summary>
        private void CreateLoadedAssembliesHash()
        {
            this.LoadedAssembliesHash = new Hashtable();

            Assembly thisAssembly     = Assembly.GetExecutingAssembly();

            string thisAssemblyName   = this.AssemblyShortNameFrom(thisAssembly);

            this.LoadedAssembliesHash[thisAssemblyName] = thisAssembly;
        }

        /// <summary>
        /// Resolves the assembly, then the type, then returns a new instance made through the
        /// type's public parameterless constructor. A name that matches no type raises
        /// FileNotFoundException carrying the assembly's full name, which callers wrap in
        /// EnterpriseException.
        /// </summary>
        private object LoadObjectFrom(
                                       string 
                                       assemblyName, 
                                       string 
                                       typeName
                                     )
        {   
            object returnedObject           = null;
            Assembly assembly         = AssemblyUsing(assemblyName);
            Type assemblyType       = null;

            // maybe typeFullName is incorrect, try looking it up in assembly.
            // first try a case sensitive search.
            assemblyType            = assembly.GetType(typeName, false, true);
            // The fallback compares the simple Name, without namespace, ignoring case, and the
            // first type in GetTypes order wins. For example, "emptytaskfactory" matches a type
            // named EmptyTaskFactory in any namespace of the assembly.
            if(assemblyType == null)
            {
                // look for a case insensitive match
                Type testType;
                Type[] assemblyTypes = assembly.GetTypes();
                for (
                    int count = 0;
                    count < assemblyTypes.Length;
                    count++
                    )
                {
                    testType = assemblyTypes[count] as Type;

                    if (
                        testType.Name.ToLower().Equals( typeName.ToLower() )
                       )

                    {
                        assemblyType = testType;
                        break;
                    }
                }
            }
            if(assemblyType == null)
            {
                throw new FileNotFoundException(
                                                string.Format(
                                                              ToolBox.MSG_TYPE_NOT_FOUND,
                                                              typeName, 
                                                              assembly.FullName
                                                             )
                                               );
            }
            // Creating by the found type's exact FullName yields the matched type even when
            // typeName differed in case or left out the namespace.
            returnedObject = assembly.CreateInstance(
                                                      assemblyType.FullName
                                                    );
            return returnedObject;
        }

        /// <summary>
        /// Keeps the text before the first comma of the full display name. For example,
        /// "Quatalia.Framework.Domain, Version=…, Culture=neutral" gives
        /// "Quatalia.Framework.Domain".
        /// </summary>
        private string AssemblyShortNameFrom(Assembly assembly)
        {
            string assemblyShortName = assembly.FullName.Split(
                                                               ",".ToCharArray()
                                                              )[0];
            return assemblyShortName;
        }

        /// <summary>
        /// Returns the first cached assembly whose key occurs inside the requested name, or null
        /// when none does. Hashtable key order is not defined. When several keys are substrings of
        /// the name, such as "Tools" and "Tools.Extra" for "Tools.Extra.dll", which one is returned
        /// is not fixed.
        /// </summary>
        private Assembly AssemblyFromLoadedAssembliesUsing(string assemblyName)
        {
            Assembly loadedAssembly = null;

            foreach (string key in this.LoadedAssembliesHash.Keys)
            {
                // The match is a case-insensitive substring test. A cached key
                // "Quatalia.Framework.Domain" matches a requested "quatalia.framework.domain.dll".
                if ( assemblyName.ToLower().IndexOf(key.ToLower()) > -1 )
                {
                    loadedAssembly = (Assembly)this.LoadedAssembliesHash[key];
                    break;
                }
            }

            return loadedAssembly;
        }

        /// <summary>
        /// Turns a configured assembly name into an existing file path or throws
        /// FileNotFoundException. Names that do not match RegexAbsoluteSpec are prefixed with the
        /// current directory. A path that does not exist as given is retried with .dll, then with
        /// .exe appended. For example, "Plugins\Tools" becomes &lt;current
        /// directory&gt;\Plugins\Tools, then &lt;current directory&gt;\Plugins\Tools.dll if that
        /// file exists.
        /// </summary>
        private string 
            AbsoluteFileSpecificationUsing(string relativeFileSpecification)
        {
            string absoluteFileSpecification = relativeFileSpecification.Trim();

            // The regex sees the untrimmed text, while the path is built from the trimmed text.
            if (!RegexAbsoluteSpec.IsMatch(relativeFileSpecification))
            {
                absoluteFileSpecification = Environment.CurrentDirectory + @"\" 
                                            + relativeFileSpecification.Trim();
            }

            bool found = false;
            if (!File.Exists(absoluteFileSpecification)) 
            {
                // maybe its a file in this directory, but the extension is not fully specified  
                string[] extensions = (ToolBox.ASSEMBLY_EXTENSIONS).Split(",".ToCharArray());
                string extension;
                string variationFileSpec;
                for(
                    int extensionCount = 0;
                    extensionCount < extensions.Length;
                    extensionCount++
                   )
                {
                    extension         = extensions[extensionCount] as string;
                    variationFileSpec = absoluteFileSpecification + extension.Trim();
                    if (File.Exists(variationFileSpec))
                    {
                        absoluteFileSpecification = variationFileSpec;
                        found = true;
                        break;
                    }
                }
                // The message shows the path without any of the tried extensions.
                if (!found)
                {
                    throw new FileNotFoundException(
                                                    string.Format(
                                                                   ToolBox.MSG_FAILED_TO_LOAD_ASSEMBLY, 
                                                                   absoluteFileSpecification
                                                                  ) 
                                                   );
                }
            }

            return absoluteFileSpecification;
        }

        /// <summary>
        /// Returns a cached assembly when a key matches; otherwise it resolves the file, loads it
        /// with Assembly.LoadFrom and caches it under its short name. The key is the assembly's own
        /// name, not the configured text, so "Tools.dll" loaded once is later found through the key
        /// "Tools" by the substring test. Every failure becomes an EnterpriseException that shows
        /// the resolved path, or the raw name when resolution itself failed, because
        /// absoluteFileSpec starts as the raw name.
        /// </summary>
        private Assembly AssemblyUsing(string assemblyName) 
        {
            Assembly returnedAssembly = null;
            string absoluteFileSpec = assemblyName;
            try
            {
                // check in loaded assemblies
                returnedAssembly = this.AssemblyFromLoadedAssembliesUsing(assemblyName);
                if(returnedAssembly == null)
                {
                    // make sure we can find the file.
                    absoluteFileSpec      = this.AbsoluteFileSpecificationUsing(assemblyName);
                    returnedAssembly      = System.Reflection.Assembly.LoadFrom(absoluteFileSpec);
                    string assemblyName1  = this.AssemblyShortNameFrom(returnedAssembly);
                    this.LoadedAssembliesHash[assemblyName1] = returnedAssembly;
                }
            }
            catch(Exception exception)
            {
                throw new EnterpriseException(
                                               string.Format(
                                                              ToolBox.MSG_FAILED_TO_LOAD_ASSEMBLY, 
                                                              absoluteFileSpec
                                                             ),
                                               exception
                                             );
            }
            return returnedAssembly;
        }

        /// <summary>
        /// Checks the config text against the schema file by reading it to the end through a
        /// schema-validating reader. Messages from reading the schema and from the document both go
        /// to ValidationEvent; with the default ValidationError handler the first message throws
        /// out of this method. It returns ConfigFileIsValid, which it sets to true at the start. A
        /// missing schema file throws FileNotFoundException before any reading.
        /// </summary>
        protected
            bool 
            ValidateToolboxConfig(string XMLText)
        {
            ConfigFileIsValid    = true;
            XmlValidatingReader reader = null;
            XmlTextReader xsdReader = null;

            try
            {
                //Checking to see if the xsd file is available before attempting to open it...
                string xsdFileName = APP_CONFIG_TOOLBOX_CONFIG_XSD;
                if(File.Exists(xsdFileName) == false)
                {
                    throw new FileNotFoundException(
                                                    string.Format(
                                                                  ToolBox.MSG_XSD_NOT_FOUND,
                                                                  xsdFileName          
                                                                 )
                                                   );
                }

                xsdReader   = new XmlTextReader(xsdFileName);
                // A DTD in the schema file makes this reader throw, and with no resolver it
                // fetches no external resources.
                xsdReader.DtdProcessing = DtdProcessing.Prohibit;
                xsdReader.XmlResolver   = null;
                XmlSchema schema      = XmlSchema.Read(xsdReader, 
                                                          new ValidationEventHandler(
                                                                                      ValidationEvent.Invoke
                                                                                     )
                                                         );
                // XMLText is the document content itself, not a file name; the null parser context
                // means defaults are used.
                reader                = new XmlValidatingReader(
                                                                  XMLText, 
                                                                  XmlNodeType.Document, 
                                                                  null
                                                               );
                reader.XmlResolver    = null;
                reader.Schemas.Add(schema);
                reader.ValidationType = ValidationType.Schema;
                reader.ValidationEventHandler +=
                    new ValidationEventHandler(
                                               ValidationEvent.Invoke
                                              );
                // Reading every node is what drives validation, so messages reach the handler
                // during this loop.
                while (reader.Read()){}
            }
            finally
            {
                // Both readers are closed even when validation throws.
                if (reader != null)
                {
                    reader.Close();
                }
                if (xsdReader != null)
                {
                    xsdReader.Close();
                    xsdReader = null;
                }
            }
            return ConfigFileIsValid;
        }

        /// <summary>
        /// Parses the already validated text again into a DOM for the XPath queries; the null
        /// resolver keeps LoadXml from fetching external resources.
        /// </summary>
        protected XmlDocument XmlDocumentFrom(
                                              string XMLText)
        {
            XmlDocument returnedXmlDoc = new XmlDocument();
            returnedXmlDoc.XmlResolver = null;
            returnedXmlDoc.LoadXml(XMLText);
            return returnedXmlDoc;
        }

		#endregion


		# region Event Handlers
		/// <summary>
		/// Default handler used when the constructor receives null. It throws a plain Exception
		/// with the schema message for warnings as well as errors, so the first message ends
		/// validation and construction.
		/// </summary>
		private void ValidationError(
										object sender, 
										ValidationEventArgs arguments
										) 
		{
			throw new Exception(arguments.Message);
		}
		#endregion

		#region Private Functions
            /// <summary>
            /// Reads the whole config file, validates it and, only if validation returns true,
            /// parses it and builds everything in a fixed order: settings, supplemental, task
            /// factory, visitors. A failure in any step stops the later ones; for example, a bad
            /// task factory leaves Visitors unbuilt. Calling this again re-reads the file and
            /// replaces the settings, the visitor list and the task factory, while Supplemental is
            /// replaced only if the element is still present. Nothing is caught here, so a missing
            /// file surfaces as FileNotFoundException.
            /// </summary>
            protected 
            void 
            ReadToolboxConfig()
        {
            string configXMLText   = string.Empty;
            StreamReader          configReader = null;

            try 
            {
                configReader = File.OpenText(
                                              ConfigFileName
                                            );
                configXMLText = configReader.ReadToEnd();
                // The file is closed right after reading so it is not held open during validation
                // and object creation. Nulling the variable keeps the finally block from closing
                // it again.
                configReader.Close();
                configReader = null;
                if (
                    ValidateToolboxConfig(configXMLText)
                )
                {
                    ConfigXmlDoc = XmlDocumentFrom(
                                                   configXMLText
                                                  );
                    // Settings are in ToolConfiguration before any plugin object is created.
                    LoadSettings();
                    CreateSupplemental();
                    CreateTaskFactory();
                    CreateVisitors();
                }
            } 
            finally
            {
                if (configReader != null)
                {
                    configReader.Close();
                    configReader = null;
                }
            }
        }
        #endregion

        #region Private Properties
        protected XmlDocument ConfigXmlDoc
        {
            get
            {
                return this.i_ConfigXmlDoc;
            }
            set 
            {
                this.i_ConfigXmlDoc = value;
            }
        }

        private ValidationEventHandler ValidationEvent
        {
            get
            {
                return this.i_ValidationEvent;
            }
            set 
            {
                this.i_ValidationEvent = value;
            }
        }
        private Hashtable LoadedAssembliesHash
        {
            get
            {
                return this.i_LoadedAssembliesHash;
            }
            set 
            {
                this.i_LoadedAssembliesHash = value;
            }
        }

        private Regex RegexAbsoluteSpec
        {
            get
            {
                return this.i_RegexAbsoluteSpec;
            }
            set 
            {
                this.i_RegexAbsoluteSpec = value;
            }
        }

        private bool ConfigFileIsValid
        {
            get
            {
                return this.i_ConfigFileIsValid;
            }
            set 
            {
                this.i_ConfigFileIsValid = value;
            }
        }

        /// <summary>
        /// Internal so TestToolBoxClass and the tests can read it. File.OpenText resolves a
        /// relative name against the current directory.
        /// </summary>
        internal string ConfigFileName
        {
            get
            {
                return this.i_ConfigFileName;
            }
            set 
            {
                this.i_ConfigFileName = value;
            }
        }
        #endregion
    }

    #region TestToolBoxClass
    /// <summary>
    /// Exposes the protected config members to the tests. Its constructor runs the full base load,
    /// so creating it already reads the config once.
    /// </summary>
    internal class TestToolBoxClass : ToolBox
    {
        internal string TestConfigFileName
        {
            get
            {
                return base.ConfigFileName;
            }
        }
        internal bool TestValidateToolboxConfig(string XMLText)
        {
            return base.ValidateToolboxConfig(XMLText);
        }
        internal void TestReadToolboxConfig()
        {
            base.ReadToolboxConfig();
        }
        internal XmlDocument TestConfigXmlDoc 
        {
            get
            {
                return base.ConfigXmlDoc;
            }
        }
        public TestToolBoxClass(
                                 string configFileName, 
                                 ValidationEventHandler validationError
                               ) : base(configFileName, validationError)
        {
        }
    }

    #endregion
}
