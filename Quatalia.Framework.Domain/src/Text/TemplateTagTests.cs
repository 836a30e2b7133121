/*
 * NUnit tests for TemplateTag in its two roles. The first is turning a value looked up in a
 * Hashtable context into replacement text, checked against the value's own ToString output. The
 * second is parsing a token string into Name, ValueProperty and Format, checked for each mix of
 * optional parts and for an ill-formed token.
 */
namespace Quatalia.Framework.Domain.Text
{
    #region Using Directives

    using System;
    using NUnit.Framework;
    using System.Collections;
    using Quatalia.Framework.Domain;
    using Quatalia.Framework.Domain.Text.Exceptions;

    #endregion

    #region Using Directives
    using Assert = NUnit.Framework.Assert;
    #endregion

    /// <summary>
    /// TestFixture for the TemplateTag class.
    /// </summary>
    [TestFixture()]
    public class TemplateTagTests : object
    {
        #region Constants

        private const string TEST_FORMAT            = "MM/dd/yyyy";
        private const string TEST_KEY               = "item";
        private const string TEST_PROPERTY          = "Value";
        private const string TEST_WRONG_KEY         = "wrong item";
        /// <summary>
        /// Tokens open with &lt;%# and close with #%&gt;. A colon after the name adds a property
        /// and braces add a format, and either may be left out.
        /// </summary>
        private const string TOKEN_WITH_KEY_ONLY    = "<%#item#%>"; 
        private const string TOKEN_WITH_KEY_AND_FORMAT = "<%#item{MM/dd/yyyy}#%>";
        private const string TOKEN_WITH_KEY_AND_PROPERTY = "<%#item:Value#%>";
        private const string TOKEN_WITH_KEY_AND_PROPERTY_AND_FORMAT = "<%#item:Value{MM/dd/yyyy}#%>";
        /// <summary>
        /// The angle brackets and the # before the closing % are missing, so the text does not
        /// match the token form.
        /// </summary>
        private const string INVALID_TOKEN                       = "%#item:Value{MM/dd/yyyy}%";

        #endregion

        #region SetUp, Teardown
        [SetUp]
        public void SetUpTemplateTagTests()
        {
        }
        [TearDown]
        public void TearDownTemplateTagTests()
        {
        } 
        #endregion
        
        #region Test Methods

        [Test]
        public void TestSimpleTagReplacementWithoutFormat()
        {
            DateTime time = DateTime.Now;
            Hashtable context = new Hashtable();
            context.Add(TEST_KEY, time);
            // An empty format means the value is rendered with its plain ToString, which matches
            // DateTime's default text.
            TemplateTag tag = new TemplateTag(TEST_KEY, string.Empty);
            
            string replacedValue = tag.ReplacementValueUsing(context, string.Empty);

            Assert.AreEqual(time.ToString(), replacedValue);
            Assert.IsFalse(tag.HasParsingError);
        }

        [Test]
        public void TestSimpleTagReplacementWithFormat()
        {
            DateTime time = DateTime.Now;
            Hashtable context = new Hashtable();
            context.Add(TEST_KEY, time);
            // With a format, the text must equal the value's ToString(TEST_FORMAT) output.
            TemplateTag tag = new TemplateTag(TEST_KEY, TEST_FORMAT);
            
            string replacedValue = tag.ReplacementValueUsing(context, string.Empty);

            Assert.AreEqual(time.ToString(TEST_FORMAT), replacedValue);
            Assert.IsFalse(tag.HasParsingError);
        }

        [Test]
        public void TesTagReplacementWithContextNotFound()
        {
            DateTime time = DateTime.Now;
            Hashtable context = new Hashtable();
            context.Add(TEST_KEY, time);
            // The key is not in the context. No exception escapes: the tag returns an empty string
            // and records a ContextIsMissingException in ParsingError.
            TemplateTag tag = new TemplateTag(TEST_WRONG_KEY, TEST_FORMAT);

            string replacedValue = tag.ReplacementValueUsing(context, string.Empty);

            Assert.AreEqual(string.Empty, replacedValue);
            Assert.IsTrue(tag.HasParsingError);
            Assert.IsTrue(tag.ParsingError is ContextIsMissingException);
        }

        [Test]
        public void TestTagReplacementWithPropertyAndFormat()
        {
            // The context value is a DictionaryEntry, so reading its Value property through
            // TEST_PROPERTY yields the DateTime inside it rather than the entry.
            DictionaryEntry entry = new DictionaryEntry(string.Empty, DateTime.Now);
            Hashtable context = new Hashtable();
            context.Add(TEST_KEY, entry);

            TemplateTag tag = new TemplateTag(TEST_KEY, TEST_PROPERTY, TEST_FORMAT);
            
            string replacedValue = tag.ReplacementValueUsing(context, string.Empty);

            // The format drops the time of day, so today's date formatted the same way matches the
            // captured Now.
            Assert.AreEqual(DateTime.Today.ToString(TEST_FORMAT), replacedValue);
            Assert.IsFalse(tag.HasParsingError);
        }

        [Test]
        public void TestTagReplacementWithPropertyAndNoFormat()
        {
            DictionaryEntry entry = new DictionaryEntry(string.Empty, DateTime.Now);
            Hashtable context = new Hashtable();
            context.Add(TEST_KEY, entry);

            TemplateTag tag = new TemplateTag(TEST_KEY, TEST_PROPERTY, string.Empty);
            
            string replacedValue = tag.ReplacementValueUsing(context, string.Empty);

            // Without a format, the property's value is rendered with its own ToString.
            Assert.AreEqual(entry.Value.ToString(), replacedValue);
            Assert.IsFalse(tag.HasParsingError);
        }

        [Test]
        public void TestTemplateWithKeyOnly()
        {
            TemplateTag tag = new TemplateTag(TOKEN_WITH_KEY_ONLY);
            Assert.AreEqual(TEST_KEY, tag.Name);
            // Absent parts come back as empty strings, not null.
            Assert.AreEqual(string.Empty, tag.ValueProperty);
            Assert.AreEqual(string.Empty, tag.Format);
        }
        
        [Test]
        public void TestTemplateWithKeyAndFormat()
        {
            TemplateTag tag = new TemplateTag(TOKEN_WITH_KEY_AND_FORMAT);
            Assert.AreEqual(TEST_KEY, tag.Name);
            Assert.AreEqual(string.Empty, tag.ValueProperty);
            Assert.AreEqual(TEST_FORMAT, tag.Format);

            // A colon inside the format belongs to the format, not to a property.
            tag = new TemplateTag("<%#item{HH:mm}#%>");
            Assert.AreEqual(string.Empty, tag.ValueProperty);
            Assert.AreEqual("HH:mm", tag.Format);
        }

        [Test]
        public void TestTemplateWithKeyAndProperty()
        {
            TemplateTag tag = new TemplateTag(TOKEN_WITH_KEY_AND_PROPERTY);
            Assert.AreEqual(TEST_KEY, tag.Name);
            // The text after the colon, up to the closing delimiter, becomes ValueProperty.
            Assert.AreEqual(TEST_PROPERTY, tag.ValueProperty);
            Assert.AreEqual(string.Empty, tag.Format);
        }

        [Test]
        public void TestTemplateWithKeyAndPropertyAndFormat()
        {
            // With all three parts, the property ends where the opening brace starts and the
            // format fills the braces.
            TemplateTag tag = new TemplateTag(TOKEN_WITH_KEY_AND_PROPERTY_AND_FORMAT);
            Assert.AreEqual(TEST_KEY, tag.Name);
            Assert.AreEqual(TEST_PROPERTY, tag.ValueProperty);
            Assert.AreEqual(TEST_FORMAT, tag.Format);
        }
        
        /// <summary>
        /// The exception is expected from the constructor itself, so parsing happens when the tag
        /// is built, not when it is used.
        /// </summary>
        [Test, ExpectedException(typeof(InvalidTemplateTagException))]
        public void TestTemplateWithInvalidToken()
        {
            TemplateTag tag = new TemplateTag(INVALID_TOKEN);
        }

        #endregion
    }
}
