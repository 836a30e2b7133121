/*
 * NUnit tests that run SecurityService against a live directory application, built from
 * configuration settings, and check its lookups, authentication, logout and caching. Before every
 * test, SetUp builds a fresh Application with two roles and registers it on the static
 * SecurityService.ApplicationService. Because that property is static, it is shared state: tests
 * that null it or rename the application rely on the next SetUp to restore it. TearDown empties
 * HttpRuntime.Cache so each test sees only the entries its own calls wrote. Tests that pass null,
 * empty or unknown input mostly expect SecurityException, while a wrong password yields false or
 * null.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using NUnit.Framework;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Security.Exceptions;

namespace Quatalia.Framework.Security
{
	/// <summary>
	/// Most tests need the configured application, the test user ICCCM.USER10 and its configured
	/// password to exist in the directory, so they pass or fail with that data and not just with
	/// the code.
	/// </summary>
	[TestFixture]
	public class SecurityServiceTests
	{
		#region Constants
		/// <summary>
		/// Must match the key the service builds for UsersIn results. For example, application
		/// "App", role "PSCAdmins" and facility code "BMC" give "App.UsersIn.PSCAdmins.BMC".
		/// </summary>
		private const string CACHE_KEY_USERS_IN					= "{0}.UsersIn.{1}.{2}";	// "<app.Name>.UsersIn.<roleName>.<facilityOrgCode>"

		/// <summary>
		/// Settings keys read by the AccessKey, ApplicationGuid and ApplicationName properties that
		/// feed the Application built in SetUp.
		/// </summary>
		private const string CONFIG_ADAM_ACCESS_KEY				= "ADAMAccessKey";
		private const string CONFIG_ADAM_APPLICATION_GUID		= "ADAMApplicationGUID";
		private const string CONFIG_ADAM_APPLICATION_NAME		= "ADAMApplicationName";
		private const string CONFIG_CACHE_TIMEOUT				= "SecurityService.CacheExpirationTimeout";

		private const long   DEFAULT_TIMEOUT					= 600;

		private const string TEST_USER_UPN						= "ICCCM.USER10";
		/// <summary>
		/// A UPN expected to be absent, so lookups by it throw SecurityException instead of
		/// returning false or null.
		/// </summary>
		private const string TEST_USER_NOT_FOUND				= "XYZ.UserNotFound";
		/// <summary>
		/// A wrong password for a known user is not an error: AuthenticateUser returns false and
		/// UserWith returns null.
		/// </summary>
		private const string TEST_INVALID_PASSWORD				= "xyz";
		/// <summary>
		/// Read from configuration once, when the type is initialized; it is static readonly
		/// because a const cannot hold a runtime value.
		/// </summary>
		private static readonly string TEST_USER_PWD			= ApplicationConfiguration.Settings[ "Tests.SecurityUserPassword" ];
		private const string TEST_USER_FIRST_NAME				= "ICCCM";
		private const string TEST_USER_LAST_NAME				= "User12";

		private const string TEST_UNKNOWN_APPLICAION			= "XYZApplicationUnknown";
		private const string TEST_LEGACY_APPLICATION			= "PBAR";
		/// <summary>
		/// The test user is expected to hold TEST_ANOTHER_ROLE at TEST_FACILITY but never this
		/// role, even though SetUp registers both roles on the application.
		/// </summary>
		private const string TEST_ROLE							= "PSCAdmins";
		private const string TEST_ANOTHER_ROLE					= "CCMViewers";
		private const string TEST_FACILITY						= "BMC";
		/// <summary>
		/// A facility where the test user has no roles, used for the negative role checks.
		/// </summary>
		private const string TEST_ANOTHER_FACILITY				= "WBO";
		private const string TEST_UNKNOWN_ROLE					= "XYZUnknownRole";
		private const string TEST_UNKNOWN_FACILITY				= "Invalid HSP";

		/// <summary>
		/// Used only to construct User objects for the Logout tests.
		/// </summary>
		private const long   EMPLOYEE_ID						= 195464;
		#endregion
		#region Setup/Teardown
		[SetUp]
		public void SetUpSecurityServiceTests()
		{
			// Rebuilt before every test, so a test that renames the application or adds privileges
			// does not affect the next one.
			Application = new Application( AccessKey, ApplicationGuid, ApplicationName );
			// Both roles are registered here so that TestUserWithHasTheApplicationsPrivileges can
			// fetch TEST_ANOTHER_ROLE with RoleWith.
			Application.AddRole( new Role( TEST_ROLE ) );
			Application.AddRole( new Role( TEST_ANOTHER_ROLE ) );

			Service = new SecurityService();
			// Static assignment, so every SecurityService instance in the test sees it. Tests that
			// set it to null depend on this line to put it back.
			SecurityService.ApplicationService = Application;
		}
		[TearDown]
		public void TearDownSecurityServiceTests()
		{
			Service = null;
			// Removes every entry in the process cache, not only this service's entries.
			// TestUsersIn relies on this to start empty.
			ClearCache();
		}
		#endregion
		#region Tests
		[Test]
		public void TestUsersIn()
		{
			// Holds only when earlier tests' TearDown ran and nothing else in the process has
			// written to HttpRuntime.Cache.
			Assert.IsTrue( Cache.Count == 0, "Expect emtpy cache" );

			Facility f = new Facility( TEST_FACILITY, TEST_FACILITY );
			Role r = new Role( TEST_ROLE );

			// A successful lookup both returns the users and stores them in the cache under the
			// UsersIn key.
			ArrayList users = Service.UsersIn( r, f );
			Assert.IsNotNull( users );
			Assert.IsTrue( users.Count > 0 );

			string ck = string.Format( CACHE_KEY_USERS_IN, Service.Application.Name, r.Name, f.Code );
			// ArrayList implements ICollection, so AssertCacheElement accepts it through the
			// interface check.
			AssertCacheElement( ck, typeof( ICollection ) );
		}

		[Test]
		public void TestUsersInUnknownApplication()
		{
			// An unknown application gives an empty list here, not an exception. Compare
			// TestAppRolesForUnknownApplication, which expects RolesFor to throw.
			Service.Application.Name = TEST_UNKNOWN_APPLICAION;

			Facility f = new Facility( TEST_FACILITY, TEST_FACILITY );
			Role r = new Role( TEST_ROLE );

			ArrayList users = Service.UsersIn( r, f );
			Assert.IsNotNull( users );
			Assert.IsTrue( users.Count == 0 );

			string ck = string.Format( CACHE_KEY_USERS_IN, Service.Application.Name, r.Name, f.Code );
			// Empty results are cached too, under the renamed application's key.
			AssertCacheElement( ck, typeof( ICollection ) );
		}

		[Test]
		public void TestUsersInUnknownFacility()
		{
			Facility f = new Facility( TEST_UNKNOWN_FACILITY, string.Empty );
			Role r = new Role( TEST_ROLE );

			ArrayList users = Service.UsersIn( r, f );
			Assert.IsNotNull( users );
			Assert.IsTrue( users.Count == 0 );

			string ck = string.Format( CACHE_KEY_USERS_IN, Service.Application.Name, r.Name, f.Code );
			AssertCacheElement( ck, typeof( ICollection ) );
		}

		[Test]
		public void TestUsersInUnknownRole()
		{
			Facility f = new Facility( TEST_FACILITY, string.Empty );
			Role r = new Role( TEST_UNKNOWN_ROLE );

			ArrayList users = Service.UsersIn( r, f );
			Assert.IsNotNull( users );
			Assert.IsTrue( users.Count == 0 );

			string ck = string.Format( CACHE_KEY_USERS_IN, Service.Application.Name, r.Name, f.Code );
			AssertCacheElement( ck, typeof( ICollection ) );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInNoApplication()
		{
			// Reuses TestUsersIn. The test passes only if a SecurityException escapes it; any
			// assertion failure or other exception type fails the test.
			SecurityService.ApplicationService = null;
			TestUsersIn();
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInNullRole()
		{
			Facility f = new Facility( TEST_FACILITY, TEST_FACILITY );
			// A null role must be reported as SecurityException, not NullReferenceException.
			ArrayList users = Service.UsersIn( null, f );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInNullFacility()
		{
			Role r = new Role( TEST_ROLE );
			ArrayList users = Service.UsersIn( r, null );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInNullRoleName()
		{
			Facility f = new Facility( TEST_FACILITY, TEST_FACILITY );
			// The cast selects the string-parameter Role constructor overload.
			Role r = new Role( (string) null );
			ArrayList users = Service.UsersIn( r, f );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInNullFacilityCode()
		{
			// Both casts pin the string overload of the Facility constructor.
			Facility f = new Facility( (string) null, (string) null );
			Role r = new Role( TEST_ROLE );
			ArrayList users = Service.UsersIn( r, f );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInEmptyRoleName()
		{
			Facility f = new Facility( TEST_FACILITY, TEST_FACILITY );
			// An empty role name is rejected the same way as a null one.
			Role r = new Role( string.Empty );
			ArrayList users = Service.UsersIn( r, f );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUsersInEmptyFacilityCode()
		{
			Facility f = new Facility( string.Empty, string.Empty );
			Role r = new Role( TEST_ROLE );
			ArrayList users = Service.UsersIn( r, f );
		}

		[Test]
		public void TestLogout()
		{
			User u = new User( EMPLOYEE_ID, TEST_USER_FIRST_NAME, TEST_USER_LAST_NAME );
			u.UPN = TEST_USER_UPN;
			// There are no assertions, so the test passes as long as Logout does not throw for a
			// known user.
			Service.Logout( u );
		}

		[Test]
		public void TestLogoutEmptyUPN()
		{
			User u = new User( EMPLOYEE_ID, TEST_USER_FIRST_NAME, TEST_USER_LAST_NAME );
			// An empty UPN is accepted by Logout without an exception, unlike AuthenticateUser and
			// UserWith, which throw on an empty UPN.
			u.UPN = string.Empty;
			Service.Logout( u );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestLogoutUnknownUser()
		{
			User u = new User();
			u.UPN = TEST_USER_NOT_FOUND;
			// An unknown UPN makes Logout throw, while an empty one does not.
			Service.Logout( u );
		}

		[Test]
		public void TestAppRolesFor()
		{
			// With no arguments, RolesFor returns the roles of the registered application.
			ICollection roles = Service.RolesFor();
			Assert.IsNotNull( roles );
			Assert.IsTrue( roles.Count > 0 );

			string appName = SecurityService.ApplicationService.Name;
			foreach ( Role r in roles )
			{
				// Names must come back without the application prefix. With application "App", a
				// role named "App-PSCAdmins" would fail this check.
				Assert.IsFalse( r.Name.StartsWith( appName + "-" ), "Role name should not start with application name" );
			}
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAppRolesForUnknownApplication()
		{
			// Unlike UsersIn, RolesFor throws for an unknown application instead of returning an
			// empty collection.
			Service.Application.Name = TEST_UNKNOWN_APPLICAION;
			ICollection roles = Service.RolesFor();
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAppRolesForNullApplication()
		{
			SecurityService.ApplicationService = null;
			ICollection roles = Service.RolesFor();
		}

		[Test]
		public void TestAuthenticateUser()
		{
			bool auth = Service.AuthenticateUser( TEST_USER_UPN, TEST_USER_PWD );
			Assert.IsTrue( auth );
		}

		[Test]
		public void TestAuthenticateUserInvalidPassword()
		{
			bool auth = Service.AuthenticateUser( TEST_USER_UPN, TEST_INVALID_PASSWORD );
			Assert.IsFalse( auth );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAuthenticateUnknownUser()
		{
			// An unknown user throws rather than returning false, so callers can tell a missing
			// account from a wrong password.
			bool auth = Service.AuthenticateUser( TEST_USER_NOT_FOUND, TEST_INVALID_PASSWORD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAuthenticateEmptyUPN()
		{
			bool auth = Service.AuthenticateUser( string.Empty, TEST_INVALID_PASSWORD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAuthenticateEmptyPassword()
		{
			bool auth = Service.AuthenticateUser( TEST_USER_UPN, string.Empty );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAuthenticateNullUPN()
		{
			bool auth = Service.AuthenticateUser( null, TEST_INVALID_PASSWORD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestAuthenticateNullPassword()
		{
			bool auth = Service.AuthenticateUser( TEST_USER_UPN, null );
		}

		[Test]
		[Ignore( "Need to set up application in ADAM to have permission for UserPrivilegeForLegacy" )]
		public void TestLegacyCredentialsForUserNameAndPassword()
		{
			// Ignored; it calls the overload that takes a UPN, a password and a legacy application
			// name and returns the credentials table.
			Hashtable credentials = Service.LegacyCredentialsFor( TEST_USER_UPN, TEST_USER_PWD, TEST_LEGACY_APPLICATION );

			Assert.IsNotNull( credentials );
			Assert.IsTrue( credentials.Count > 0 );
		}

		[Test]
		[Ignore( "Need to set up application in ADAM to have permission for UserPrivilegeForLegacy" )]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestLegacyCredentialsWithUserNameAndPasswordUnknownUser()
		{
			Hashtable credentials = Service.LegacyCredentialsFor( TEST_USER_NOT_FOUND, TEST_USER_PWD, TEST_LEGACY_APPLICATION );
		}

		[Test]
		[Ignore( "Need to set up application in ADAM to have permission for UserPrivilegeForLegacy" )]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestLegacyCredentialsWithUserNameAndPasswordUnknownApplication()
		{
			Hashtable credentials = Service.LegacyCredentialsFor( TEST_USER_UPN, TEST_USER_PWD, TEST_UNKNOWN_APPLICAION );
		}

		[Test]
		[Ignore( "Need to set up application in ADAM to have permission for UserPrivilegeForLegacy" )]
		public void TestLegacyCredentials()
		{
			// Two-step form: authenticate first, then ask for legacy credentials. The returned
			// User carries them under the legacy application name.
			User u = Service.UserWith( "PatientAccess.User01", TEST_USER_PWD );
			u = Service.LegacyCredentialsFor( u, TEST_LEGACY_APPLICATION );
			Hashtable credentials = u.CredentialsFor(TEST_LEGACY_APPLICATION);

			Assert.IsNotNull( credentials );
			Assert.IsTrue( credentials.Count > 0 );
		}

		[Test]
		[Ignore]
		public void TestUserWithGuid()
		{
			// A fresh random Guid is expected to match no user, so both the default service and
			// one built on the loaded provider must return null.
			Guid g = Guid.NewGuid();

			SecurityService s = new SecurityService();
			User u = s.UserWith( g );
			Assert.IsNull( u );

			try
			{
				// Loads the provider assembly by file name and creates the provider by its full
				// type name. CreateInstance returns null when the type is not found.
				Assembly a = Assembly.LoadFrom( "Quatalia.Framework.SecurityProviders.LDAP.dll" );
				ISecurityProvider p = (ISecurityProvider) a.CreateInstance( "Quatalia.Framework.SecurityProviders.LDAPProvider" );

				s = new SecurityService( p );
				u = s.UserWith( g );
				Assert.IsNull( u );
			}
			catch ( Exception e )
			{
				Console.WriteLine( e.Message );
				// A bare throw rethrows the same exception with its original stack trace after
				// printing the message.
				throw;
			}
		}

		[Test]
		public void TestUserWithGuidFindingNoUser()
		{
			SecurityService s = new SecurityService();
			// The default constructor is enough for a Guid lookup, which returns null rather than
			// throwing when no user matches.
			User u = s.UserWith( Guid.NewGuid() );
			Assert.IsTrue( u == null );
		}

		[Test]
		public void TestUserWithHasTheApplicationsPrivileges()
		{
			// The user holds the application's own role, and so its privileges, at the facility.
			Application.RoleWith( TEST_ANOTHER_ROLE ).AddPrivilege( new Privilege( Privilege.Actions.Edit, "Chart" ) );
			// The privilege is added to the application's role before UserWith runs, so the test
			// expects UserWith to produce a user that already carries it.
			User u = Service.UserWith( TEST_USER_UPN, TEST_USER_PWD );

			Assert.IsTrue( u.HasPermissionTo( Privilege.Actions.Edit, "Chart", new Facility( TEST_FACILITY, string.Empty ) ) );
		}

		[Test]
		public void TestUserWith()
		{
			User u = Service.UserWith( TEST_USER_UPN, TEST_USER_PWD );
			Assert.IsNotNull( u, "Expect user fully authenticated" );
			// AllFacilities counts facilities where the user holds privileges, so a user with
			// roles at BMC must have at least one.
			Assert.IsTrue( u.AllFacilities().Count > 0, "User should have some privileges in facilities" );

			Assert.IsTrue( u.Roles().Count > 0, "User should have some roles defined" );
			Assert.IsTrue( u.RolesFor( new Facility( TEST_FACILITY, string.Empty ) ).Count > 0, "User should have some roles defined at test facility" );
			// Roles are scoped per facility: the same user has roles at BMC but none at WBO.
			Assert.IsTrue( u.RolesFor( new Facility( TEST_ANOTHER_FACILITY, string.Empty ) ).Count == 0, "User should not have any roles defined at alternative test facility" );

			Assert.IsTrue( u.IsInRole( TEST_ANOTHER_ROLE ), "User should be a memeber of test 'another' role" );
			Assert.IsTrue( u.IsInRole( TEST_ANOTHER_ROLE, new Facility( TEST_FACILITY, string.Empty ) ), "User should be a member of test 'another' role in a test facility" );
			Assert.IsFalse( u.IsInRole( TEST_ANOTHER_ROLE, new Facility( TEST_ANOTHER_FACILITY, string.Empty ) ), "User should not be a member of test 'another' role in an alternative test facility" );
			Assert.IsFalse( u.IsInRole( TEST_ROLE, new Facility( TEST_UNKNOWN_FACILITY, string.Empty ) ), "User should not be a member of main test role in an unknown facility" );
			Assert.IsFalse( u.IsInRole( TEST_ANOTHER_ROLE, new Facility( TEST_UNKNOWN_FACILITY, string.Empty ) ), "User should not be a member of test 'another' role in an unknown facility" );

			// Registering TEST_ROLE on the application in SetUp does not make the user a member;
			// membership comes from the lookup.
			Assert.IsFalse( u.IsInRole( TEST_ROLE ), "User should not be a memeber of main test role" );
			Assert.IsFalse( u.IsInRole( TEST_ROLE, new Facility( TEST_FACILITY, string.Empty ) ), "User should not be a member of main test role in a test facility" );

			//This may get broken if Organizational model changes.
			AssertCacheElement("OrganizationalService.OrganizationalHierarchy", typeof(OrganizationalUnit));

			// After a successful UserWith, the user carries generic credentials stored under the
			// application name and the "SecurityService.Context" key. UserName holds the UPN and
			// Token holds the password.
			Credentials c = u.CredentialsFor(Application.Name, "SecurityService.Context");
			Assert.IsNotNull(c, "After user has been authenticated, generic credentials for the application should to be set");
			Assert.AreEqual(TEST_USER_UPN, c.UserName, "Invalid UserName found on credentials");
			Assert.AreEqual(TEST_USER_PWD, c.Token, "Invalid Token found on credentials");
		}

		[Test]
		public void TestUserWithUnknowApplication()
		{
			// Renaming the application does not stop authentication. The user still comes back,
			// with no roles or facilities, and still carries the generic credentials.
			Service.Application.Name = TEST_UNKNOWN_APPLICAION;
			User u = Service.UserWith( TEST_USER_UPN, TEST_USER_PWD );
			Assert.IsNotNull( u, "User should be authenticated" );
			Assert.IsTrue( u.Roles().Count == 0, "User should have no roles" );
			Assert.IsTrue( u.RolesFor( new Facility( TEST_FACILITY, string.Empty ) ).Count == 0, "User should have no roles at test facility" );
			Assert.IsFalse( u.IsInRole( TEST_ROLE ), "User should not be a memeber of any role" );
			Assert.IsTrue( u.AllFacilities().Count == 0, "User should have no privileges in any facility" );

			AssertCacheElement("OrganizationalService.OrganizationalHierarchy", typeof(OrganizationalUnit));

			Credentials c = u.CredentialsFor(Application.Name, "SecurityService.Context");
			Assert.IsNotNull(c, "After user has been authenticated, generic credentials for the application should to be set");
			Assert.AreEqual(TEST_USER_UPN, c.UserName, "Invalid UserName found on credentials");
			Assert.AreEqual(TEST_USER_PWD, c.Token, "Invalid Token found on credentials");
		}

		[Test]
		public void TestUserWithInvalidPassword()
		{
			// A wrong password returns null instead of throwing.
			User u = Service.UserWith( TEST_USER_UPN, TEST_INVALID_PASSWORD );
			Assert.IsNull( u, "Expect user not authenticated" );

			// The organizational hierarchy is cached even when authentication fails.
			AssertCacheElement("OrganizationalService.OrganizationalHierarchy", typeof(OrganizationalUnit));
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithUnknownUser()
		{
			User u = Service.UserWith( TEST_USER_NOT_FOUND, TEST_USER_PWD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithEmptyUPN()
		{
			User u = Service.UserWith( string.Empty, TEST_USER_PWD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithNullUPN()
		{
			User u = Service.UserWith( (string) null, TEST_USER_PWD );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithEmptyPassword()
		{
			User u = Service.UserWith( TEST_USER_UPN, string.Empty );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithNullPassword()
		{
			User u = Service.UserWith( TEST_USER_UPN, (string) null );
		}

		[Test]
		[ExpectedException( typeof( SecurityException ) )]
		public void TestUserWithNoApplication()
		{
			// UserWith needs a registered application and throws without one, even for valid
			// credentials.
			SecurityService.ApplicationService = null;
			User u = Service.UserWith( TEST_USER_UPN, TEST_USER_PWD );
		}
		#endregion Tests
		#region Properties
		/// <summary>
		/// The ADAM account access key.
		/// </summary>
		private string AccessKey
		{
			get
			{
				// Read from configuration on every access. SetUp is the only reader.
				return ApplicationConfiguration.Settings[ CONFIG_ADAM_ACCESS_KEY ];
			}
		}

		/// <summary>
		/// The ADAM application GUID.
		/// </summary>
		private string ApplicationGuid
		{
			get { return ApplicationConfiguration.Settings[ CONFIG_ADAM_APPLICATION_GUID ]; }
		}

		/// <summary>
		/// The ADAM application name.
		/// </summary>
		private string ApplicationName
		{
			get
			{
				return ApplicationConfiguration.Settings[ CONFIG_ADAM_APPLICATION_NAME ];
			}
		}

		private Cache Cache
		{
			// The process-wide ASP.NET cache, usable outside a web request. The tests expect the
			// service to write into this same cache.
			get { return HttpRuntime.Cache; }
		}
		#endregion

		#region Helpers
		private void ClearCache()
		{
			// Keys are gathered into a separate list first, so entries are not removed while the
			// cache's own enumerator is in use.
			foreach ( Object o in CacheKeys() )
				Cache.Remove( o.ToString() );
		}

		private ICollection CacheKeys()
		{
			// The cache enumerates as a dictionary, so each entry's Key is its cache key.
			IDictionaryEnumerator e = Cache.GetEnumerator();
			ArrayList keys = new ArrayList();
			while ( e.MoveNext() )
			{
				keys.Add( e.Key );
			}
			return keys;
		}

		private void AssertCacheElement( string key, Type t )
		{
			// The cache indexer returns null for a missing key, so null here means the entry was
			// never stored or has been removed.
			Object cv = Cache[ key ];
			Assert.IsNotNull( cv, "Expecting to see cache element: " + key );
			Type ct = cv.GetType();
			// GetInterfaces also returns interfaces the type inherits, so a type that implements
			// ICollection through a base class still passes.
			ArrayList ifaces = new ArrayList( ct.GetInterfaces() );

			// Accepts the exact type, a subclass of it, or an implemented interface. For example,
			// a cached ArrayList passes for ICollection through the interface list.
			Assert.IsTrue( ct.Equals( t ) || ct.IsSubclassOf( t ) || ifaces.Contains( t ),
				"Expecting to see cache element '" + key + "' to be of type " + t.ToString() );
		}

		private void AssertNoCacheElement( string key )
		{
			Object v = Cache[ key ];
			Assert.IsNull( v, "Expecting NOT to see cache element: " + key );//Null value means the key wasn't in the cache
		}

		private long CacheTimeout
		{
			get
			{
				long l = DEFAULT_TIMEOUT;
				try
				{
					l = long.Parse( ApplicationConfiguration.Settings[ CONFIG_CACHE_TIMEOUT ] );
				}
				catch
				{
					// Swallow, the default was set
				}
				return l;
			}
		}
		#endregion

		#region Private attributes
		/// <summary>
		/// Backing fields, reassigned in SetUp before every test; Service is set to null in
		/// TearDown.
		/// </summary>
		private Application i_Application;
		private SecurityService i_Service;
		#endregion Private Attributes

		#region Private Properties
		private Application Application
		{
			get { return i_Application; }
			set { i_Application = value; }
		}

		private SecurityService Service
		{
			get { return i_Service; }
			set { i_Service = value; }
		}
		#endregion Private Properties
	}
}
