/*
 * NUnit tests for Template, which finds tags of the form <%#key{format}#%> or
 * <%#key:Member{format}#%> in its Text and replaces them with values from a Hashtable context.
 * Tags are parsed at construction and again whenever Text is set, filling Tags and TagLocations in
 * text order. Substitute looks up each tag's key in the context, may read a member of the value
 * found, applies the format, and leaves an unresolved tag empty while setting HasParsingErrors.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Text
{
    [TestFixture]
    public class TemplateTests
    {
        /// <summary>
        /// Three tags: one formats the whole context value as a date, the other two read its Hour
        /// and Minute members and pad them to two digits.
        /// </summary>
        private const string TEST_TEMPLATE =
            "Today's date is <%#date{MM/dd/yyyy}#%> and time is <%#date:Hour{00}#%>:<%#date:Minute{00}#%>!!!";
        private const string TEST_TEMPLATE_NO_TAGS = "This is the template with no tags";
        /// <summary>
        /// Composite format used to build the expected output from the same DateTime, with {0}, {1}
        /// and {2} standing where the three tags stand.
        /// </summary>
        private const string TEST_VALUE = "Today's date is {0:MM/dd/yyyy} and time is {1:00}:{2:00}!!!";
        /// <summary>
        /// The template with every tag replaced by nothing, the expected result when the context
        /// has no entry for the key.
        /// </summary>
        private const string TEST_EMPTY_VALUE = "Today's date is  and time is :!!!";
        /// <summary>
        /// A plain object under the key renders through its ToString for the first tag, while the
        /// Hour and Minute tags yield nothing.
        /// </summary>
        private const string TEST_VALUE_WITH_DIFFERENT_CONTEXT = "Today's date is System.Object and time is :!!!";
        private const string TEST_CONTEXT_KEY = "date";
        private const string TEST_DESCRIPTION = "Description";

        /// <summary>
        /// Matches the three tags in TEST_TEMPLATE.
        /// </summary>
        private const long TEST_NUMBER_OF_TAGS = 3;
        private const long TEST_OID = 121;
        private byte[] TEST_VERSION = new byte[] {0, 1, 2, 3, 4, 5, 6, 7};

        [SetUp]
        public void SetUpTemplateTests()
        {
        }

        [TearDown]
        public void TearDownTemplateTests()
        {
        }

        public void TestLocationStruct()
        {
            // TEST_OID and TEST_NUMBER_OF_TAGS serve here only as two int inputs, checking that
            // the first argument becomes StartPosition and the second Length.
            TagLocation location = new TagLocation((int) TEST_OID, (int) TEST_NUMBER_OF_TAGS);

            Assert.AreEqual((decimal) TEST_OID, (decimal) location.StartPosition);
            Assert.AreEqual((decimal) TEST_NUMBER_OF_TAGS, (decimal) location.Length);
        }

        [Test]
        public void TestDefaultConstructor()
        {
            Template template = new Template();

            Assert.AreEqual(string.Empty, template.Description);
            Assert.AreEqual(string.Empty, template.Text);
            // A default template carries NEW_OID, NEW_VERSION, empty strings and empty but
            // non-null tag collections, so they can be iterated without null checks.
            Assert.AreEqual((decimal) Persistence.PersistentModel.NEW_OID, (decimal) template.Oid);
            Assert.IsTrue(template.HasVersion(Persistence.PersistentModel.NEW_VERSION));
            Assert.IsNotNull(template.Tags);
            Assert.IsNotNull(template.TagLocations);
            Assert.AreEqual(0, template.Tags.Count);
            Assert.AreEqual(0, template.TagLocations.Count);
        }

        /// <summary>
        /// Zero-based start and length of each tag in TEST_TEMPLATE, delimiters included. The first
        /// tag follows the 16 characters of "Today's date is " and spans 3 + 4 + 12 + 3 = 22
        /// characters, ending at 38; the 13 characters of " and time is " put the second at 51, 19
        /// long, ending at 70; the colon then puts the third at 71, 21 long.
        /// </summary>
        readonly TagLocation[] TEST_LOCATIONS = new TagLocation[]
        {
            new TagLocation(16, 22),
            new TagLocation(51, 19),
            new TagLocation(71, 21),
        };

        [Test]
        public void TestFullConstructor()
        {
            Template template = new Template(TEST_OID, TEST_VERSION, TEST_DESCRIPTION, TEST_TEMPLATE);

            Assert.AreEqual(TEST_DESCRIPTION, template.Description);
            Assert.AreEqual(TEST_TEMPLATE, template.Text);
            Assert.AreEqual((decimal) TEST_OID, (decimal) template.Oid);
            Assert.IsTrue(template.HasVersion(TEST_VERSION));
            Assert.IsNotNull(template.Tags);
            Assert.IsNotNull(template.TagLocations);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.Tags.Count);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.TagLocations.Count);
            int i = 0;
            // Locations must come back in the order the tags appear in the text, since each is
            // checked against TEST_LOCATIONS by index.
            foreach (TagLocation location in template.TagLocations)
            {
                Assert.AreEqual(TEST_LOCATIONS[i].StartPosition, location.StartPosition);
                Assert.AreEqual(TEST_LOCATIONS[i].Length, location.Length);
                i++;
            }
        }

        [Test]
        public void TestTagsParsing()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);

            Assert.AreEqual(TEST_DESCRIPTION, template.Description);
            Assert.AreEqual(TEST_TEMPLATE, template.Text);
            Assert.AreEqual((decimal) Quatalia.Framework.Persistence.PersistentModel.NEW_OID, (decimal) template.Oid);
            Assert.IsTrue(template.HasVersion(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION));
            Assert.IsNotNull(template.Tags);
            Assert.IsNotNull(template.TagLocations);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.Tags.Count);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.TagLocations.Count);
        }

        [Test]
        public void TestReparsing()
        {
            Template template = new Template();

            Assert.AreEqual(string.Empty, template.Text);
            Assert.IsNotNull(template.Tags);
            Assert.IsNotNull(template.TagLocations);
            Assert.AreEqual(0, template.Tags.Count);
            Assert.AreEqual(0, template.TagLocations.Count);

            // Setting Text re-parses the template, so the same instance goes from no tags to the
            // three tags of TEST_TEMPLATE.
            template.Text = TEST_TEMPLATE;
            Assert.AreEqual(TEST_TEMPLATE, template.Text);
            Assert.IsNotNull(template.Tags);
            Assert.IsNotNull(template.TagLocations);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.Tags.Count);
            Assert.AreEqual(TEST_NUMBER_OF_TAGS, (decimal) template.TagLocations.Count);
            int i = 0;
            foreach (TagLocation location in template.TagLocations)
            {
                Assert.AreEqual(TEST_LOCATIONS[i].StartPosition, location.StartPosition);
                Assert.AreEqual(TEST_LOCATIONS[i].Length, location.Length);
                i++;
            }
        }

        [Test]
        public void TestSubstitution()
        {
            // The time is read once and reused for the expected string, so both sides format the
            // same instant even if the clock moves on.
            DateTime date = DateTime.Now;
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);
            Hashtable context = new Hashtable();

            context.Add(TEST_CONTEXT_KEY, date);

            string actual = template.Substitute(context);
            // The Hour and Minute tags resolve to the DateTime's Hour and Minute properties
            // formatted with 00, so for example 9:05 becomes 09:05.
            string expected = string.Format(TEST_VALUE, date, date.Hour, date.Minute);
            Assert.AreEqual(expected, actual);
            Assert.IsFalse(template.HasParsingErrors);
        }

        [Test]
        public void TestSubstitutionWithEmptyContext()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);
            Hashtable context = new Hashtable();

            // With no entry for date, every tag becomes an empty string and the failure is
            // reported through HasParsingErrors instead of an exception.
            string actual = template.Substitute(context);
            Assert.AreEqual(TEST_EMPTY_VALUE, actual);
            Assert.IsTrue(template.HasParsingErrors);
        }

        [Test]
        public void TestSubstitutionWithNullContext()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);
            Hashtable context = null;

            // A null context is handled exactly like an empty one.
            string actual = template.Substitute(context);
            Assert.AreEqual(TEST_EMPTY_VALUE, actual);
            Assert.IsTrue(template.HasParsingErrors);
        }

        [Test]
        public void TestSubstitutionWithUnexpectedContext()
        {
            object date = new object();
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);
            Hashtable context = new Hashtable();

            context.Add(TEST_CONTEXT_KEY, date);

            // The object has no Hour or Minute member, so those tags come out empty and
            // HasParsingErrors is set, while the first tag still yields the object's text.
            string actual = template.Substitute(context);
            Assert.AreEqual(TEST_VALUE_WITH_DIFFERENT_CONTEXT, actual);
            Assert.IsTrue(template.HasParsingErrors);
        }

        [Test]
        public void TestTemplateWithNoTags()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE_NO_TAGS);

            Assert.AreEqual(0, template.Tags.Count);
        }

        [Test]
        public void TestSubstitutionWithNoTags()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE_NO_TAGS);

            // With no tags there is nothing to resolve, so the text comes back unchanged and no
            // error is flagged for either an empty or a null context.
            string actual = template.Substitute(new Hashtable());
            Assert.AreEqual(TEST_TEMPLATE_NO_TAGS, actual);
            Assert.IsFalse(template.HasParsingErrors);
            actual = template.Substitute(null);
            Assert.AreEqual(TEST_TEMPLATE_NO_TAGS, actual);
            Assert.IsFalse(template.HasParsingErrors);
        }

        [Test]
        public void TestDeepCopyKeepsTagLocations()
        {
            Template template = new Template(TEST_DESCRIPTION, TEST_TEMPLATE);

            Template copy = (Template) template.DeepCopy();
            // NUnit compares the two collections element by element, so the copy must hold the
            // same locations in the same order.
            Assert.AreEqual(template.TagLocations, copy.TagLocations);
        }
    }
}
