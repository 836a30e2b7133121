/*
 * Tests XmlValidator against a small set of sample files, feeding the same content in three forms:
 * as file names, as loaded XmlDocument objects, and as XML strings. Each form is checked for every
 * mix of valid and invalid instance and schema. Each check reads IsSchemaLoaded, IsValid and the
 * ValidationErrors count, then calls GenerateException, which is expected to throw
 * XmlSchemaValidationException only when validation failed. Further cases expect
 * FileNotFoundException for missing files and XmlException for empty or null strings. The sample
 * files are opened by relative name, so they must be present in the test working directory.
 */
using System;
using NUnit.Framework;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Quatalia.Framework.Domain.Xml
{
    [TestFixture]
    public class XmlValidatorTests
    {
        #region File Names

        /// <summary>
        /// Sample instance that the expectations below treat as conforming to TestXmlFile.xsd.
        /// </summary>
        const string FILENAME_XML = "TestXmlFile.xml";

        const string FILENAME_XSD = "TestXmlFile.xsd";
        /// <summary>
        /// Schema that the expectations treat as failing to load.
        /// </summary>
        const string FILENAME_INVALID_XSD = "TestInvalidSchema.xsd";

        /// <summary>
        /// Instance expected to produce exactly two validation errors against the valid schema.
        /// </summary>
        const string FILENAME_INVALID_XML = "TestInvalidXmlFile.xml";

        /// <summary>
        /// Names that must not exist in the working directory, so opening them fails.
        /// </summary>
        const string FILENAME_XML_NOT_FOUND = "NotFound.xml";

        const string FILENAME_XSD_NOT_FOUND = "NotFound.xsd";
        #endregion

        #region Message Strings

        const String MSG_WRONG_VALIDATION_RESULT = "Expecting different validation result";

        const String MSG_WRONG_SCHEMA_LOADED = "Expecting different schema loaded value";

        const String MSG_WRONG_COUNT_OF_ERRORS = "Expecting different count of Validation errors";

        #endregion

        #region Test Lifecycle

        /// <summary>
        /// No shared state is needed, since each test builds its own validator.
        /// </summary>
        [SetUp]
        public void SetUpXmlValidatorTests()
        { }

        [TearDown]
        public void TearDownXmlValidatorTests()
        { }

        #endregion

        #region Validation test via files

        [Test]
        public void TestValidXmlWithValidSchemaUsingFiles()
        {
            XmlValidator validator = new XmlValidator();
            validator.ValidateFiles(FILENAME_XML, FILENAME_XSD);

            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED );
            Assert.IsTrue(validator.IsValid, MSG_WRONG_VALIDATION_RESULT );
            Assert.AreEqual(0, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            // With zero errors, GenerateException must return without throwing. Any exception here
            // fails the test, since none is expected.
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithValidSchemaUsingFiles()
        {
            XmlValidator validator = new XmlValidator();
            validator.ValidateFiles(FILENAME_INVALID_XML,FILENAME_XSD);
            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            // Two errors are expected, so the validator must collect each error rather than stop
            // at the first.
            Assert.AreEqual(2, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            // GenerateException is the last call and the intended source of the expected
            // XmlSchemaValidationException. A failed assertion above raises a different exception
            // type and fails the test.
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestValidXmlWithInvalidSchemaUsingFiles()
        {
            XmlValidator validator = new XmlValidator();
            validator.ValidateFiles(FILENAME_XML,FILENAME_INVALID_XSD);
            // A schema that cannot be loaded leaves both IsSchemaLoaded and IsValid false.
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            // The schema failure is recorded as the single error.
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithInvalidSchemaUsingFiles()
        {
            XmlValidator validator = new XmlValidator();
            validator.ValidateFiles(FILENAME_INVALID_XML,FILENAME_INVALID_XSD);
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            // Still one error with an invalid instance too, so once the schema fails, the
            // instance's own faults are expected not to be counted.
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(FileNotFoundException))]
        public void TestValidationWhenXmlFileIsNotFound()
        {
            XmlValidator validator = new XmlValidator();
            // ValidateFiles is expected to let the FileNotFoundException for the instance file
            // escape rather than record it as a validation error.
            validator.ValidateFiles(FILENAME_XML_NOT_FOUND,FILENAME_XSD);
        }

        [Test]
        [ExpectedException(typeof(FileNotFoundException))]
        public void TestValidationWhenSchemaFileIsNotFound()
        {
            XmlValidator validator = new XmlValidator();
            // The same holds for a missing schema file, even though an unloadable schema is
            // otherwise recorded as an error.
            validator.ValidateFiles(FILENAME_XML,FILENAME_XSD_NOT_FOUND);
        }

        #endregion

        #region Validation test via XmlDocuments

        [Test]
        public void TestValidXmlWithValidSchemaUsingDocuments()
        {
            XmlValidator validator = new XmlValidator();
            // The document variant receives already parsed XmlDocument objects, and its results
            // must match the file-based tests exactly.
            validator.Validate(DocumentFrom(FILENAME_XML), DocumentFrom(FILENAME_XSD));
            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsTrue(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(0, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithValidSchemaUsingDocuments()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(DocumentFrom(FILENAME_INVALID_XML), DocumentFrom(FILENAME_XSD));
            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(2, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestValidXmlWithInvalidSchemaUsingDocuments()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(DocumentFrom(FILENAME_XML), DocumentFrom(FILENAME_INVALID_XSD));
            // Parsing TestInvalidSchema.xsd into an XmlDocument succeeds here, so it is
            // well-formed XML. Its failure is expected only when it is used as a schema.
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithInvalidSchemaUsingDocuments()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(DocumentFrom(FILENAME_INVALID_XML), DocumentFrom(FILENAME_INVALID_XSD));
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        public void TestValidXmlWithValidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            // The string variant is given the OuterXml text of the same files and again expects
            // identical results.
            validator.Validate(XmlFrom(FILENAME_XML), XmlFrom(FILENAME_XSD));
            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsTrue(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(0, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithValidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(XmlFrom(FILENAME_INVALID_XML), XmlFrom(FILENAME_XSD));
            Assert.IsTrue(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(2, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestValidXmlWithInvalidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(XmlFrom(FILENAME_XML), XmlFrom(FILENAME_INVALID_XSD));
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlSchemaValidationException))]
        public void TestInvalidXmlWithInvalidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            validator.Validate(XmlFrom(FILENAME_INVALID_XML), XmlFrom(FILENAME_INVALID_XSD));
            Assert.IsFalse(validator.IsSchemaLoaded, MSG_WRONG_SCHEMA_LOADED);
            Assert.IsFalse(validator.IsValid, MSG_WRONG_VALIDATION_RESULT);
            Assert.AreEqual(1, validator.ValidationErrors.Count, MSG_WRONG_COUNT_OF_ERRORS);
            validator.GenerateException();
        }

        [Test]
        [ExpectedException(typeof(XmlException))]
        public void TestValidXmlWithEmptySchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            // An empty schema string is expected to surface as an XmlException from parsing rather
            // than as a recorded validation error.
            validator.Validate(XmlFrom(FILENAME_XML),string.Empty );            
        }

        [Test]
        [ExpectedException(typeof(XmlException))]
        public void TestValidXmlWithNULLSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            // A null schema string must give the same XmlException as an empty one.
            validator.Validate(XmlFrom(FILENAME_XML),null );            
        }

        [Test]
        [ExpectedException(typeof(XmlException))]
        public void TestEmptyXmlWithValidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            // Empty instance text fails with XmlException as well, rather than being reported as a
            // validation error.
            validator.Validate(string.Empty, XmlFrom(FILENAME_XSD));
        }
        
        [Test]
        [ExpectedException(typeof(XmlException))]
        public void TestNULLXmlWithValidSchemaUsingStrings()
        {
            XmlValidator validator = new XmlValidator();
            // A null instance string must give the same XmlException as an empty one.
            validator.Validate(null, XmlFrom(FILENAME_XSD));
        }
        
        #endregion

        #region Helpers

        XmlDocument DocumentFrom(string fileName)
        {
            // Loads by relative path. A missing or malformed file throws here, inside the test,
            // before the validator is called.
            XmlDocument document = new XmlDocument();
            document.Load(fileName);

            return document;
        }

        string XmlFrom(string fileName)
        {
            // OuterXml serializes the whole loaded document, so string-based tests receive the
            // same content as file-based ones.
            return DocumentFrom(fileName).OuterXml;
        }

        #endregion
    }
}
