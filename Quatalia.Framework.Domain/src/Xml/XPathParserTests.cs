/*
 * Checks XPathParser against a fixed XML message that is loaded into an XmlDocument before every
 * test. ValueAt returns one string for an expression: an attribute's value, or an empty string
 * when the expression matches nothing or selects an element. ValuesMatching returns every matching
 * attribute value as a collection. Invalid expressions surface as XPathException from both
 * methods, unwrapped.
 */
using System;
using System.Collections;
using System.Xml;
using NUnit.Framework;
using Quatalia.Framework.Domain.Xml;

namespace Quatalia.Framework.Domain.Xml
{
	/// <summary>
	/// Summary description for XPathParserTests.
	/// </summary>
	[TestFixture]
	public class XPathParserTests
	{
		/// <summary>
		/// Listed in a different order from the document (Isolate1, Isolate2, Isolate3), so the
		/// membership check in TestValuesMatching does not depend on the order ValuesMatching
		/// returns.
		/// </summary>
		private ArrayList TEST_MATCHES = new ArrayList(new string[] { "Isolate3", "Isolate1", "Isolate2" });
	
		private const string TEST_DOCUMENT_XML =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
			"<MicroResultMessage hospitalCode=\"CDF\" accountNumber=\"123456\" medicalRecordNumber=\"7890\"  \r\n" +
			"  receivedDate = \"09/15/2003\" receivedTime = \"11:34:36\">\r\n" +
			"    <Order type=\"Microbiology\" description=\"C WOUND\" \r\n" +
			"        orderNumber=\"98765\" orderDate=\"10/22/2003\" \r\n" +
			"        orderSite=\"WOUND\" collectionDate=\"10/08/2003\" source=\"LEFT LEG\" status=\"CLOSED, RESULTED\">\r\n" +
			"        <MicroResult description=\"WOUND CULTURE\" receiveDate=\"10/22/2003\" " +
			"status=\"FINAL\" patientType=\"inpatient\">\r\n" +
			"            <Isolates>\r\n" +
			"                <Isolate mnemonic=\"M1\" description=\"Isolate1\"></Isolate>\r\n" +
			"                <Isolate nmemonic=\"M2\" description=\"Isolate2\"></Isolate>\r\n" +
			"                <Isolate nmemonic=\"M3\" description=\"Isolate3\"></Isolate>\r\n" +
			"            </Isolates>\t\t\r\n" +
			"        </MicroResult>\r\n" +
			"    </Order>\r\n" +
			"</MicroResultMessage>";
		private const string TEST_EXPRESSION1 = "MicroResultMessage/@accountNumber";
		private const string TEST_VALUE1 =  "123456";
		private const string TEST_EXPRESSION2 = "MicroResultMessage/Order/@orderNumber";
		private const string TEST_VALUE2 =  "98765";
		private const string TEST_EXPRESSION_NODE = "MicroResultMessage/Order";
		/// <summary>
		/// The message has no attribute named empty, so this expression matches nothing.
		/// </summary>
		private const string TEST_EXPRESSION_EMPTY = "MicroResultMessage/@empty";
		private const string TEST_VALUE_EMPTY = "";
		private const string TEST_EXPRESSION_INVALID = "..this is invalid XPath expression";
		/// <summary>
		/// Selects the description attribute of each of the three Isolate elements, hence a
		/// TEST_MATCH_COUNT of 3.
		/// </summary>
		private const string TEST_EXPRESSION_MANY_MATCHES = "MicroResultMessage/Order/MicroResult/Isolates/Isolate/@description";
		private const long TEST_MATCH_COUNT =  3;
	
		private XmlDocument i_TestDocument;
		private XPathParser i_Parser;

		[SetUp]
		public void SetUpXPathParserTests()
		{
			// The document and parser are rebuilt for every test, so no test sees another's state.
			TestDocument = new XmlDocument();
			TestDocument.LoadXml(TEST_DOCUMENT_XML);
			Parser = new XPathParser(TestDocument);
		}

			[TearDown]
		public void TearDownXPathParserTests()
		{
			Parser = null;
			TestDocument = null;
		}

		[Test]
		public void TestValueAt()
		{
			// The expressions start at the root element name, and
			// MicroResultMessage/@accountNumber is expected to yield 123456.
			string result = Parser.ValueAt(TEST_EXPRESSION1);
			Assert.AreEqual(TEST_VALUE1, result);
		
			result = Parser.ValueAt(TEST_EXPRESSION2);
			Assert.AreEqual(TEST_VALUE2, result);
		
			result = Parser.ValueAt(TEST_EXPRESSION_EMPTY);
			Assert.AreEqual("", result);
		}

		[Test]
		public void TestValueAtForNodes()
		{
			string result = Parser.ValueAt(TEST_EXPRESSION_NODE);
			// Order contains only child elements and whitespace, and the expected empty string
			// shows that selecting an element gives no text.
			Assert.AreEqual("", result);
		}

		[Test]
		[ExpectedException(typeof(System.Xml.XPath.XPathException))]
		public void TestValueAtWithInvalidExpression()
		{
			// The XPathException from the invalid expression must reach the test as is, not
			// wrapped in another exception type.
			string result = Parser.ValueAt(TEST_EXPRESSION_INVALID);
		}
	
		[Test]
		public void TestValuesMatching()
		{
			ICollection result = Parser.ValuesMatching(TEST_EXPRESSION_MANY_MATCHES);
			Assert.AreEqual(TEST_MATCH_COUNT, result.Count);
		
			foreach(string s in result)
			{
				Assert.IsTrue(TEST_MATCHES.Contains(s), s);
			}
		}
	
		[Test]
		[ExpectedException(typeof(System.Xml.XPath.XPathException))]
		public void TestValuesMatchingWithInvalidExpression()
		{
			Parser.ValuesMatching(TEST_EXPRESSION_INVALID);
		}
		
		private XmlDocument TestDocument
		{
			set { i_TestDocument = value; }
			get { return i_TestDocument; }
		}

		private XPathParser Parser
		{
			set { i_Parser = value; }
			get { return i_Parser; }
		}
	}
}
