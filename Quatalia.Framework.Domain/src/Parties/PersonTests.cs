/*
 * Unit tests for Person's name handling, run against a fresh default person built from a first and
 * last name before each test. They check that both constructors fill FirstName, MiddleName and
 * LastName, and that CanonicalName gives "First Last" while Name gives "Last, First". They also
 * check that setting Name accepts either form, and how blank, whitespace-only or null parts
 * collapse. Storage of a Person is not exercised.
 */
using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// Testfixture for the Person class.
	/// NOTE: This test suite does not test Person storage.
	/// </summary>
	[TestFixture]
	public class PersonTests
	{
		private static byte[]	NEW_VERSION		=new byte[8];

		/// <summary>
		/// Default Person for tests to reference.
		/// </summary>
		private Person i_DefaultPerson;

		/// <summary>
		/// Container should always start empty.
		/// </summary>
		private const int EMPTY_LIST			=0;
		private const long NEW_OID			=0;
		private const long PERSON_ID			=123456;
		private const string CANONICAL_NAME	="Elise M'Lelland";
		private const string DISPLAY_NAME		="M'Lelland, Elise";
		private const string FIRST_NAME1	= "Elise";
		private const string FIRST_NAME2		="Iain";
		private const string LAST_NAME1			="M'Lelland";
		private const string LAST_NAME2		= "McClelland";
		private const string THREE_PART_NAME	="Mary Ann Baker";

		#region Test Setup and Teardown

		/// <summary>
		/// TestFixture	SetupPersonTest
		/// </summary>
		[SetUp]
		public void SetUpPersonTests()
		{
			// Rebuilt before every test because TestNameProperty changes the default person's
			// Name, and tests must not see each other's changes.
			DefaultPerson = new Person(FIRST_NAME1, LAST_NAME1);
		}
		
		/// <summary>
		/// TestFixture	TearDownPersonTests
		/// </summary>
		[TearDown]
		public void TearDownPersonTests()
		{
			DefaultPerson = null;
		}

		#endregion

		#region Tests

		/// <summary>
		/// Testing all constructors:
		///   Person(firstName, lastName)
		///   Person(person_id, fullName)
		/// </summary>
		[Test]
		public void TestConstructors()
		{
			Person rPerson = new Person(FIRST_NAME1, LAST_NAME1);
			// Both sides are cast to decimal so AreEqual compares numbers rather than boxed values
			// of possibly different types. A new person is expected to carry Oid 0.
			Assert.AreEqual((decimal)NEW_OID, (decimal)rPerson.Oid);
			Assert.AreEqual(FIRST_NAME1, rPerson.FirstName);
			Assert.AreEqual(LAST_NAME1, rPerson.LastName);
			
			// The id-and-full-name constructor is expected to split on spaces: "Mary Ann Baker"
			// gives first "Mary", middle "Ann" and last "Baker".
			Person rPerson3 = new Person(NEW_OID, THREE_PART_NAME);
			Assert.AreEqual("Mary", rPerson3.FirstName);
			Assert.AreEqual("Ann", rPerson3.MiddleName);
			Assert.AreEqual("Baker", rPerson3.LastName);
		}

		/// <summary>
		/// Testing all read Name properties.
		/// </summary>
		[Test]
		public void TestNameMethods()
		{
			// With first "Elise" and last "M'Lelland", CanonicalName is first, space, last, and
			// Name is last, comma, space, first. The apostrophe must pass through unchanged.
			Assert.AreEqual(CANONICAL_NAME, DefaultPerson.CanonicalName);
			Assert.AreEqual(DISPLAY_NAME, DefaultPerson.Name);
		}

		/// <summary>
		/// Testing all Name properties.
		/// </summary>
		[Test]
		public void TestNameProperty()
		{
			string			rSavedCanonicalName;

			rSavedCanonicalName	=CANONICAL_NAME;
			Assert.AreEqual(CANONICAL_NAME, DefaultPerson.CanonicalName);
			Assert.AreEqual(DISPLAY_NAME, DefaultPerson.Name);

			// Setting Name to the canonical form "Elise M'Lelland" must parse back into the same
			// first and last names, and Name must still read back in display form.
			DefaultPerson.Name = rSavedCanonicalName;
			Assert.AreEqual(FIRST_NAME1, DefaultPerson.FirstName);
			Assert.AreEqual(LAST_NAME1, DefaultPerson.LastName);
			Assert.AreEqual(rSavedCanonicalName, DefaultPerson.CanonicalName);
			Assert.AreEqual(DISPLAY_NAME, DefaultPerson.Name);

			// Setting the display form "M'Lelland, Elise" must give the same result, so the Name
			// setter has to recognise both word orders.
			DefaultPerson.Name = DISPLAY_NAME;
			Assert.AreEqual(FIRST_NAME1, DefaultPerson.FirstName);
			Assert.AreEqual(LAST_NAME1, DefaultPerson.LastName);
			Assert.AreEqual(rSavedCanonicalName, DefaultPerson.CanonicalName);
			Assert.AreEqual(DISPLAY_NAME, DefaultPerson.Name);
		}

		[Test]
		public void TestEmptyName()
		{
			// Whitespace-only, null and empty parts must all give an empty Name, with no stray
			// comma or space left over.
			Person rNamelessPerson = new Person(" "," ");
			Assert.AreEqual(string.Empty, rNamelessPerson.Name, "Name should be String.Empty if no first and last name");

			rNamelessPerson = new Person(null, null);
			Assert.AreEqual(string.Empty, rNamelessPerson.Name, "Name should be String.Empty if no first and last name");

			rNamelessPerson = new Person(string.Empty, string.Empty);
			Assert.AreEqual(string.Empty, rNamelessPerson.Name, "Name should be String.Empty if no first and last name");
		}

		[Test]
		public void TestNamePropertyWhenFirstNameNotEmpty()
		{
			// A first name with a blank, empty or null last name must give a Name equal to the
			// first name alone, without a trailing comma.
			Person rPerson = new Person("Joe"," ");
			Assert.AreEqual("Joe", rPerson.Name, "Name should be Joe w/o any pre/post comments");
			Assert.AreEqual("Joe", rPerson.FirstName, "First Name should be Joe w/o any pre/post comments");

			rPerson = new Person("Joe", string.Empty);
			Assert.AreEqual("Joe", rPerson.Name, "Name should be Joe w/o any pre/post comments");
			Assert.AreEqual("Joe", rPerson.FirstName, "First Name should be Joe w/o any pre/post comments");

			rPerson = new Person("Joe", null);
			Assert.AreEqual("Joe", rPerson.Name, "Name should be Joe w/o any pre/post comments");
			Assert.AreEqual("Joe", rPerson.FirstName, "First Name should be Joe w/o any pre/post comments");
		}

		[Test]
		public void TestNamePropertyWhenLastNameNotEmpty()
		{
			// When only the last name is given, FirstName is expected to report it as well, and
			// Name is just "Doe".
			Person rPerson = new Person("","Doe");
			Assert.AreEqual("Doe", rPerson.Name, "Name should be Doe w/o any pre/post comments");
			Assert.AreEqual("Doe", rPerson.FirstName, "FirstName should be Doe w/o any pre/post comments");

			rPerson = new Person(string.Empty,"Doe");
			Assert.AreEqual("Doe", rPerson.Name, "Name should be Doe w/o any pre/post comments");
			Assert.AreEqual("Doe", rPerson.FirstName, "FirstName should be Doe w/o any pre/post comments");

			rPerson = new Person(null,"Doe");
			Assert.AreEqual("Doe", rPerson.Name, "Name should be Doe w/o any pre/post comments");
			Assert.AreEqual("Doe", rPerson.FirstName, "FirstName should be Doe w/o any pre/post comments");
		}
		#endregion

		#region Convenience accessors

		/// <summary>
		/// Convenience accessor for the default Person.
		/// </summary>
		private Person DefaultPerson
		{
			// Gives tests one place to reach the per-test person held in i_DefaultPerson.
			get { return i_DefaultPerson; }
			set { i_DefaultPerson	=value; }
		}

		#endregion
	}
}
