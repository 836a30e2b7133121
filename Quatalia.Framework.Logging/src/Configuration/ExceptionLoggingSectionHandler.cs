namespace Quatalia.Framework.Logging.Configuration
{
	#region NameSpace References

	using System;
	using System.Configuration;
	using System.IO;
	using System.Xml;
	using Quatalia.Framework.Configuration;
	using Quatalia.Framework.Domain.Exceptions;
	using Quatalia.Framework.Domain.Xml;
	using Quatalia.Framework.Logging.ExceptionHandlers;

	#endregion

	/// <summary>
	/// Configuration Settings Section Handler for Exceptions.
	/// </summary>
	[Serializable]
	public class ExceptionLoggingSectionHandler : IConfigurationSectionHandler
	{

		#region Constants
		/// <summary>
		/// Constant for emitting a validation error when the content fails schema validation.
		/// </summary>
		const string ERROR_SCHEMA_VALIDATION = "Exception Logging Configuration failed schema validation: {0}";

		/// <summary>
		/// Constant for validating a general setting.
		/// </summary>
		const string EXPRESSION_ENABLED = "//Quatalia.ExceptionLogging/@Enabled";

		/// <summary>
		/// Constant for validating a general setting.
		/// </summary>
		const string EXPRESSION_CAPTURE_STACK = "//Quatalia.ExceptionLogging/@CaptureStack";

		/// <summary>
		/// Constant for validating a general setting.
		/// </summary>
		const string EXPRESSION_RECURSIVE = "//Quatalia.ExceptionLogging/@RecursiveLogging";

		/// <summary>
		/// Constant for validating a general setting.
		/// </summary>
		const string EXPRESSION_REDIRECT = "//Quatalia.ExceptionLogging/@Redirect";
		
		/// <summary>
		/// Constant for validating a general setting.
		/// </summary>
		const string NODESET_GENERAL_SETTINGS = "//Quatalia.ExceptionLogging/GeneralSettings/add";

		/// <summary>
		/// Constant for validating an exception mapping.
		/// </summary>
		const string NODESET_HANDLERS_FOR_SEVERITY = "//Quatalia.ExceptionLogging/SeverityMap/Severity[@Type='{0}']/ExceptionHandlers/Handler";

		/// <summary>
		/// Constant for getting runtime settings.
		/// </summary>
		const string NODESET_HANDLER_RUNTIME_SETTINGS = "RuntimeSettings/add";

		/// <summary>
		/// Constant for the attribute key.
		/// </summary>
		const string ATTRIBUTE_KEY = "key";

		/// <summary>
		/// Constant for the attribute value.
		/// </summary>
		const string ATTRIBUTE_VALUE = "value";

		/// <summary>
		/// Constant for the attribute reference.
		/// </summary>
		const string ATTRIBUTE_REFERENCE = "reference";

		/// <summary>
		/// Constant for the attribute assembly.
		/// </summary>
		const string ATTRIBUTE_ASSEMBLY = "assembly";


		/// <summary>
		/// Constant for the attribute type.
		/// </summary>
		const string ATTRIBUTE_TYPE = "type";

		#endregion


		#region IConfigurationSectionHandler Methods

		/// <summary>
		/// Creates the ExceptionHandler configuration section.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section)
		{
			// Try loading from alternate XML file
			//  if one has been specified
			XmlNode node = section;
			// Redirect is read from the configuration file's own section, before validation, so it
			// may point anywhere relative to the working directory.
			string redirectFileName = ValueAt(section, EXPRESSION_REDIRECT, string.Empty);
			// An absent Redirect attribute and an empty one both mean the inline section is used.
			if(redirectFileName != string.Empty)
			{
				// When redirected, the inline section is ignored entirely; only the external file
				// is validated and parsed.
				node = LoadRedirectedSectionFrom(redirectFileName);
			}

			// Validate xml against schema
			ValidateConfigurationSchema(node);
			
			// Create object based on parsed configuration content
			ExceptionLoggingConfiguration retVal = ParseLoggingConfigurationUsing(node);
			
			//Return object
			return retVal;
		}
		#endregion

		#region Helper Routines

		/// <summary>
		/// Loads the section from a separate XML file, returning its root element to stand in for
		/// the configuration node.
		/// </summary>
		private XmlNode LoadRedirectedSectionFrom(string redirectFileName)
		{
			// Load xml content from redirected file name
			XmlDocument doc = new XmlDocument();
			// A null resolver stops the document from fetching external resources such as DTDs or
			// entities while loading.
			doc.XmlResolver = null;
			// The path is taken relative to the process's current directory, not the configuration
			// file's folder, so it depends on where the process was started; an absolute name is
			// used unchanged by Path.Combine.
			doc.Load(Path.Combine(Environment.CurrentDirectory, redirectFileName));
			return doc.DocumentElement;
		}
		
		/// <summary>
		/// Returns null, not an empty string, when the attribute is absent, so callers can tell
		/// missing from blank.
		/// </summary>
		private string AttributeValueFor(XmlNode node, string attributeName)
		{
			XmlAttribute attribute = node.Attributes[attributeName];

			string retVal = null;
			if(attribute != null)
			{
				retVal = attribute.Value;
			}
			return retVal;
		}

		/// <summary>
		/// bool.Parse accepts only "True" or "False" in any case, with surrounding spaces; any
		/// other text throws FormatException.
		/// </summary>
		private bool BooleanValueAt(XmlNode node, string expression, bool defaultValue)
		{
			bool retVal = defaultValue;
			XmlNode n = node.SelectSingleNode(expression);
			if(n != null)
			{
				// A present but invalid value throws instead of falling back to the default.
				retVal = bool.Parse(n.Value);
			}
			return retVal;
		}

		/// <summary>
		/// Parses the general settings of the configuration section.
		/// </summary>
		private void ParseGeneralSettingsUsing(ExceptionLoggingConfiguration config, XmlNode sectionNode)
		{
			// Get specific common settings
			config.IsLoggingEnabled = BooleanValueAt(sectionNode, EXPRESSION_ENABLED, true);
			// Defaults when absent: enabled true, recursive logging false, capture stack true.
			config.RecursiveLogging = BooleanValueAt(sectionNode, EXPRESSION_RECURSIVE, false);
			config.CaptureStack = BooleanValueAt(sectionNode, EXPRESSION_CAPTURE_STACK, true);

			// Handle all addition general settings
			XmlNodeList generalSettingNodes = sectionNode.SelectNodes(NODESET_GENERAL_SETTINGS);
			// Settings are added in document order; how duplicate keys behave depends on
			// AddGeneralSetting.
			foreach(XmlNode generalSettingNode in generalSettingNodes)
			{
				ParseIndividualGeneralSettingUsing(config, generalSettingNode);
			}
		}

		/// <summary>
		/// Parses the configuration file and bulids a List of handler configuration objects.
		/// </summary>
		private void ParseHandlersUsing(ExceptionLoggingConfiguration config, XmlNode sectionNode, Severity severity)
		{
			// Query handler nodes for this severity
			string expression = string.Format(NODESET_HANDLERS_FOR_SEVERITY, severity);
			// For example, Severity.Critical yields a query for Severity[@Type='Critical'], so the
			// Type attribute must match the enum name exactly, including case.
			XmlNodeList handlerNodes = sectionNode.SelectNodes(expression);
			foreach(XmlNode handlerNode in handlerNodes)
			{
				// Handlers are added in document order, which is the order they appear for that
				// severity.
				ParseIndividualHandlerUsing(config, handlerNode, severity);
			}
		}

		/// <summary>
		/// Parses an individual general setting node.
		/// </summary>
		private void ParseIndividualGeneralSettingUsing(ExceptionLoggingConfiguration config, XmlNode generalSettingNode)
		{
			// Extract name, reference and value
			string name = AttributeValueFor(generalSettingNode, ATTRIBUTE_KEY);
			// A reference wins over value when both are given.
			string reference = AttributeValueFor(generalSettingNode, ATTRIBUTE_REFERENCE);

			// Determine if reference is being used
			string value = null;
			// With neither attribute present the stored value is null.
			if(reference != null)
			{
				// Reference configuration mechanism to obtain value
				value = ApplicationConfiguration.ConfigurationNamed(reference);
			}
			else
			{
				// A missing key attribute passes a null name to AddGeneralSetting.
				value = AttributeValueFor(generalSettingNode, ATTRIBUTE_VALUE);
			}
			
			// Add to config object
			config.AddGeneralSetting(name, value);
		}


		/// <summary>
		/// Parses an individual handler node into a handler specification.
		/// </summary>
		private void ParseIndividualHandlerUsing(ExceptionLoggingConfiguration config, XmlNode handlerNode, Severity severity)
		{
			// A new specification is made per node, so the same handler listed under two
			// severities is stored twice.
			ExceptionHandlerSpecification spec = new ExceptionHandlerSpecification();
			
			// Set handlers class
			spec.AssemblyName = handlerNode.Attributes[ATTRIBUTE_ASSEMBLY].Value;
			// assembly and type are read without a null check; a missing attribute throws
			// NullReferenceException here.
			spec.TypeName = handlerNode.Attributes[ATTRIBUTE_TYPE].Value;
			 
			// Build Specification of Runtime Settings
			this.ParseRuntimeSettingsUsing(spec, handlerNode);

			// Add to config object
			config.AddHandlerSpecification(severity, spec);
		}


		/// <summary>
		/// Parses a particular handler node for its individual runtime settings.
		/// </summary>
		private void ParseIndividualRuntimeSettingUsing(ExceptionHandlerSpecification spec, XmlNode runtimeSettingNode)
		{
			// Extract name, reference and value
			string name = AttributeValueFor(runtimeSettingNode, ATTRIBUTE_KEY);
			// As with general settings, a reference takes priority over a literal value.
			string reference = AttributeValueFor(runtimeSettingNode, ATTRIBUTE_REFERENCE);

			// Determine if reference is being used
			string value = null;
			if(reference != null)
			{
				// Reference configuration mechanism to obtain value
				value = ApplicationConfiguration.ConfigurationNamed(reference);
			}
			else
			{
				// The path is relative to the handler node, so only its own RuntimeSettings are
				// read.
				value = AttributeValueFor(runtimeSettingNode, ATTRIBUTE_VALUE);
			}
			
			// Add to config object
			spec.AddRuntimeSetting(name, value);
		}


		/// <summary>
		/// Parses the configuration section and builds the logging configuration object.
		/// </summary>
		private ExceptionLoggingConfiguration ParseLoggingConfigurationUsing(XmlNode sectionNode)
		{
			// Create configuration object
			ExceptionLoggingConfiguration retVal = new ExceptionLoggingConfiguration();
			
			// Extract common settings
			ParseGeneralSettingsUsing(retVal, sectionNode);
			
			// Extract specific handler definitions
			ParseSeverityMapUsing(retVal, sectionNode);
			
			// Return complete config object
			return retVal;
		}

		/// <summary>
		/// Parses the runtime settings of a handler node.
		/// </summary>
		private void ParseRuntimeSettingsUsing(ExceptionHandlerSpecification spec, XmlNode handlerNode)
		{
			// Relative expression: only settings under this handler node, not those of other
			// handlers.
			XmlNodeList runtimeSettingNodes = handlerNode.SelectNodes(NODESET_HANDLER_RUNTIME_SETTINGS);
			foreach(XmlNode runtimeSettingNode in runtimeSettingNodes)
			{
				ParseIndividualRuntimeSettingUsing(spec, runtimeSettingNode);
			}
		}

		/// <summary>
		/// Parses the severity map and bulids a List of handler configuration objects.
		/// </summary>
		private void ParseSeverityMapUsing(ExceptionLoggingConfiguration config, XmlNode sectionNode)
		{
			// Load all handlers for each severity into the list on the main config object
			for(Severity severity = Severity.Unknown; severity <= Severity.Critical; severity ++)
			{
				// Relies on Severity values from Unknown to Critical being contiguous; any value
				// outside that range or skipped is never parsed.
				ParseHandlersUsing(config, sectionNode, severity);
			}
		}

		/// <summary>
		/// Runs before parsing so that parsing can assume the schema's structure.
		/// </summary>
		private void ValidateConfigurationSchema(XmlNode node)
		{
			// Configure validator
			string instanceDocument = node.OuterXml;
			// The schema is an embedded resource; the property name is spelled as the resource is
			// named.
			string schemaDocument = Quatalia.Framework.Logging.Properties.Resources.ExceptionLoggingConfiguarationSchema;
			XmlValidator validator = new XmlValidator();

			// Validate instance data against schema
			validator.Validate(instanceDocument, schemaDocument);

			// Check for validation errors
			validator.GenerateException();
		}


		/// <summary>
		/// Returns the node's Value, so the expression must select an attribute or text node; an
		/// element's Value is null.
		/// </summary>
		private string ValueAt(XmlNode node, string expression, string defaultValue)
		{
			string retVal = defaultValue;
			XmlNode n = node.SelectSingleNode(expression);
			if(n != null)
			{
				retVal = n.Value;
			}
			return retVal;
		}
		#endregion
	}
}
