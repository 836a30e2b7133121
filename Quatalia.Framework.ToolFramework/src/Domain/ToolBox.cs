/*
 * Reads the configuration file, checks it against an XSD, parses it, and then loads each named
 * type from an assembly by reflection and casts it to a framework interface. Assemblies are cached
 * by short name in a Hashtable seeded with the executing assembly. A cached entry is reused
 * whenever its short name appears anywhere in a requested assembly name. Any failure while
 * building a component is wrapped in EnterpriseException, whose message names the type and
 * assembly. LoadSettings also replaces the static ToolConfiguration values, which are shared
 * process-wide.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.ToolFramework.Exceptions;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// Builds the whole tool from one XML config in the constructor: validation, shared settings,
	/// optional data source, optional supplemental, task factory, then visitors, in that order.
	/// </summary>
	[Serializable]
	public class ToolBox
	{
		/// <summary>
		/// A relative path, so File.Exists and XmlTextReader look for the schema in the process's
		/// current directory.
		/// </summary>
		private const string APP_CONFIG_TOOLBOX_CONFIG_XSD = "ToolBox.config.xsd";

		private const string ATTRIBUTE_NAME_ASSEMBLY_NAME = "assemblyName";
		private const string ATTRIBUTE_NAME_KEY = "key";
		private const string ATTRIBUTE_NAME_TYPE_NAME = "typeName";
		private const string ATTRIBUTE_NAME_VALUE = "value";
		/// <summary>
		/// Splitting gives " .dll" and ".exe"; each piece is trimmed before it is appended, so .dll
		/// is tried first.
		/// </summary>
		private const string ASSEMBLY_EXTENSIONS = " .dll,.exe";
		private const string MSG_TYPE_NOT_FOUND = "Type {0} not found in assembly: {1}.";
		private const string MSG_XSD_NOT_FOUND = "Toolbox Config XSD: {0} Not Found.";
		private const string MSG_MISSING_CONFIG_ELEMENT = "Missing element: {0} in config File: {1}";
		private const string MSG_OBJECT_FAILED_TO_INSTANTIATE = "Failed to instantiate type:{0} from assembly: {1}";
		private const string MSG_FAILED_TO_LOAD_ASSEMBLY = "Failed to load assembly: {0}";
		private const string PATTERN_ABSOLUTE_FILE_SPEC = @"^(?:\\\\)|(?:[a-zA-Z]\:\\)";
		private const string XML_COMMENT = "#comment";
		private const string XML_NODE_VISITOR = "visitor";
		private const string XML_NODE_SETTING = "add";
		private const string XPATH_QRY_DATASOURCE = "//dataSource";
		private const string XPATH_QRY_SETTINGS = "//toolSettings";
		private const string XPATH_QRY_STATISTICS = "//statistics";
		private const string XPATH_QRY_TASK_FACTORY = "//taskFactory";
		private const string XPATH_QRY_SUPPLEMENTAL = "//supplemental";
		private const string XPATH_QRY_VISITORS = "//visitors";

		private string i_ConfigFileName;
		private bool i_ConfigFileIsValid;
		private XmlDocument i_ConfigXmlDoc;
		/// <summary>
		/// Maps an assembly short name (the text before the first comma of FullName) to the loaded
		/// Assembly.
		/// </summary>
		private Hashtable i_LoadedAssembliesHash;
		private Regex i_RegexAbsoluteSpec;
		private ITaskFactory i_TaskFactory;
		private ICollection i_Visitors;
		private ISupplemental i_Supplemental;
		private IDataReader i_DataSource;
		/// <summary>
		/// Used both while reading the XSD and while validating the document.
		/// </summary>
		private ValidationEventHandler i_ValidationEvent;


		/// <summary>
		/// Each call replaces ToolConfiguration.Settings, so a later ToolBox overwrites an earlier
		/// one's settings. A missing toolSettings element, or a missing key or value attribute,
		/// throws NullReferenceException without wrapping. StringDictionary keys are
		/// case-insensitive, so "Port" and "port" together make Add throw on the duplicate. Only
		/// child elements named "add", in any case, are read; other nodes are skipped.
		/// </summary>
		protected void LoadSettings()
		{
			//Defines a settings collection that can be accessible application wide.
			ToolConfiguration.ConfigFileName = ConfigFileName;
			ToolConfiguration.Settings = new StringDictionary();

			XmlNode  settingsRootNode = ConfigXmlDoc.SelectSingleNode( XPATH_QRY_SETTINGS );
			XmlNodeList settingNodesList = settingsRootNode.ChildNodes;
			foreach( XmlNode settingNode in settingNodesList )
			{
				if( settingNode.Name.ToLower() == XML_NODE_SETTING )
				{
					ToolConfiguration.Settings.Add( settingNode.Attributes[ATTRIBUTE_NAME_KEY].Value, settingNode.Attributes[ATTRIBUTE_NAME_VALUE].Value );
				}
			}
		}


		/// <summary>
		/// Visitors are kept in document order. Any failure becomes an EnterpriseException naming
		/// the last type and assembly read: a missing visitors element, an unloadable type, or a
		/// type that is not an IVisitor. With a missing element, both names are empty.
		/// </summary>
		protected virtual void CreateVisitors()
		{
			string assemblyName = string.Empty;
			string typeName = string.Empty;
			object toolboxObject = null;
			try
			{
				Visitors = new ArrayList();
				XmlNode visitorRootNode = ConfigXmlDoc.SelectSingleNode(XPATH_QRY_VISITORS);
				XmlNodeList visitorNodesList = visitorRootNode.ChildNodes;
				foreach( XmlNode visitorNode in visitorNodesList )
				{
					if( visitorNode.Name.ToLower() == XML_NODE_VISITOR )
					{
						assemblyName = visitorNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
						typeName = visitorNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value;

						toolboxObject = LoadObjectFrom(assemblyName, typeName);

						IVisitor visitor = (IVisitor)toolboxObject;
						((ArrayList)Visitors).Add( visitor );
					}
				}
			}
			catch(Exception ex)
			{
				throw new EnterpriseException(String.Format(MSG_OBJECT_FAILED_TO_INSTANTIATE, typeName, assemblyName), ex);
			}
		}


		/// <summary>
		/// The dataSource element is optional; without it DataSource stays null.
		/// </summary>
		protected void CreateDataSource()
		{
			string assemblyName = string.Empty;
			string typeName = string.Empty;
			object toolboxObject = null;

			try
			{
				XmlNode dataSourceRootNode = ConfigXmlDoc.SelectSingleNode( XPATH_QRY_DATASOURCE);

				if( dataSourceRootNode != null )
				{
					assemblyName = dataSourceRootNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
					typeName = dataSourceRootNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value;

					toolboxObject = LoadObjectFrom(assemblyName, typeName);

					// A type that loads but does not implement IDataReader throws
					// InvalidCastException here, which is reported as a failure to instantiate.
					DataSource = (IDataReader)toolboxObject;
				}
			}
			catch(Exception ex)
			{
				throw new EnterpriseException(String.Format(MSG_OBJECT_FAILED_TO_INSTANTIATE, typeName, assemblyName), ex);
			}
		}


		/// <summary>
		/// Optional like the data source; without a supplemental element, Supplemental stays null.
		/// </summary>
		protected void CreateSupplemental()
		{
			string assemblyName = string.Empty;
			string typeName = string.Empty;
			object toolboxObject = null;
			ISupplemental supplementalClass = null;
			
			try
			{
				XmlNode supplementalRootNode = ConfigXmlDoc.SelectSingleNode( XPATH_QRY_SUPPLEMENTAL);
			
				if( supplementalRootNode != null )
				{
					assemblyName = supplementalRootNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
					typeName = supplementalRootNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value;

					toolboxObject = LoadObjectFrom(assemblyName, typeName);

					supplementalClass = (ISupplemental)toolboxObject;
					Supplemental = supplementalClass;
				}
			}
			catch(Exception ex)
			{
				throw new EnterpriseException(String.Format(MSG_OBJECT_FAILED_TO_INSTANTIATE, typeName, assemblyName), ex);
			}
		}


		/// <summary>
		/// Required: if the taskFactory element is absent, the attribute read throws, and the error
		/// is reported with empty type and assembly names.
		/// </summary>
		protected void CreateTaskFactory()
		{
			string assemblyName = string.Empty;
			string typeName = string.Empty;
			object toolboxObject = null;

			try
			{
				XmlNode taskFactoryRootNode = ConfigXmlDoc.SelectSingleNode( XPATH_QRY_TASK_FACTORY);

				assemblyName = taskFactoryRootNode.Attributes[ATTRIBUTE_NAME_ASSEMBLY_NAME].Value;
				typeName = taskFactoryRootNode.Attributes[ATTRIBUTE_NAME_TYPE_NAME].Value;

				toolboxObject = LoadObjectFrom(assemblyName, typeName);

				TaskFactory = (ITaskFactory)toolboxObject;
			}
			catch(Exception ex)
			{
				throw new EnterpriseException(String.Format(MSG_OBJECT_FAILED_TO_INSTANTIATE, typeName, assemblyName), ex);
			}
		}


		public ITaskFactory TaskFactory 
		{
			get{ return i_TaskFactory;}
			set{ i_TaskFactory = value;}
		}


		public ICollection Visitors 
		{
			get{ return i_Visitors;}
			set{ i_Visitors = value;}
		}


		public ISupplemental Supplemental 
		{
			get{ return i_Supplemental;}
			set{ i_Supplemental = value;}
		}


		public IDataReader DataSource 
		{
			get{ return i_DataSource;}
			set{ i_DataSource = value;}
		}


		private void CreateLoadedAssembliesHash()
		{
			LoadedAssembliesHash = new Hashtable();
			//Add toolframework assembly stuff like exceptions
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			string assemblyShortName = AssemblyShortNameFrom(myAssembly);
			LoadedAssembliesHash[assemblyShortName]  = myAssembly;
		}


		/// <summary>
		/// Tries a case-insensitive lookup by full type name first. Failing that, it compares
		/// simple names, so "myfactory" finds "Ns.MyFactory", and the first match in GetTypes order
		/// wins. A missing type raises FileNotFoundException, which callers wrap. CreateInstance
		/// needs a public parameterless constructor.
		/// </summary>
		private object LoadObjectFrom(string assemblyName, string typeName)
		{
			object toolboxObject = null;
			
			Assembly taskFactoryAssembly = AssemblyUsing(assemblyName);

			Type taskType = null;
			taskType = taskFactoryAssembly.GetType(typeName, false, true);
			if (taskType == null) 
			{
				Type [] typesAvail = taskFactoryAssembly.GetTypes();

				for (int iTypeCount=0; iTypeCount<typesAvail.Length; iTypeCount++) 
				{
					Type curr = typesAvail[iTypeCount];
                
					if (curr.Name.ToLower().Equals(typeName.ToLower())) 
					{
						taskType = curr;
						break;
					}
				}
			}

			if( taskType == null)
			{
				throw new FileNotFoundException(string.Format(MSG_TYPE_NOT_FOUND, typeName, taskFactoryAssembly.FullName));
			}

			toolboxObject = taskFactoryAssembly.CreateInstance(taskType.FullName);
			return toolboxObject;
		}


		private string AssemblyShortNameFrom(Assembly assembly)
		{
			return assembly.FullName.Split(",".ToCharArray())[0];
		}


		/// <summary>
		/// Returns the first key, in Hashtable enumeration order, that occurs anywhere in the
		/// requested name, ignoring case. For example, "bin\Tools.Data.dll" matches "Tools.Data".
		/// Returns null when no key matches.
		/// </summary>
		private Assembly AssemblyFromLoadedAssembliesUsing(string assemblyName)
		{
			Assembly assembly = null;

			foreach(string shortName in LoadedAssembliesHash.Keys)
			{
				if(  assemblyName.ToLower().IndexOf(shortName.ToLower()) >= 0 )
				{
					assembly = (Assembly)LoadedAssembliesHash[shortName];
					break;
				}
			}
			
			return assembly;
		}


		/// <summary>
		/// A relative path is resolved against the current directory, not the config file's folder.
		/// If the file does not exist, ".dll" and then ".exe" are appended, so "Tools" can become
		/// "C:\run\Tools.dll". If neither exists, FileNotFoundException reports the path without an
		/// extension.
		/// </summary>
		private string AbsoluteFileSpecificationUsing(string relativeFileSpecification)
		{
			string absoluteFilesSpecification = relativeFileSpecification.Trim();
                        
			if(  !Path.IsPathRooted(absoluteFilesSpecification) )
			{
				//Create an absolute file spec from the toolboxAssembly
				absoluteFilesSpecification = Path.Combine(Environment.CurrentDirectory, absoluteFilesSpecification);
			}
           
			//Clean house if the filename alone assemblyName was specified (Visual Studio).
			if(!File.Exists(absoluteFilesSpecification))
			{
				bool fileFound = false;
				string[] extensions = ASSEMBLY_EXTENSIONS.Split(",".ToCharArray());
				foreach(string extension in extensions)
				{
					string fileSpec = absoluteFilesSpecification + extension.Trim();
					if( File.Exists(fileSpec) )
					{
						absoluteFilesSpecification = fileSpec;
						fileFound = true;
						break;
					}
				}
            
				if( !fileFound )
				{
					throw new FileNotFoundException(String.Format(MSG_FAILED_TO_LOAD_ASSEMBLY, absoluteFilesSpecification));
				}
			}
            
			return absoluteFilesSpecification;
		}


		/// <summary>
		/// Checks the cache before touching the file system. A newly loaded assembly is stored
		/// under the short name from its own identity, not its file name, so later requests that
		/// contain that name reuse it. Every failure is wrapped with the file specification tried.
		/// </summary>
		private Assembly AssemblyUsing(string assemblyName)
		{
			Assembly assembly = null;
			string assemblyFileSpecification = assemblyName;
			try
			{
				assembly = AssemblyFromLoadedAssembliesUsing(assemblyName);
            
				if( assembly == null)
				{
					assemblyFileSpecification = AbsoluteFileSpecificationUsing(assemblyName);
					assembly = Assembly.LoadFrom(assemblyFileSpecification);
					string assemblyShortName = this.AssemblyShortNameFrom(assembly);
					LoadedAssembliesHash[assemblyShortName] = assembly;
				}
			}
			catch(Exception ex)
			{
				throw new EnterpriseException(String.Format(MSG_FAILED_TO_LOAD_ASSEMBLY, assemblyFileSpecification), ex);
			}

			return assembly;
		}


		/// <summary>
		/// The return value is true whenever the method returns. Schema problems surface only
		/// through ValidationEvent, which by default throws and so stops loading.
		/// </summary>
		protected bool ValidateToolboxConfig(string XMLText)
		{
			this.ConfigFileIsValid = true;
			XmlReader validatingReader = null;
			XmlTextReader xsdReader = null;

			try
			{
				string xsd = APP_CONFIG_TOOLBOX_CONFIG_XSD;

				if(!File.Exists(xsd))
				{
					throw new FileNotFoundException(string.Format(MSG_XSD_NOT_FOUND, xsd));
				}

				xsdReader = new XmlTextReader(xsd);
				XmlSchema schema = XmlSchema.Read(xsdReader, new ValidationEventHandler(ValidationEvent.Invoke));

				XmlReaderSettings readerSettings = new XmlReaderSettings();
				// With no resolver, the reader does not fetch external resources while validating.
				readerSettings.XmlResolver = null;
				readerSettings.Schemas.Add(schema);
				readerSettings.ValidationType = ValidationType.Schema;
				readerSettings.ValidationEventHandler += new ValidationEventHandler(ValidationEvent.Invoke);
				// Validation happens as the reader is read to the end, and each reported problem
				// goes to ValidationEvent.
				validatingReader = XmlReader.Create(new StringReader(XMLText), readerSettings);

				while(validatingReader.Read());
			}
			finally
			{
				if(validatingReader != null)
				{
					validatingReader.Close();
				}
	
				if(xsdReader != null)
				{
					xsdReader.Close();
					xsdReader = null;
				}
			}

			return ConfigFileIsValid;
		}


		protected XmlDocument XmlDocumentFrom(string XMLText)
		{
			XmlDocument doc = new XmlDocument();
			// No resolver here either. LoadXml throws XmlException if the text is malformed.
			doc.XmlResolver = null;
			doc.LoadXml(XMLText);

			return doc;
		}


		/// <summary>
		/// The default handler turns the first reported validation problem into an Exception
		/// carrying its message.
		/// </summary>
		private void ValidationError(object sender, System.Xml.Schema.ValidationEventArgs arguments)
		{
			throw new Exception(arguments.Message);
		}


		/// <summary>
		/// Validation must come before parsing. Settings load before any component is created, so
		/// constructors that read ToolConfiguration already see them. The finally closes the reader
		/// only if ReadToEnd threw before the explicit Close.
		/// </summary>
		protected void ReadToolboxConfig()
		{
			string fileText = string.Empty;
			StreamReader chRead = null;

			try
			{
				chRead = File.OpenText( this.ConfigFileName );
				fileText = chRead.ReadToEnd();
				chRead.Close();
				chRead = null;

				if( ValidateToolboxConfig(fileText) )
				{
					ConfigXmlDoc = XmlDocumentFrom(fileText);
					LoadSettings();
					CreateDataSource();
					CreateSupplemental();
					CreateTaskFactory();
					CreateVisitors();
				}
			}
			finally
			{
				if(chRead != null)
				{
					chRead.Close();
					chRead = null;
				}
			}
		}


		protected XmlDocument ConfigXmlDoc	
		{
			get{ return i_ConfigXmlDoc; }
			set{ i_ConfigXmlDoc = value;}
		}


		private ValidationEventHandler ValidationEvent 
		{
			get{ return i_ValidationEvent; }
			set{ i_ValidationEvent = value;}
		}


		private Hashtable LoadedAssembliesHash 
		{
			get{ return i_LoadedAssembliesHash; }
			set{ i_LoadedAssembliesHash = value;}
		}


		private Regex RegexAbsoluteSpec 
		{
			get{ return i_RegexAbsoluteSpec; }
			set{ i_RegexAbsoluteSpec = value;}
		}


		private bool ConfigFileIsValid 
		{
			get{ return i_ConfigFileIsValid; }
			set{ i_ConfigFileIsValid = value;}
		}


		internal string ConfigFileName 
		{
			get{ return i_ConfigFileName; }
			set{ i_ConfigFileName = value;}
		}


		/// <summary>
		/// A null handler selects ValidationError. The handler and the assembly cache are set
		/// before ReadToolboxConfig, because loading uses both. All loading happens here, so
		/// configuration errors escape from the constructor.
		/// </summary>
		public ToolBox(string toolboxConfigFileName, ValidationEventHandler validationEvent)
		{
			if(validationEvent != null) 
			{
				this.ValidationEvent	= validationEvent;
			}
			else 
			{
				this.ValidationEvent	= new ValidationEventHandler(this.ValidationError);
			}

			this.ConfigFileName = toolboxConfigFileName;
			CreateLoadedAssembliesHash();
			RegexAbsoluteSpec = new Regex(PATTERN_ABSOLUTE_FILE_SPEC);
			ReadToolboxConfig();
		}
	}
}
