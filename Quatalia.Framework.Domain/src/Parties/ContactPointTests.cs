/*
 * Tests ContactPoint: a new instance starts with the persistence defaults and the "Other" type,
 * and its Address, Phone and keyed contact URIs throw ContactURINotFoundException until a value is
 * stored. The same keyed store is also read back through GetEnumerator and emptied by
 * ClearContactURIs. Each test builds its own ContactPoint but shares the static sample values
 * below, so no test depends on another's state.
 */
namespace Quatalia.Framework.Domain.Parties;

using System;
using System.Collections;
using NUnit.Framework;

using Quatalia.Framework.Persistence;
using Quatalia.Framework.Domain.Parties.Exceptions;

/// <summary>
/// Test fixture for the ContactPoint class.
/// </summary>
[TestFixture()]
public class ContactPointTests
{
	/// <summary>
	/// Shared sample values, created once for the fixture and stored into several ContactPoint
	/// instances.
	/// </summary>
	private static Address TEST_ADDRESS = new Address ("Line1", "Line2", "City", "TX", "23423", "USA");
	private static PhoneNumber TEST_PHONE = new PhoneNumber("1111111111");
	private static EMailAddress TEST_EMAIL_ADDRESS = new EMailAddress("john_smith@abc.net");
	private static Email TEST_EMAIL = new Email("test@test.com");
	/// <summary>
	/// Key under which the nested Email value is stored and looked up through the generic URI
	/// methods.
	/// </summary>
	private static string EMAIL_KEY = "Email";

	/// <summary>
	/// Constructor
	/// </summary>
	public ContactPointTests()
	{
	}

	/// <summary>
	/// Test the constructor.
	/// </summary>
	[Test()]
	public void TestConstructors()
	{
		// The parameterless constructor is expected to fall back to the "Other" type and the
		// persistence layer's new-object id and version.
		ContactPoint test = new ContactPoint();
		Assert.AreEqual(PersistentModel.NEW_OID, test.Oid, "Default type incorrect");
		Assert.AreEqual(PersistentModel.NEW_VERSION, test.Version, "Default type incorrect");
		Assert.AreEqual(TypeOfContactPoint.With("Other"), test.Type, "Default type incorrect");

		test = new ContactPoint(TypeOfContactPoint.With("Home"));
		Assert.AreEqual(PersistentModel.NEW_OID, test.Oid, "Default type incorrect");
		Assert.AreEqual(PersistentModel.NEW_VERSION, test.Version, "Default type incorrect");
		Assert.AreEqual(TypeOfContactPoint.With("Home"), test.Type, "Type not as excepected");
	}

	[Test()]
	public void TestAddress()
	{
		bool exceptionThrown = false;
		ContactPoint contactPoint = new ContactPoint(TypeOfContactPoint.With("Other"));
		// Starts as null so the IsNull check below can confirm that the failed getter never
		// assigned anything.
		Address temp = null;
		try
		{
			temp = contactPoint.Address;
		}
		catch(ContactURINotFoundException e)
		{
			// Only the fact that the exception was caught matters here; the ToString result is
			// discarded.
			e.ToString();
			exceptionThrown = true;
		}
		Assert.AreEqual(true, exceptionThrown, "Exception not thrown");
		Assert.IsNull(temp, "Address not null");

		contactPoint.Address = TEST_ADDRESS;
		// After a store the getter returns a value equal to the one passed in.
		Assert.AreEqual(TEST_ADDRESS, contactPoint.Address, "Instance of Address not equal");
	}

	[Test()]
	public void TestPhoneNumber()
	{
		bool exceptionThrown = false;
		ContactPoint contactPoint = new ContactPoint(TypeOfContactPoint.With("Other"));
		PhoneNumber temp = null;
		try
		{
			temp = contactPoint.Phone;
		}
		catch(ContactURINotFoundException e)
		{
			e.ToString();
			exceptionThrown = true;
		}
		Assert.AreEqual(true, exceptionThrown, "Exception not thrown");
		Assert.IsNull(temp, "Phone not null");

		contactPoint.Phone = TEST_PHONE;
		Assert.AreEqual(TEST_PHONE, contactPoint.Phone, "Instance of Phone not equal");
	}

	[Test()]
	public void TestURIManagement()
	{
		bool exceptionThrown = false;
		ContactPoint contactPoint = new ContactPoint(TypeOfContactPoint.With("Other"));
		Email temp = null;
		try
		{
			// The cast only runs if a value comes back; with nothing stored under the key, the
			// lookup throws first.
			temp = (Email)contactPoint.GetContactURI(EMAIL_KEY);
		}
		catch(ContactURINotFoundException e)
		{
			exceptionThrown = true;
			e.ToString();
		}
		Assert.AreEqual(true, exceptionThrown, "Exception not thrown");
		Assert.IsNull(temp, "Email not null");

		contactPoint.AddContactURI(EMAIL_KEY, TEST_EMAIL);
		Email another = (Email)contactPoint.GetContactURI(EMAIL_KEY);
		// Email does not override Equals, so this check passes only if the very same instance is
		// returned.
		Assert.AreEqual(TEST_EMAIL, another, "Incorrect object instance");

		// After removal the key must behave as if it had never been added, throwing again on
		// lookup.
		contactPoint.RemoveContactURI(EMAIL_KEY);
		exceptionThrown = false;
		try
		{
			temp = (Email)contactPoint.GetContactURI(EMAIL_KEY);
		}
		catch(ContactURINotFoundException e)
		{
			e.ToString();
			exceptionThrown = true;
		}
		Assert.AreEqual(true, exceptionThrown, "Exception not thrown");
		Assert.IsNull(temp, "Email not null");
	}

	[Test()]
	public void TestCollectionFunctionality()
	{
		int count = 0;
		ContactPoint contactPoint = new ContactPoint();
		contactPoint.Address = TEST_ADDRESS;
		contactPoint.Phone = TEST_PHONE;
		contactPoint.EMailAddress = TEST_EMAIL_ADDRESS;
		
		IDictionaryEnumerator cpw = contactPoint.GetEnumerator();
		while(cpw.MoveNext())
		{
			count ++;
		}
		// The test expects each of the three setters to add one entry to what GetEnumerator walks,
		// giving a count of 3.
		Assert.AreEqual(3, count, "Item count incorrect");

		contactPoint.ClearContactURIs();
		// A fresh enumerator is taken because the earlier one has already reached the end.
		cpw = contactPoint.GetEnumerator();
		count = 0;
		while(cpw.MoveNext())
		{
			count ++;
		}
		Assert.AreEqual(0, count, "Items not cleared");
	}

	/// <summary>
	/// Plain holder with no Equals override, used as an arbitrary URI value for the keyed add, get
	/// and remove calls.
	/// </summary>
	public class Email
	{
		private string i_Address = "";
		public Email(string address)
		{this.Address = address;}
		public string Address
		{
			get{return i_Address;}
			set{i_Address = value;}
		}
	}
}
