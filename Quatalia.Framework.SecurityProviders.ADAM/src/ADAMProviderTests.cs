/*
 * Integration tests for ADAMProvider: each test gets a fresh provider, calls one of its
 * configuration, authentication, logout, role or user lookup methods, and checks either the thrown
 * SecurityException or the XML string it returns. Valid Application objects come from
 * CreateTestApplication, which reads name, access key and GUID from ApplicationConfiguration;
 * negative tests then blank or replace one of those fields. The Verify helpers parse the returned
 * XML with XPathParser and assert on the nodes that the XPath constants select. Expected results
 * such as role counts and role names depend on the data held by the directory the configured
 * service reaches, not on anything set up here.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

using NUnit.Framework;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Security.Exceptions;
using Quatalia.Framework.Domain.Xml;

using Quatalia.Framework.SecurityProviders.ADAMSecurityService;

namespace Quatalia.Framework.SecurityProviders
{
	/// <summary>
	/// Class with unit tests for the IUserManagementProvider and IRoleManagementProvider methods for
	/// the ADAM Security Provider.
	/// </summary>
	[TestFixture]
	public class ADAMProviderTests
	{
		#region Constants

		/// <summary>
		/// Account names, password and application setting keys used by the tests; the _NOT_FOUND,
		/// _INVALID and _UNKNOWN values are meant not to match any entry in the directory data.
		/// </summary>
		private const string ADAM_USER_UPN = "ICCCM.USER11";
		private const string ADAM_USER_NOT_FOUND = "XYZ.UserNotFound";
		private const string ADAM_INVALID_PASSWORD = "xyz";
		private const string ADAM_USER_PWD = "Password1";
		private const string ADAM_USER_FIRST_NAME = "ICCCM";
		private const string ADAM_USER_LAST_NAME = "User12";
		/// <summary>
		/// These three are keys into ApplicationConfiguration.Settings, read by
		/// CreateTestApplication, not the values sent to the service.
		/// </summary>
		private const string ADAM_ACCESS_KEY = "ADAMAccessKey";
		private const string ADAM_APPLICATION_GUID = "ADAMApplicationGUID";
		private const string ADAM_UNKNOWN_APPLICAION = "XYZApplicationUnknown";
		private const string ADAM_ROLE = "PSCAdmins";
		private const string ADAM_FACILITY = "BMC";
		private const string ADAM_UNKNOWN_ROLE = "XYZUnknownRole";
		private const string ADAM_UNKNOWN_FACILITY = "Invalid HSP";
		private const string ADAM_APP_NAME = "ADAMApplicationName";

		/// <summary>
		/// Only used to satisfy the User constructor in the logout tests.
		/// </summary>
		private const long EMPLOYEE_ID = 195464;
		private const string EXPRESSION_ADAM_APPLICATIONS = "descendant-or-self::Application";
		/// <summary>
		/// Expressions containing {0} are filled with string.Format, so a name containing a single
		/// quote would break the XPath literal.
		/// </summary>
		private const string EXPRESSION_ADAM_APPLICATION_NAME = "descendant-or-self::Application[@Name='{0}']/@Name";
		private const string EXPRESSION_ADAM_ROLE = "descendant-or-self::Roles/Role/@Name";
		private const string EXPRESSION_ADAM_ROLE_WITH_NAME = "descendant-or-self::Roles/Role[@Name='{0}']/@Name";
		/// <summary>
		/// XPath string comparison is case-sensitive, so the attribute must read exactly
		/// Boolean.TrueString or Boolean.FalseString, which are "True" and "False".
		/// </summary>
		private const string EXPRESSION_USER_AUTHENTICATION = "descendant-or-self::User[@IsAuthenticated='{0}']/@IsAuthenticated";
		private const string EXPRESSION_USERS = "descendant-or-self::Users/User";
		private const string INVALID_ROLES_DOCUMENT = "<Result Value=\"false\" ErrType=\"LogicalError\" ErrMsg=\"Invalid AccessKey/CallingAppGuid combination.\" ></Result>";
		/// <summary>
		/// Matched case-insensitively against SecurityException messages; Regex.IsMatch succeeds if
		/// the pattern is found anywhere in the message.
		/// </summary>
		private const string PATTERN_USER_NOT_FOUND_IN_AD = ".*User not found*";

		#endregion

		/// <summary>
		/// Setup the ADAM Security Provider unit tests.
		/// </summary>
		[SetUp]
		public void SetUpADAMProviderTests()
		{
			// NUnit runs this before every test, so no test sees provider state left by another.
			Provider = new ADAMProvider();
		}

		/// <summary>
		/// Teardown the ADAM Security Provider unit tests.
		/// </summary>
		[TearDown]
		public void TearDownADAMProviderTests()
		{
			Provider = null;
		}

		[Test]
		public void TestURLSetting()
		{
			// Passes as long as reading the URL setting raises no exception; contrast with
			// TestMissingURLSetting, where an absent key throws.
			ADAMProvider provider = new ADAMProvider();

			string adamSecurityServiceURL = provider.ConfigurationSetting("ADAM.SecurityService.URL");
		}

		[Test]
		[ExpectedException(typeof(Quatalia.Framework.Configuration.Exceptions.SettingIsNotAvailableException))]
		public void TestMissingURLSetting()
		{
			string value = Provider.ConfigurationSetting("NonExistentKey");
		}

		[Test]
		public void TestCreateADAMSecurityService()
		{
			// Passes as long as building the service proxy from configuration does not throw.
			SecurityService service = Provider.ConstructADAMSecurityService();
		}


		#region IUserManagementProvider Method Tests

		[Test]
		public void TestHasUserWith()
		{
			// Existing account with its correct password must authenticate.
			bool hasUser = Provider.HasUserWith(ADAM_USER_UPN, ADAM_USER_PWD);

			Assert.IsTrue(hasUser);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestHasUserWithNotFound()
		{
			try
			{
				// An unknown account is reported by throwing, not by returning false as a wrong
				// password does.
				bool hasUser = Provider.HasUserWith(ADAM_USER_NOT_FOUND, ADAM_INVALID_PASSWORD);

				// Assert.Fail raises NUnit's assertion failure, which the SecurityException catch
				// below does not take, so a missing exception fails the test.
				Assert.Fail("Expecting Security Exception here");
			}
			catch(SecurityException se)
			{
				Regex regEx = new Regex(PATTERN_USER_NOT_FOUND_IN_AD, RegexOptions.IgnoreCase);

				// The message is checked inside the catch; the rethrow then lets ExpectedException
				// confirm the exception type.
				Assert.IsTrue(regEx.IsMatch(se.Message), "Expecting different message for Security Exception: " + regEx.ToString());

				throw;
			}
		}

		[Test]
		public void TestHasUserWithInvalidPassword()
		{
			// Known account with the wrong password returns false rather than throwing, unlike
			// TestHasUserWithNotFound.
			bool hasUser = Provider.HasUserWith(ADAM_USER_UPN, ADAM_INVALID_PASSWORD);

			Assert.IsFalse(hasUser);
		}

		#endregion

		[Test]
		public void TestLogout()
		{
			User user = new User(EMPLOYEE_ID, ADAM_USER_FIRST_NAME, ADAM_USER_LAST_NAME);
			user.UPN = ADAM_USER_UPN;

			// Passes if logout of a known UPN completes without an exception.
			Provider.Logout(user);
		}

		[Test]
		public void TestLogoutEmptyUPN()
		{
			User user = new User(EMPLOYEE_ID, ADAM_USER_FIRST_NAME, ADAM_USER_LAST_NAME);
			user.UPN = string.Empty;

			// An empty UPN is expected to be accepted by Logout without raising SecurityException,
			// unlike an unknown non-empty UPN.
			Provider.Logout(user);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestLogoutWithUnknownUser()
		{
			try
			{
				// Uses the parameterless User constructor; only the UPN is set, which is the field
				// the unknown-user check depends on.
				User user = new User();
				user.UPN = ADAM_USER_NOT_FOUND;

				Provider.Logout(user);

				Assert.Fail("Expecting Security Exception here");
			}
			catch(SecurityException se)
			{
				Regex regEx = new Regex(PATTERN_USER_NOT_FOUND_IN_AD, RegexOptions.IgnoreCase);

				Assert.IsTrue(regEx.IsMatch(se.Message), "Expecting different message for Security Exception: " + regEx.ToString());

				throw;
			}
		}

		#region IRoleManagementProvider Method Tests

		[Test]
		public void TestAppRolesFor()
		{
			// RolesFor with the application alone lists every role defined for that application,
			// not those of a particular user.
			Application application = CreateTestApplication();
			string rolesResult = Provider.RolesFor(application);

			Assert.IsNotNull(rolesResult);
			Assert.IsTrue(rolesResult.Length > 0, "No roles retrieved in the application for the given user.");

			VerifyApplicationsPresent(rolesResult, true);
			VerifyApplicationName(rolesResult, application.Name);
			// Seventeen Role names are expected across the whole response from the configured
			// directory data; changing that data changes this count.
			VerifyRolesCount(rolesResult, 17);
			VerifyRoleExists(rolesResult, "eCarePortal-CCMUsers");
            VerifyRoleExists(rolesResult, "eCarePortal-CCMViewers");
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestAppRolesForUnknownApplication()
		{
			Application application = CreateTestApplication();
			application.Name = ADAM_UNKNOWN_APPLICAION;
			// Without user credentials an unknown application name causes a SecurityException,
			// whereas the user-scoped overload returns an empty result instead.
			string rolesResult = Provider.RolesFor(application);

			Assert.AreEqual(INVALID_ROLES_DOCUMENT, rolesResult, "List of roles for unknown application should be empty");
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestAppRolesForApplicationWithNoGUID()
		{
			Application application = CreateTestApplication();
			// Each of the following four tests alters one credential field of an otherwise valid
			// application, and every one must end in SecurityException.
			application.ApplicationGUID = string.Empty;
			string rolesResult = Provider.RolesFor(application);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestAppRolesForApplicationWithInvalidGUID()
		{
			Application application = CreateTestApplication();
			application.ApplicationGUID = Guid.NewGuid().ToString();
			string rolesResult = Provider.RolesFor(application);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestAppRolesForApplicationWithNoKey()
		{
			Application application = CreateTestApplication();
			application.AccessKey = string.Empty;
			string rolesResult = Provider.RolesFor(application);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestAppRolesForApplicationWithInvalidKey()
		{
			Application application = CreateTestApplication();
			// Reusing the GUID as the access key produces a mismatched key/GUID pair.
			application.AccessKey = application.ApplicationGUID;
			string rolesResult = Provider.RolesFor(application);
		}

		[Test]
		public void TestRolesFor()
		{
			Application application = CreateTestApplication();
			// With valid user credentials the response carries the user's authentication flag plus
			// only that user's roles in the application, here two.
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);

			Assert.IsNotNull(rolesResult);
			Assert.IsTrue(rolesResult.Length > 0, "No roles retrieved in the application for the given user.");

			VerifyApplicationsPresent(rolesResult, true);
			VerifyUserIsAuthenticated(rolesResult, Boolean.TrueString);
			VerifyApplicationName(rolesResult, application.Name);
			VerifyRolesCount(rolesResult, 2);
			VerifyRoleExists(rolesResult, "eCarePortal-CCMViewers");
			VerifyRoleExists(rolesResult, "eCarePortal-ICUsers");
		}

		[Test]
		public void TestRolesForInvalidPassword()
		{
			Application application = CreateTestApplication();
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_INVALID_PASSWORD);

			Assert.IsNotNull(rolesResult);
			Assert.IsTrue(rolesResult.Length > 0, "No roles retrieved in the application for the given user.");

			// A wrong password still returns a document, marked IsAuthenticated="False", with zero
			// roles; no exception is raised.
			VerifyUserIsAuthenticated(rolesResult, Boolean.FalseString);
			VerifyRolesCount(rolesResult, 0);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestRolesForUnknownUser()
		{
			try
			{
				Application application = CreateTestApplication();
				// As with HasUserWith and Logout, an unknown account surfaces as a
				// SecurityException whose message must match PATTERN_USER_NOT_FOUND_IN_AD.
				string rolesResult = Provider.RolesFor(application, ADAM_USER_NOT_FOUND, ADAM_INVALID_PASSWORD);

				Assert.Fail("Expecting Security Exception here");
			}
			catch(SecurityException se)
			{
				Regex regEx = new Regex(PATTERN_USER_NOT_FOUND_IN_AD, RegexOptions.IgnoreCase);

				Assert.IsTrue(regEx.IsMatch(se.Message), "Expecting different message for Security Exception: " + regEx.ToString());

				throw;
			}
		}

		[Test]
		public void TestRolesForUnknownApplication()
		{
			Application application = CreateTestApplication();
			application.Name = ADAM_UNKNOWN_APPLICAION;
			// The user authenticates, but the unknown application yields no Application elements
			// and no roles instead of an exception.
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);

			Assert.IsNotNull(rolesResult);
			Assert.IsTrue(rolesResult.Length > 0, "No roles retrieved in the application for the given user.");

			VerifyApplicationsPresent(rolesResult, false);
			VerifyUserIsAuthenticated(rolesResult, Boolean.TrueString);
			VerifyRolesCount(rolesResult, 0);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestRolesForApplicationWithNoGUID()
		{
			Application application = CreateTestApplication();
			application.ApplicationGUID = string.Empty;
			// The user-scoped overload still rejects bad application credentials with
			// SecurityException before returning any document.
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestRolesForApplicationWithInvalidGUID()
		{
			Application application = CreateTestApplication();
			application.ApplicationGUID = Guid.NewGuid().ToString();
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestRolesForApplicationWithNoKey()
		{
			Application application = CreateTestApplication();
			application.AccessKey = string.Empty;
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);
		}

		[Test]
		[ExpectedException(typeof(SecurityException))]
		public void TestRolesForApplicationWithInvalidKey()
		{
			Application application = CreateTestApplication();
			// A freshly generated GUID stands as a key that cannot match the configured
			// application.
			application.AccessKey = Guid.NewGuid().ToString();
			string rolesResult = Provider.RolesFor(application, ADAM_USER_UPN, ADAM_USER_PWD);
		}

		[Test]
		public void TestUsersIn()
		{
			Application application = CreateTestApplication();
			// The facility is built with an empty second argument; only the facility code is
			// varied between these tests.
			string usersResult = Provider.UsersIn(application, new Role(ADAM_ROLE), new Facility(ADAM_FACILITY, string.Empty));

			Assert.IsNotNull(usersResult);
			Assert.IsTrue(usersResult.Length > 0, "No users retrieved");

			// Success only requires at least one Users/User element; the identities returned are
			// not checked.
			VerifyUsersPresent(usersResult, true);
		}

		[Test]
		public void TestUsersInUnknownApplication()
		{
			Application application = CreateTestApplication();
			application.Name = ADAM_UNKNOWN_APPLICAION;
			// An unknown application, role or facility in the following tests still returns
			// non-empty XML, just with no User elements.
			string usersResult = Provider.UsersIn(application, new Role(ADAM_ROLE), new Facility(ADAM_FACILITY, string.Empty));

			Assert.IsNotNull(usersResult);
			Assert.IsTrue(usersResult.Length > 0, "No users retrieved");

			VerifyUsersPresent(usersResult, false);
		}

		[Test]
		public void TestUsersInUnknownRole()
		{
			Application application = CreateTestApplication();
			string usersResult = Provider.UsersIn(application, new Role(ADAM_UNKNOWN_ROLE), new Facility(ADAM_FACILITY, string.Empty));

			Assert.IsNotNull(usersResult);
			Assert.IsTrue(usersResult.Length > 0, "No users retrieved");

			VerifyUsersPresent(usersResult, false);
		}

		[Test]
		public void TestUsersInUnknownFacility()
		{
			Application application = CreateTestApplication();
			string usersResult = Provider.UsersIn(application, new Role(ADAM_ROLE), new Facility(ADAM_UNKNOWN_FACILITY, string.Empty));

			Assert.IsNotNull(usersResult);
			Assert.IsTrue(usersResult.Length > 0, "No users retrieved");

			VerifyUsersPresent(usersResult, false);
		}

		#endregion

		#region User Lookup Method Tests

		[Test]
		public void TestUserWithGuid()
		{
			// A newly generated GUID is expected to match no user, so UserWith returns null rather
			// than throwing.
			Guid userId = System.Guid.NewGuid();

			User expectedUser = Provider.UserWith(userId);

			Assert.IsNull(expectedUser);
		}

		[Test]
		public void TestUserWithGuidFindingNoUser()
		{
			User expectedUser = Provider.UserWith(Guid.NewGuid());

			Assert.IsNull(expectedUser);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Reads all three values from configuration on each call, so every test receives its own
		/// Application instance and may modify it freely.
		/// </summary>
		private Application CreateTestApplication()
		{
			string name = ApplicationConfiguration.Settings[ADAM_APP_NAME];
			string accessKey = ApplicationConfiguration.Settings[ADAM_ACCESS_KEY];
			string applicationGUID = ApplicationConfiguration.Settings[ADAM_APPLICATION_GUID];

			Application application = new Application(accessKey, applicationGUID, name);

			return application;
		}

		#endregion

		#region Provider Assembly

		/// <summary>
		/// Wraps i_Provider, which SetUp assigns and TearDown clears for each test.
		/// </summary>
		private ADAMProvider Provider
		{
			get { return i_Provider; }
			set { i_Provider = value; }
		}

		#endregion

		#region Helper IXmlVerifier Methods

		/// <summary>
		/// Each Verify helper reparses the XML string, so the helpers can be called in any order
		/// and independently of one another.
		/// </summary>
		private void VerifyApplicationsPresent(string adamXml, bool isApplicationsPresent)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Counts every Application element at any depth; true demands at least one, false
			// demands none.
			int actualCount = parser.ValuesMatching(EXPRESSION_ADAM_APPLICATIONS).Count;

            if (isApplicationsPresent == true)
            {
                Assert.IsTrue(actualCount > 0, "Expecting Applications to be present");
            }
            else
            {
                Assert.IsTrue(actualCount == 0, "Expecting Applications NOT to be present");
            }
		}

		private void VerifyApplicationName(string adamXml, string applicationName)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Filters by the expected name and reads back its Name attribute, so the assertion
			// holds only when an Application with exactly that name exists.
			Assert.AreEqual(applicationName, parser.ValueAt(string.Format(EXPRESSION_ADAM_APPLICATION_NAME, applicationName)), "Expecting application name to be present: " + applicationName);
		}

        private void VerifyRolesCount(string adamXml, int expectedCount)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Counts Name attributes of Role elements under any Roles element; for example the
			// invalid-password test expects 0 and the user-scoped test expects 2.
			Assert.AreEqual(expectedCount, parser.ValuesMatching(EXPRESSION_ADAM_ROLE).Count, "Expecting different number of roles");
		}

		private void VerifyUserIsAuthenticated(string adamXml, string isAuthenticatedValue)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Exactly one User element must carry the given flag; for "True" a response with two
			// authenticated User elements would also fail.
			Assert.AreEqual(1, parser.ValuesMatching(string.Format(EXPRESSION_USER_AUTHENTICATION, isAuthenticatedValue.ToString())).Count, "Expecting user to be authenticated");
		}

		private void VerifyRoleExists(string adamXml, string roleName)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Same lookup pattern as VerifyApplicationName, applied to Role names under Roles.
			Assert.AreEqual(roleName, parser.ValueAt(string.Format(EXPRESSION_ADAM_ROLE_WITH_NAME, roleName)), "Expecting role to be present: " + roleName);
		}

		private void VerifyUsersPresent(string adamXml, bool isUsersPresent)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(adamXml);

			XPathParser parser = new XPathParser(doc);

			// Selects User elements directly under a Users element; true demands at least one,
			// false demands none.
			int actualCount = parser.ValuesMatching(EXPRESSION_USERS).Count;

            if (isUsersPresent == true)
            {
                Assert.IsTrue(actualCount > 0, "Expecting users to be present");
            }
            else
            {
                Assert.IsTrue(actualCount == 0, "Expecting users NOT to be present");
            }
		}

		#endregion

		#region Data Members

		/// <summary>
		/// Backing field for the Provider property; null between tests after TearDown.
		/// </summary>
		private ADAMProvider i_Provider;

		#endregion
	}
}
