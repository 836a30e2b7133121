/*
 * Exercises PropertyParser's two entry points: ValueOfProperty, which reads a property by name or
 * by a dotted path from an instance, and Assign, which writes a value through such a path. The
 * read tests fix that a null instance or null name yields null, while an unknown name at any path
 * segment throws CouldNotParsePropertyException. The write tests fix that null targets, unknown or
 * read-only properties and failed string conversion all surface as
 * CouldNotAssignPropertyException. They also fix that null or the string "NULL" clears a property,
 * leaving value-type properties at their default.
 */
using System;
using System.Collections;
using NUnit.Framework;
using Quatalia.Framework.Domain.Reflection;
using Quatalia.Framework.Domain.Reflection.Exceptions;

namespace Quatalia.Framework.Domain.Reflection
{
	/// <summary>
	/// Summary description for PropertyParserTests.
	/// </summary>
	[TestFixture]
	public class PropertyParserTests
	{
		/// <summary>
		/// Setup and teardown hold nothing; each test creates its own PropertyParser and target, so
		/// tests share no state.
		/// </summary>
		[SetUp]
		public void SetUpPropertyParserTests()
		{
			
		}

		[TearDown]
		public void TearDownPropertyParserTests()
		{
		
		}

		[Test]
		public void TestParsingSimpleProperty()
		{
			DateTime testInstance = DateTime.Today;
			PropertyParser parser = new PropertyParser();
			// DateTime.Today is midnight, so Hour is 0; the assertion compares that int with the
			// boxed object returned.
			object val = parser.ValueOfProperty("Hour", testInstance);
			Assert.AreEqual(testInstance.Hour, val);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotParsePropertyException))]
		public void TestParsingNonExistingProperty()
		{
			DateTime testInstance = DateTime.Today;
			PropertyParser parser = new PropertyParser();
			// The returned value is never read because the call is expected to throw.
			object val = parser.ValueOfProperty("Hour123", testInstance);
		}

		[Test]
		public void TestParsingCompositeProperty()
		{
			DictionaryEntry testInstance = new DictionaryEntry(DateTime.Today, DateTime.Today);		
			PropertyParser parser = new PropertyParser();
			// The dotted path is walked one segment at a time: Key returns the DateTime stored in
			// the entry, then Hour is read from it, giving 0.
			object val = parser.ValueOfProperty("Key.Hour", testInstance);
			Assert.AreEqual(DateTime.Today.Hour, val);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotParsePropertyException))]
		public void TestParsingCompositeNonExistingProperty1()
		{
			DictionaryEntry testInstance = new DictionaryEntry(DateTime.Today, DateTime.Today);
			PropertyParser parser = new PropertyParser();
			// Here the first segment, Key, resolves and the failure comes from the second segment.
			object val = parser.ValueOfProperty("Key.Hour123", testInstance);
		}

		[Test]
		[ExpectedException(typeof(CouldNotParsePropertyException))]
		public void TestParsingCompositeNonExistingProperty2()
		{
			DictionaryEntry testInstance = new DictionaryEntry(DateTime.Today, DateTime.Today);
			PropertyParser parser = new PropertyParser();
			// Here the failure comes from the first segment, so Hour is never reached.
			object val = parser.ValueOfProperty("Key1123.Hour", testInstance);
		}

		[Test]
		public void TestParsingWithNullInstance()
		{
			PropertyParser parser = new PropertyParser();
			// A null instance gives null instead of an exception, unlike Assign with a null
			// target.
			object val = parser.ValueOfProperty("Hour", null);
			Assert.IsNull(val);
		}

		[Test]
		public void TestParsingCompisitePropertyWithNullInstance()
		{
			PropertyParser parser = new PropertyParser();
			// Even with a multi-segment path, a null root yields null rather than an error.
			object val = parser.ValueOfProperty("Key.Hour", null);
			Assert.IsNull(val);
		}	
	
		[Test]
		public void TestParsingWithNullPropertyName()
		{
			DateTime testInstance = DateTime.Today;
			PropertyParser parser = new PropertyParser();
			// A null property name also gives null rather than throwing.
			object val = parser.ValueOfProperty(null, testInstance);
			Assert.IsNull(val);
		}
	
		[Test]
		public void TestParsingWithEmptyPropertyName()
		{
			DateTime testInstance = DateTime.Today;
			PropertyParser parser = new PropertyParser();
			object val = parser.ValueOfProperty(null, testInstance);
			Assert.IsNull(val);
		}

		//
		// ASSIGNMENT TESTS
		//
		[Test]
		public void TestAssigningSimpleProperty()
		{
			TestModel model = new TestModel();
			model.Name = String.Empty;
		
			PropertyParser parser = new PropertyParser();
			// The three assignments cover a string, a numeric and a DateTime property, each given
			// an object that needs no string conversion.
			parser.Assign("Name", "New Name", model);
			Assert.AreEqual("New Name", model.Name);
			
			parser.Assign("NumericValue", 1, model);
			Assert.AreEqual(1, model.NumericValue);

			parser.Assign("DateValue", DateTime.Today, model);
			Assert.AreEqual(DateTime.Today, model.DateValue);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWithNullTarget()
		{
			PropertyParser parser = new PropertyParser();
			// A null target fails with CouldNotAssignPropertyException, whereas ValueOfProperty
			// returns null for a null instance.
			parser.Assign("Name", "New Name", null);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWithNullPropertyName()
		{
			PropertyParser parser = new PropertyParser();
			// A null name fails even when the target is a non-null object.
			parser.Assign(null, "New Name", new object());
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWhenPropertyIsNotSupported()
		{
			TestModel model = new TestModel();
			PropertyParser parser = new PropertyParser();
			parser.Assign("Name123", "New Name", model);
		}

		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWhenPropertyIsReadOnly()
		{
			DateTime today = new DateTime();
			PropertyParser parser = new PropertyParser();
			// Hour exists on DateTime but has no setter, so the failure comes from writing, not
			// from lookup.
			parser.Assign("Hour", 10, today);
		}

		[Test]
		public void TestAssigningSimplePropertyWithNullValue()
		{
			TestModel model = new TestModel();
			model.Name = String.Empty;
		
			PropertyParser parser = new PropertyParser();
			// Null passed to a property that can hold null is stored as null.
			parser.Assign("Name", null, model);
			Assert.IsNull(model.Name);
		}
	
		[Test]
		public void TestAssigningSimplePropertyWithNullStringValue()
		{
			TestModel model = new TestModel();
			model.Name = String.Empty;
		
			PropertyParser parser = new PropertyParser();
			// The literal string "NULL" is treated like a null value rather than stored as text.
			parser.Assign("Name", "NULL", model);
			Assert.IsNull(model.Name);
		}
	
		[Test]
		public void TestAssigningSimplePropertyWhenNullIsNotAccepted()
		{
			TestModel model = new TestModel();
		
			model.NumericValue = 1;
			model.DateValue = DateTime.Today;
		
			PropertyParser parser = new PropertyParser();
			// Null on properties that cannot hold null yields their defaults: 0 for NumericValue
			// and DateTime.MinValue for DateValue.
			parser.Assign("NumericValue", null, model);
			Assert.AreEqual(0, model.NumericValue);

			parser.Assign("DateValue", null, model);
			Assert.AreEqual(DateTime.MinValue, model.DateValue);
		}

		[Test]
		public void TestAssigningSimplePropertyWhenConversionIsNeeded()
		{
			TestModel model = new TestModel();
		
			PropertyParser parser = new PropertyParser();
			// A string value is converted to the property's type: "1" becomes 1 and "2004/01/01"
			// becomes 1 January 2004.
			parser.Assign("NumericValue", "1", model);
			Assert.AreEqual(1, model.NumericValue);

			parser.Assign("DateValue", "2004/01/01", model);
			Assert.AreEqual(new DateTime(2004, 1, 1), model.DateValue);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWhenConversionFails()
		{
			TestModel model = new TestModel();
		
			PropertyParser parser = new PropertyParser();
			// "aaa" cannot be converted to a number, and the conversion failure surfaces as
			// CouldNotAssignPropertyException.
			parser.Assign("NumericValue", "aaa", model);
		}

		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningSimplePropertyWhenConversionIsNeededButParseMethodIsNotFound()
		{
			TestModel model = new TestModel();
		
			PropertyParser parser = new PropertyParser();
			// Per the test name, a string assigned to Child fails because no parse method is found
			// for Child's type.
			parser.Assign("Child", "aaa", model);
		}

		[Test]
		public void TestAssigningCompositeProperty()
		{
			TestModel model = new TestModel();
			model.Child.Name = String.Empty;
		
			PropertyParser parser = new PropertyParser();
			// Assign reads Child first, then sets Name on the object it returns, so the change is
			// visible through model.Child.
			parser.Assign("Child.Name", "New Name", model);
			Assert.AreEqual("New Name", model.Child.Name);
		}

		[Test]
		public void TestAssigningCompositePropertyWhenConversionIsNeeded()
		{
			TestModel model = new TestModel();
			model.Child.NumericValue = 0;
		
			PropertyParser parser = new PropertyParser();
			// String conversion also applies at the last segment of a dotted path.
			parser.Assign("Child.NumericValue", "1", model);
			Assert.AreEqual(1, model.Child.NumericValue);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningCompositePropertyWhenConversionFails()
		{
			TestModel model = new TestModel();
			model.Child.NumericValue = 0;
		
			PropertyParser parser = new PropertyParser();
			parser.Assign("Child.NumericValue", "aaa", model);
		}
	
		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningCompositePropertyWithNullInitialTarget()
		{
			TestModel model = null;
		
			PropertyParser parser = new PropertyParser();
			// A null root fails for a dotted path as well as for a simple name.
			parser.Assign("Child.Name", "New Name", model);
		}

		[Test]
		[ExpectedException(typeof(CouldNotAssignPropertyException))]
		public void TestAssigningCompositePropertyWithNullIntermediateTarget()
		{
			TestModel model = new TestModel();
			model.Child = null;
		
			PropertyParser parser = new PropertyParser();
			// A null value at an intermediate segment (Child) also fails with
			// CouldNotAssignPropertyException.
			parser.Assign("Child.Name", "New Name", model);
		}
	}
}
