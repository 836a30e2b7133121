/*
 * Tests User through NUnit, covering construction and name handling, facility-scoped role
 * relationships, permission checks, and credentials kept per application and facility. Each test
 * builds its own User, and SetUp and TearDown do nothing, so no state carries between tests.
 * TestRole, TestFacility and AnotherFacility return new objects on every read, so assertions such
 * as RolesFor(TestFacility) or list.Contains(TestFacility) pass only because User matches roles
 * and facilities by value rather than by reference. The test role carries two privileges, which is
 * where every expected privilege count of two comes from.
 */
using System;
using System.Collections;
using NUnit.Framework;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Security {

	/// <summary>Unit tests for the User class.</summary>
	[TestFixture]
	public class UserTests {

		#region Private Constants

		private const string TEST_FIRST_NAME = "John";
		private const string TEST_LAST_NAME = "Doe";
		/// <summary>
		/// Canonical form is first name, a space, then last name; the test expects
		/// User.CanonicalName to build it this way.
		/// </summary>
		private const string TEST_CANONICAL_NAME = TEST_FIRST_NAME + " " + TEST_LAST_NAME;
		/// <summary>
		/// Full form is last name, a comma and a space, then first name; the test expects User.Name
		/// to read back in this form.
		/// </summary>
		private const string TEST_FULL_NAME = TEST_LAST_NAME + ", " + TEST_FIRST_NAME;
		/// <summary>
		/// The test expects this value to serve as both EmployeeID and Oid.
		/// </summary>
		private const long TEST_EMPLOYEE_ID = 12345;
		/// <summary>
		/// A newly constructed user is expected to report an empty UPN.
		/// </summary>
		private const string DEFAULT_UPN = "";
		private const string TEST_UPN = "John.Doe";
		/// <summary>
		/// AuthenticationType is expected to be this value without any setup, since no test sets
		/// it.
		/// </summary>
		private const string DEFAULT_AUTHENTICATION_TYPE = "Custom";
		private const string APP1 = "Application1";
		private const string APP2 = "Application2";
		private const string APP3 = "Application3";
		private const string APP1_CDF_USER_NAME = "App1.CDF.User";
		private const string APP1_DEL_USER_NAME = "App1.DEL.User";
		private const string APP2_CDF_USER_NAME = "App2.CDF.User";
		private const string APP2_BMC_USER_NAME = "App2.BMC.User";

		#endregion

		#region Private Properties

		/// <summary>
		/// Built anew on every read: View on UserTests plus Denied on object, so Privileges().Count
		/// is 2 and IsInRole checks against the name "Role".
		/// </summary>
		private Role TestRole {
			get {
				Role role = new Role("Role");
				role.AddPrivilege(new Privilege(Privilege.Actions.View, typeof(UserTests)));
				role.AddPrivilege(new Privilege(Privilege.Actions.Denied, typeof(object)));
				return role;
			}
		}
		/// <summary>
		/// A new instance on each read, so comparisons against it rely on value equality inside
		/// User.
		/// </summary>
		private Facility TestFacility {
			get {
				return new Facility("BMC", "Sample Health Facility");
			}
		}
		/// <summary>
		/// A second facility with a different code, used to check that facility-scoped queries
		/// exclude it.
		/// </summary>
		private Facility AnotherFacility {
			get {
				return new Facility("CDF", "CFD");
			}
		}

		#endregion

		#region SetUp and TearDown

		/// <summary>SetUp method for this test suite.</summary>
		[SetUp]
		public void SetUpUserTests() {
			// Do nothing for now.
		}

		/// <summary>TearDown method for this test suite.</summary>
		[TearDown]
		public void TearDownUserTests() {
			// Do nothing for now.
		}

		#endregion

		#region Constructor tests

		/// <summary>Test construction and corresponding states of the various properties.</summary>
		[Test]
		public void TestConstructionAndProperties() {
			User user = new User(TEST_EMPLOYEE_ID, TEST_FIRST_NAME, TEST_LAST_NAME);
			Assert.AreEqual(TEST_EMPLOYEE_ID, user.EmployeeID, "Wrong Employee ID");
			Assert.AreEqual(TEST_FIRST_NAME, user.FirstName, "Wrong First Name"); 
			Assert.AreEqual(TEST_LAST_NAME, user.LastName, "Wrong Last Name"); 
			Assert.AreEqual(TEST_FULL_NAME, user.Name, "Wrong Full Name"); 
			Assert.AreEqual(TEST_CANONICAL_NAME, user.CanonicalName, "Wrong Canonical Name"); 
			// The Oid is expected to mirror the employee ID passed to the constructor.
			Assert.AreEqual(TEST_EMPLOYEE_ID, user.Oid, "Wrong OID"); 
			// A new user is expected to start at NEW_VERSION and with an empty GUID, not null.
			Assert.AreEqual(PersistentModel.NEW_VERSION, user.Version, "Wrong Timestamp"); 
			Assert.AreEqual(string.Empty, user.GUID, "Wrong GUID"); 
			Assert.AreEqual(DEFAULT_UPN, user.UPN, " Wrong UPN");
			user.UPN = TEST_UPN;
			Assert.AreEqual(TEST_UPN, user.UPN, " Wrong UPN");

			// Do it again with a default employee id.
			user.EmployeeID = PersistentModel.NEW_OID;
			// Setting EmployeeID must move Oid with it, so the two stay the same value.
			Assert.AreEqual(PersistentModel.NEW_OID, user.EmployeeID, "Wrong Employee ID");
			Assert.AreEqual(PersistentModel.NEW_OID, user.Oid, "Wrong OID");

			// Check splitting the name.
			user.Name = string.Empty;
			// Assigning an empty Name clears both parts; Name and CanonicalName are trimmed before
			// comparing because the separator (", " or " ") may be left behind.
			Assert.AreEqual(string.Empty, user.FirstName, "Wrong First Name");
			Assert.AreEqual(string.Empty, user.LastName, "Wrong Last Name");
			Assert.AreEqual(string.Empty, user.Name.Trim(), "Wrong Full Name");
			Assert.AreEqual(string.Empty, user.CanonicalName.Trim(), "Wrong Canonical Name");
			// A "First Last" value is split at the space, so FirstName and LastName come back
			// separately and Name reads back in "Last, First" form.
			user.Name = TEST_CANONICAL_NAME;
			Assert.AreEqual(TEST_FIRST_NAME, user.FirstName, "Wrong First Name");
			Assert.AreEqual(TEST_LAST_NAME, user.LastName, "Wrong Last Name");
			Assert.AreEqual(TEST_FULL_NAME, user.Name, "Wrong Full Name");
			Assert.AreEqual(TEST_CANONICAL_NAME, user.CanonicalName, "Wrong Canonical Name");

			// Do it again with the names first. (Use the whole empty string thing for test coverage)
			user.Name = string.Empty;
			// The "Last, First" form is also accepted and gives the same parts, so the Name setter
			// parses both orders.
			user.Name = TEST_FULL_NAME;
			Assert.AreEqual(TEST_FIRST_NAME, user.FirstName, "Wrong First Name");
			Assert.AreEqual(TEST_LAST_NAME, user.LastName, "Wrong Last Name");
			Assert.AreEqual(TEST_FULL_NAME, user.Name, "Wrong Full Name");
			Assert.AreEqual(TEST_CANONICAL_NAME, user.CanonicalName, "Wrong Canonical Name");

			// Test the GUID.
			Guid guid = Guid.NewGuid();
			// GUID is held as a string and round-trips unchanged.
			user.GUID = guid.ToString();
			Assert.AreEqual(guid.ToString(), user.GUID, "Wrong GUID");

			// Test the IIdentity.
			Assert.AreEqual(user, user.Identity);
			// Identity must be the same object as the user, so User is its own IIdentity;
			// IsAuthenticated is expected to be true for a user with nothing else set.
			Assert.AreSame(user, user.Identity);
			Assert.AreEqual(DEFAULT_AUTHENTICATION_TYPE, user.AuthenticationType);
			Assert.IsTrue(user.IsAuthenticated);
		}

		#endregion

		#region Role tests

		/// <summary>Test adding roles directly.</summary>
		[Test]
		public void TestAddingRoles() {
			User user = new User();
			user.AddRelationship(new RoleRelationship(user, TestRole, TestFacility));
			// One relationship gives one role and its two privileges overall and for TestFacility,
			// while the facility with no relationship gets zero of each.
			Assert.AreEqual(1, user.Roles().Count);
			Assert.AreEqual(2, user.Privileges().Count);
			Assert.AreEqual(1, user.RolesFor(TestFacility).Count);
			Assert.AreEqual(2, user.PrivilegesFor(TestFacility).Count);
			Assert.AreEqual(0, user.RolesFor(AnotherFacility).Count);
			Assert.AreEqual(0, user.PrivilegesFor(AnotherFacility).Count);
		}

		/// <summary>Test adding the same role for multiple facilitiies.</summary>
		[Test]
		public void TestAddingSameRoleForMultipleFacilities() {
			User user = new User();
			user.AddRelationship(new RoleRelationship(user, TestRole, TestFacility));
			Assert.AreEqual(1, user.Roles().Count);
			user.AddRelationship(new RoleRelationship(user, TestRole, AnotherFacility));
			// Adding the same role for a second facility leaves Roles() at 1, so duplicates are
			// collapsed there, while each facility still reports that role and both privileges.
			Assert.AreEqual(1, user.Roles().Count);
			Assert.AreEqual(1, user.RolesFor(TestFacility).Count);
			Assert.AreEqual(2, user.PrivilegesFor(TestFacility).Count);
			Assert.AreEqual(1, user.RolesFor(AnotherFacility).Count);
			Assert.AreEqual(2, user.PrivilegesFor(AnotherFacility).Count);
		}

		#endregion

		#region Permission tests

		/// <summary>Test the permission checks for relationships, the roles and the privileges.</summary>
		[Test]
		public void TestPermissions() {
			User user = new User();
			user.AddRelationship(new RoleRelationship(user, TestRole, TestFacility));

			// Test the relationship check.
			Assert.IsTrue(user.HasRelationshipWith(TestFacility));
			// A relationship exists only for the facility it was added with.
			Assert.IsFalse(user.HasRelationshipWith(AnotherFacility));

			// Test the "IsInRole" method.
			Assert.IsTrue(user.IsInRole(TestRole.Name));
			// Role lookup is by name; an unknown name gives false, not an error.
			Assert.IsFalse(user.IsInRole("Another Role"));

			// Test the "has permission" methods.
			Assert.IsTrue(user.HasPermissionTo(new Privilege(Privilege.Actions.View, typeof(UserTests))));
			// The role holds Denied on object, yet View on object is false: a privilege matches
			// only when both action and type agree.
			Assert.IsFalse(user.HasPermissionTo(new Privilege(Privilege.Actions.View, typeof(object))));
			// The overload taking action and type separately must give the same answers as the one
			// taking a Privilege.
			Assert.IsTrue(user.HasPermissionTo(Privilege.Actions.View, typeof(UserTests)));
			Assert.IsFalse(user.HasPermissionTo(Privilege.Actions.View, typeof(object)));

			Assert.IsTrue(user.HasPermissionTo(new Privilege(Privilege.Actions.View, typeof(UserTests)), TestFacility));
			// Facility-scoped checks are true only where the user has a relationship: View on
			// UserTests is granted at TestFacility but not at AnotherFacility.
			Assert.IsFalse(user.HasPermissionTo(new Privilege(Privilege.Actions.View, typeof(UserTests)), AnotherFacility));
			Assert.IsFalse(user.HasPermissionTo(new Privilege(Privilege.Actions.View, typeof(object)), TestFacility));
			Assert.IsTrue(user.HasPermissionTo(Privilege.Actions.View, typeof(UserTests), TestFacility));
			Assert.IsFalse(user.HasPermissionTo(Privilege.Actions.View, typeof(UserTests), AnotherFacility));
			Assert.IsFalse(user.HasPermissionTo(Privilege.Actions.View, typeof(object), TestFacility));
		}

		/// <summary>Test the retrieval of facilities for a specific role for a user.</summary>
		[Test]
		public void TestFacilitiesForRole() {
			User user = new User();
			user.AddRelationship(new RoleRelationship(user, TestRole, TestFacility));
			// Returns the facilities where the user holds the named role; an unknown role gives an
			// empty list.
			ArrayList list = user.FacilitiesForRole(TestRole.Name);
			Assert.AreEqual(1, list.Count);
			Assert.IsTrue(list.Contains(TestFacility));
			list = user.FacilitiesForRole("Another Role");
			Assert.AreEqual(0, list.Count);
		}

		/// <summary>Test the retrieval of facilities for a specific role for a user.</summary>
		[Test]
		public void TestFacilitiesForRoleWithNoRoles() {
			User user = new User();
			// With no relationships, an empty list is expected rather than null.
			ArrayList list = user.FacilitiesForRole(TestRole.Name);
			Assert.AreEqual(0, list.Count);
			list = user.FacilitiesForRole("Another Role");
			Assert.AreEqual(0, list.Count);
		}

		/// <summary>Test the retriecal of facilities for a specific permissions.</summary>
		[Test]
		public void TestFacilitiesForPermission() {
			User user = new User();
			user.AddRelationship(new RoleRelationship(user, TestRole, TestFacility));
			user.AddRelationship(new RoleRelationship(user, TestRole, AnotherFacility));
			ArrayList list = user.FacilitiesForPermission(Privilege.Actions.View, typeof(UserTests));
			// The same role at two facilities means both facilities are returned for a privilege
			// the role carries.
			Assert.AreEqual(2, list.Count);
			Assert.IsTrue(list.Contains(TestFacility));
			Assert.IsTrue(list.Contains(AnotherFacility));
			// Denied is looked up like any other action here, so both facilities are listed for
			// Denied on object.
			list = user.FacilitiesForPermission(Privilege.Actions.Denied, typeof(object));
			Assert.AreEqual(2, list.Count);
			Assert.IsTrue(list.Contains(TestFacility));
			Assert.IsTrue(list.Contains(AnotherFacility));
			// Edit on object is in no role, so the list is empty.
			list = user.FacilitiesForPermission(Privilege.Actions.Edit, typeof(object));
			Assert.AreEqual(0, list.Count);
		}

		/// <summary>Test the retriecal of facilities for a specific permissions.</summary>
		[Test]
		public void TestFacilitiesForPermissionNoPermissions() {
			User user = new User();
			// A user without relationships gets empty lists for every action, including Denied.
			ArrayList list = user.FacilitiesForPermission(Privilege.Actions.View, typeof(UserTests));
			Assert.AreEqual(0, list.Count);
			list = user.FacilitiesForPermission(Privilege.Actions.Denied, typeof(object));
			Assert.AreEqual(0, list.Count);
			list = user.FacilitiesForPermission(Privilege.Actions.Edit, typeof(object));
			Assert.AreEqual(0, list.Count);
		}

		#endregion

		#region Credential tests

		/// <summary>Test the basic functionality for credentials.</summary>
		[Test]
		public void TestAddingAndRemovingCrenentials() {
			User user = new User();

			// Add some credentials.
			user.AddCredentials(APP1, new Credentials(APP1_CDF_USER_NAME, APP1_CDF_USER_NAME), new Facility("CDF", "CDF"));
			user.AddCredentials(APP1, new Credentials(APP1_DEL_USER_NAME, APP1_DEL_USER_NAME), new Facility("DEL", "DEL"));
			user.AddCredentials(APP2, new Credentials(APP2_CDF_USER_NAME, APP2_CDF_USER_NAME), new Facility("CDF", "CDF"));
			user.AddCredentials(APP2, new Credentials(APP2_BMC_USER_NAME, APP2_BMC_USER_NAME), new Facility("BMC", "BMC"));

			// Test for added credentials.
			Assert.AreEqual(APP1_CDF_USER_NAME, user.CredentialsFor(APP1, new Facility("cdf", "cdf")).UserName);
			Assert.AreEqual(APP1_DEL_USER_NAME, user.CredentialsFor(APP1, new Facility("del", "del")).UserName);
			// An unknown facility or application returns null and does not throw.
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("xyz", "xyz"))); // Null, but no error.
			Assert.IsNull(user.CredentialsFor(APP3, new Facility("cdf", "cdf"))); // Null, but no error.
			Assert.AreEqual(APP2_CDF_USER_NAME, user.CredentialsFor(APP2, new Facility("cdf", "cdf")).UserName);
			Assert.AreEqual(APP2_BMC_USER_NAME, user.CredentialsFor(APP2, new Facility("bmc", "bmc")).UserName);
			Assert.IsNull(user.CredentialsFor(APP2, new Facility("xyz", "xyz"))); // Null, but no error.
			Assert.IsNull(user.CredentialsFor(APP3, new Facility("cdf", "cdf"))); // Null, but no error.

			// Remove one at a time and check for null.
			user.RemoveCredentials(APP1, new Facility("cdf", "cdf"));
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("cdf", "cdf")));
			// Removing a pair that was never added (APP1 with bmc) is expected to pass without
			// error.
			user.RemoveCredentials(APP1, new Facility("bmc", "bmc"));
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("bmc", "bmc")));
			user.RemoveCredentials(APP1, new Facility("del", "del"));
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("del", "del")));

			// Test clearing all credentials.
			user.ClearCredentials();
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("cdf", "cdf")));
			Assert.IsNull(user.CredentialsFor(APP1, new Facility("del", "del")));
			Assert.IsNull(user.CredentialsFor(APP2, new Facility("cdf", "cdf")));
			Assert.IsNull(user.CredentialsFor(APP2, new Facility("bmc", "bmc")));
		}

		/// <summary>Test using null for credentials.</summary>
		[Test]
		public void TestCredentialsWithNull() {
			// Default-constructed credentials, used to probe the null handling.
			Credentials guestCredentials = new Credentials();
			User user = new User();

			// Test adding null credentials.
			Assert.IsNull(user.AddCredentials(null, guestCredentials, null));
			// A null facility is accepted without throwing.
			user.AddCredentials(APP1, guestCredentials, null);
			
			// Test retrieving creditials with null.
			Assert.IsNull(user.CredentialsFor(APP1, null)); // Null, but no error.
		}

		/// <summary>Test the retrieval of credentials count for an application.</summary>
		[Test]
		public void TestCredentialsCount() {
			User user = new User();

			// Add some credentials.
			user.AddCredentials(APP1, new Credentials(APP1_CDF_USER_NAME, APP1_CDF_USER_NAME), new Facility("CDF", "CDF"));
			user.AddCredentials(APP1, new Credentials(APP1_DEL_USER_NAME, APP1_DEL_USER_NAME), new Facility("DEL", "DEL"));
			user.AddCredentials(APP2, new Credentials(APP2_CDF_USER_NAME, APP2_CDF_USER_NAME), new Facility("CDF", "CDF"));
			user.AddCredentials(APP2, new Credentials(APP2_BMC_USER_NAME, APP2_BMC_USER_NAME), new Facility("BMC", "BMC"));

			// Test the values.
			Assert.AreEqual(2, user.CredentialsFor(APP1).Count);
			Assert.AreEqual(2, user.CredentialsFor(APP2).Count);
			Assert.AreEqual(0, user.CredentialsFor(APP3).Count);
		}

		#endregion
	}
}
