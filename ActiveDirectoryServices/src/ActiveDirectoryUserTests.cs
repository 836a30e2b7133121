/*
 * NUnit fixture that builds an ActiveDirectoryUser from a first and last name, stores four extra
 * values through its string indexer, and then checks them. One test reads the values back with
 * their types, and the other compares ToString output with a fixed XML string. Both tests are
 * marked Ignore, so they are skipped.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices;
using ActiveDirectoryServices;
using ActiveDirectoryServices.Exceptions;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	[TestFixture]
	public class ActiveDirectoryUserTests
	{
		#region Fields

		private const string FIRSTNAME = "Test";
		private const string LASTNAME = "User";
		private const string MIDDLEINITIAL = "E";
		/// <summary>
		/// DateTime.Parse reads this in the current culture, and TO_XML expects the value written
		/// as 4/1/1904 12:00:00 AM.
		/// </summary>
		private DateTime DATEOFBIRTH = DateTime.Parse("4/1/1904");
		private const int AGE = 21;
		private const string PROPERTY_NAME_MIDDLEINITIAL = "MiddleName";
		private const string PROPERTY_NAME_DATEOFBIRTH = "DateOfBirth";
		private const string PROPERTY_NAME_AGE = "Age";
		private const string PROPERTY_NAME_NULL_OBJECT = "NullObject";
		/// <summary>
		/// Expected output: unset attributes are empty, each indexer value is one Property element
		/// in the order it was set, and the null value appears as 'NULL'.
		/// </summary>
		private const string TO_XML = "<ActiveDirectoryUser DistinguishedName=\"\" ParentLocation=\"\" CommonName=\"\" SamAccountName=\"\" UPN=\"\" EmployeeID=\"\" FirstName=\"Test\" MiddleName=\"\" LastName=\"User\" DisplayName=\"\" Company=\"\" Department=\"\" JobTitle=\"\" ><Properties><Property MiddleName=\"E\" /><Property DateOfBirth=\"4/1/1904 12:00:00 AM\" /><Property Age=\"21\" /><Property NullObject=\"\'NULL\'\" /></Properties></ActiveDirectoryUser>";
		private ActiveDirectoryUser i_User;

		#endregion Fields

		#region SetUp

		[SetUp]
		public void SetUpActiveDirectoryUserTests()
		{
			// SetUp runs before each test, so every test gets a freshly built user.
			i_User = new ActiveDirectoryUser(FIRSTNAME, LASTNAME);
			i_User[PROPERTY_NAME_MIDDLEINITIAL] = MIDDLEINITIAL;
			i_User[PROPERTY_NAME_DATEOFBIRTH] = DATEOFBIRTH;
			i_User[PROPERTY_NAME_AGE] = AGE;
			// A null value is stored too, which is why TO_XML holds a NullObject entry.
			i_User[PROPERTY_NAME_NULL_OBJECT] = null;
		}

		[TearDown]
		public void TearDownActiveDirectoryUserTests()
		{
		}

		#endregion SetUp

		#region Tests

		[Test]
		[Ignore("Temp, server not responding")]
		public void TestProperties()
		{
			// Each cast must match the stored type; the boxed int only unboxes to int.
			string middleName = (string)i_User[PROPERTY_NAME_MIDDLEINITIAL];
			DateTime dateOfBirth = (DateTime) i_User[PROPERTY_NAME_DATEOFBIRTH];
			int age = (int) i_User[PROPERTY_NAME_AGE];
			Assert.AreEqual(middleName, "E");
			Assert.AreEqual(dateOfBirth, DATEOFBIRTH);
			Assert.AreEqual(age, AGE);
		}

		[Test]
		[Ignore("Temp, server not responding")]
		public void TestToString()
		{
			string actualXML = i_User.ToString();
			Assert.AreEqual(TO_XML, actualXML);
		}

		#endregion Tests
	}
}
