using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Quatalia.Framework.Domain.Xml
{
    [Serializable] public class XmlValidator
    {
        /// <summary>
        /// Throws only when the last validation recorded at least one error; with an empty list it
        /// returns without doing anything.
        /// </summary>
        public void GenerateException()
        {
            if (primValidationErrors.Count > 0)
            {
                string sMessage = GenerateExceptionMessage();
                var oError = new XmlSchemaValidationException(sMessage);

                throw oError;
            }
        }

        /// <summary>
        /// Validates the given XML string against the given Schema string.
        /// </summary>
        /// <param name="xml">XML Document to validate</param>
        /// <param name="schema">XSD Schema to use for validation</param>
        /// <returns>
        /// True if both the Schema and the Data are valid, False if either is invalid.
        /// </returns>
        /// <exception cref="System.Xml.XmlException">XML XSD Schema validation failed</exception>
        public bool Validate(string xml, string schema)
        {
            XmlReader oXsdReader = null;

            // Reset sets IsValid and IsSchemaLoaded to true before each run, so they only become
            // false through an error handler or an explicit failure path below.
            Reset();

            // Null or empty input throws rather than returning false, after IsValid has been set
            // false and the error list has been cleared.
            if ((xml == null) || (xml.Equals(string.Empty)))
            {
                IsValid = false;
                throw new XmlException(ERROR_XML_NULL_OR_EMPTY);
            }

            try
            {
                Reader = new XmlTextReader(xml, XmlNodeType.Document, null);
                // A null resolver keeps the reader from fetching external resources such as DTDs
                // or entities while parsing the text.
                Reader.XmlResolver = null;
                XmlSchema oXsd = LoadSchemaFrom(schema);

                // XmlSchema.Read reports schema problems through HandleSchemaReadingError rather
                // than throwing, which clears IsSchemaLoaded; validation then runs only if no such
                // error occurred and a schema object came back.
                if (IsSchemaLoaded && (oXsd != null))
                {
                    var oSettings = new XmlReaderSettings();
                    oSettings.ValidationType = ValidationType.Schema;
                    oSettings.Schemas.Add(oXsd);
                    oSettings.ValidationEventHandler += HandleValidationError;
                    oSettings.IgnoreComments = false;
                    oSettings.IgnoreWhitespace = false;
                    oSettings.IgnoreProcessingInstructions = false;
                    // CloseInput lets closing the validating reader also close Reader; CloseReader
                    // still runs in finally and nulls the field so a later Reset finds nothing
                    // open.
                    oSettings.CloseInput = true;

                    oXsdReader = XmlReader.Create(Reader, oSettings);

                    // The loop body is empty because reading to the end is what drives validation;
                    // each problem raises HandleValidationError instead of throwing, so all errors
                    // are collected in one pass.
                    while (oXsdReader.Read()) {  }
                }
                else
                {
                    // A schema that failed to load makes the result false even though the data
                    // itself was never checked; the schema errors remain in ValidationErrors.
                    IsValid = false;
                }
            }
            finally
            {
                if (oXsdReader != null)
                {
                    oXsdReader.Close();
                }

                CloseReader();
            }

            return IsValid;
        }

        /// <summary>
        /// Validates the given XML file against the given Schema file.
        /// </summary>
        /// <param name="xmlFileName"> The full file name and path of the Xml file to validate</param>
        /// <param name="schemaFileName"> The full file name and path of the Schema file to validate against</param>
        /// <returns>
        /// True if both the Schema and the Data are valid, False if either is invalid.
        /// </returns>
        /// <exception cref="System.Xml.XmlException">XML XSD Schema validation failed</exception>
        public bool ValidateFiles(string xmlFileName, string schemaFileName)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Load throws for a missing file or malformed XML before any validation state is
            // reset, so IsValid and ValidationErrors still hold the previous run.
            xmlDoc.Load(xmlFileName);

            var schemaDoc = new XmlDocument();
            schemaDoc.XmlResolver = null;
            schemaDoc.Load(schemaFileName);

            return Validate(xmlDoc, schemaDoc);
        }

        /// <summary>
        /// Validates the XML in the given document against the XML Schema in the second doucment.
        /// </summary>
        /// <param name="xml">XML Document containing the XML to validate</param>
        /// <param name="schema">XML Document containing the XML Schema to validate against</param>
        /// <returns>
        /// True if both the Schema and the Data are valid, False if either is invalid.
        /// </returns>
        /// <exception cref="System.Xml.XmlException">XML XSD Schema validation failed</exception>
        public bool Validate(XmlDocument xml, XmlDocument schema)
        {
            // Both documents are turned back into text and go through the string overload, so the
            // same null-or-empty checks apply to an empty document.
            string xmlText = xml.OuterXml;
            string schemaText = schema.OuterXml;

            return Validate(xmlText, schemaText);
        }

        /// <summary>
        /// Gets true if the last validation performed was successful.
        /// </summary>
        public bool IsValid
        {
            get { return i_IsValid; }
            private set { i_IsValid = value; }
        }

        /// <summary>
        /// Gets true if the schema was loaded successfully during the last validation request.
        /// </summary>
        public bool IsSchemaLoaded
        {
            get { return i_IsSchemaLoaded; }
            private set { i_IsSchemaLoaded = value; }
        }

        /// <summary>
        /// Gets the validation errors generated by the last validation request.
        /// </summary>
        /// <see>Validate( System.string, System.string )</see>
        public ICollection ValidationErrors
        {
            // Returns a shallow copy, so callers cannot add or remove entries in the internal
            // list; it reflects only the most recent validation.
            get { return primValidationErrors.Clone() as ICollection; }
        }

        /// <summary>
        /// Clears the current list of validation errors.
        /// </summary>
        private void ClearValidationErrors()
        {
            primValidationErrors.Clear();
        }

        /// <summary>
        /// Closes the xml reader and frees its resources.
        /// </summary>
        private void CloseReader()
        {
            if (Reader != null)
            {
                Reader.Close();
                Reader = null;
            }
        }

        /// <summary>
        /// Builds the full error message from all the error output from this class.
        /// </summary>
        /// <returns>Error message.</returns>
        private string GenerateExceptionMessage()
        {
            var oMsgBuilder = new StringBuilder();

            foreach (string sError in primValidationErrors)
            {
                oMsgBuilder.Append(sError);
                oMsgBuilder.Append(NEW_LINE);
            }

            // For two errors the message reads "Schema Validation failed. Number of errors
            // encountered: 2", then each error on its own line.
            return string.Format(FORMAT_VALIDATION_EXCEPTION, primValidationErrors.Count, oMsgBuilder.ToString());
        }

        /// <summary>
        /// Event handler to handle errors encountered while reading the XSD schema.
        /// </summary>
        /// <param name="sender">Instance raising the event</param>
        /// <param name="args">Event arguments</param>
        private void HandleSchemaReadingError(object sender, ValidationEventArgs args)
        {
            primValidationErrors.Add(args.Message);
            IsSchemaLoaded = false;
        }

        /// <summary>
        /// Event handler to handle errors encountered while validating the XML contents.
        /// </summary>
        /// <param name="sender">Instance raising the event</param>
        /// <param name="args">Event arguments</param>
        private void HandleValidationError(object sender, ValidationEventArgs args)
        {
            // Line and position come from the underlying text reader, which the validating reader
            // advances, so they point at the node being read when the error fired.
            primValidationErrors.Add(string.Format(FORMAT_VALIDATION_ERROR_FOUND, args.Message, Reader.LineNumber,
                                                   Reader.LinePosition));
            IsValid = false;
        }

        /// <summary>
        /// Loads the XML Schema from the given schema string.
        /// </summary>
        /// <param name="schema">Xsd Schema document.</param>
        /// <returns>
        /// XML Schema document loaded.
        /// </returns>
        private XmlSchema LoadSchemaFrom(string schema)
        {
            XmlTextReader oSchemaReader = null;

            XmlSchema oSchema = null;

            try
            {
                if ((schema == null) || (schema.Equals(string.Empty)))
                {
                    throw new XmlException(ERROR_SCHEMA_NULL_OR_EMPTY);
                }

                oSchemaReader = new XmlTextReader(schema, XmlNodeType.Document, null);
                oSchemaReader.XmlResolver = null;
                // A schema that is not well-formed XML throws here; the catch clears
                // IsSchemaLoaded and rethrows, so the caller gets the exception and no result.
                oSchema = XmlSchema.Read(oSchemaReader, HandleSchemaReadingError);
            }
            catch
            {
                IsSchemaLoaded = false;
                throw;
            }
            finally
            {
                if (oSchemaReader != null)
                {
                    oSchemaReader.Close();
                }
            }

            return oSchema;
        }

        /// <summary>
        /// Resets the validator session.
        /// </summary>
        private void Reset()
        {
            CloseReader();
            ClearValidationErrors();
            IsValid = true;
            IsSchemaLoaded = true;
        }

        /// <summary>
        /// Gets or sets the validation errors list.
        /// </summary>
        private ArrayList primValidationErrors
        {
            get { return i_ValidationErrors; }
            set { i_ValidationErrors = value; }
        }

        /// <summary>
        /// Exposes the XmlReader for access from other members.
        /// </summary>
        private XmlTextReader Reader
        {
            get { return i_XmlReader; }
            set { i_XmlReader = value; }
        }

        public XmlValidator()
        {
            Reader = null;
            primValidationErrors = new ArrayList();
        }

        private const string NEW_LINE = "\n";
        private const string ERROR_SCHEMA_NULL_OR_EMPTY = "Schema is empty or null";
        private const string ERROR_XML_NULL_OR_EMPTY = "Xml Document to validate is empty or null";
        private const string FORMAT_VALIDATION_ERROR_FOUND = "{0} Line: {1}, Position: {2}";
        private const string FORMAT_VALIDATION_EXCEPTION = "Schema Validation failed. Number of errors encountered: {0}\n{1}";
        private XmlTextReader i_XmlReader;
        private ArrayList i_ValidationErrors;
        private bool i_IsSchemaLoaded;
        private bool i_IsValid;
    }
}
