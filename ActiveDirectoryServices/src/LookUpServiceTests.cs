/*
 * NUnit fixture that runs LookUpService against live directory servers. Each test builds its own
 * service from a connection string, or from a domain name and credentials, runs one query and
 * asserts on the users, groups, organizational units or raw SearchResult objects that come back.
 * Attribute names for the raw searches come from the ADConfigurationMapping configuration section
 * through the ActiveDirectoryConfigurationHandler property, so results depend on the application
 * config as well as on directory contents. Search bases and expected values are either constants
 * declared here or constants inherited from AbstractTests. Every test except
 * TestSearchForAGroupThatDoesNotExist carries an Ignore attribute, so NUnit skips those.
 */
using NUnit.Framework;
using System.DirectoryServices;
using System.Configuration;

namespace ActiveDirectoryServices
{
    [TestFixture]
    public class LookUpServiceTests : AbstractTests
    {
        #region attributes

        /// <summary>
        /// Search base for the read-only test user; the DEVQUAVIZO constants below are expected to
        /// exist under this domain.
        /// </summary>
        private const string DEVQUAVIZO_SEARCHLOCATION = "OU=Default,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        /// <summary>
        /// Employee ID, UPN and first name of one read-only account. TestDirectorySearchForAUser
        /// finds the account by this ID and expects this UPN back, and TestDirectorySearchForUsers
        /// matches on this first name.
        /// </summary>
        private const string DEVQUAVIZO_READONLY_USER_EMPLOYEEID = "R00000001";
        private const string DEVQUAVIZO_READONLY_USER_UPN = "NUnit.ReadOnly@devquavizo.example";
        private const string DEVQUAVIZO_READONLY_USER_FIRSTNAME = "NUnit";
        /// <summary>
        /// Equals the DC components at the end of DEVQUAVIZO_SEARCHLOCATION, and
        /// RetrieveDefaultNamingContext expects the server to report it as its root.
        /// </summary>
        private const string DEVQUAVIZO_DEFAULT_NAMING_CONTEXT = "DC=devquavizo,DC=example";
        /// <summary>
        /// Together with OU_NAME this gives OU=CreatedBy,OU=OUs,OU=NUnitTesting,..., which is the
        /// same container OrganizationalUnitServiceTests uses as the parent for the OUs it creates,
        /// so the existence checks here cover that container.
        /// </summary>
        private const string OU_PARENTLOCATION = "OU=OUs,OU=NUnitTesting,DC=devquavizo,DC=example";
        private const string OU_NAME = "CreatedBy";
        /// <summary>
        /// Each of these DNs puts a character with special meaning into one OU component: an
        /// asterisk, a parenthesis or a backslash, which are significant in LDAP filter syntax, or
        /// a slash, which FORMAT_LDAP_PATH uses to separate server and DN. A search on such a value
        /// only returns the entry if the service escapes the character. The doubled backslash in
        /// the C# literal is a single backslash in the value.
        /// </summary>
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_ASTERISK = "CN=John Doe,OU=NextLevel,OU=*Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_LEFT_PARENTHESES = "CN=John Doe,OU=NextLevel,OU=(Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_RIGHT_PARENTHESES = "CN=John Doe,OU=NextLevel,OU=)Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_BACKSLASH = "CN=John Doe,OU=NextLevel,OU=\\Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_FORWARDSLASH = "CN=John Doe,OU=NextLevel,OU=/Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        /// <summary>
        /// Combines all five characters in one OU name, so the value holds *()\/Special.
        /// </summary>
        private const string DEVQUAVIZO_DISTINGUISHEDNAME_WITH_ALL_RESERVED = "CN=John Doe,OU=NextLevel,OU=*()\\/Special,OU=Users,OU=NUnitTesting,DC=devquavizo,DC=example";
        /// <summary>
        /// A common name containing one backslash, used to test a search on CN instead of on the
        /// full DN.
        /// </summary>
        private const string DEVQUAVIZO_CN_WITH_BACKSLASH = "JohnDoe \\Backslash";
        private const string FORMAT_LDAP_PATH = "LDAP://{0}/{1}";

        /// <summary>
        /// Backing field for the LookUpService property; it is overwritten on every read, so it
        /// only holds the most recently built service.
        /// </summary>
        private LookUpService i_LookUpService;

        #endregion attributes

        #region SetUp and TearDown

        [SetUp]
        public void Init()
        {
        }

        [TearDown]
        public void TestTearDownApplicationBroker()
        {
        }

        #endregion SetUp and TearDown

        #region Sanity Check Tests

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDefaultNamingContext_PELTATIA()
        {
            // Built from the connection string inherited from the base class; the default naming
            // context must equal the inherited root constant.
            LookUpService service = new LookUpService(PELTATIA_CONNECTION_STRING);
            Assert.AreEqual(PELTATIA_ROOT, service.DefaultNamingContext);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDefaultNamingContext_DEV()
        {
            LookUpService service = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Same check against the test domain; the literal repeats
            // DEVQUAVIZO_DEFAULT_NAMING_CONTEXT.
            Assert.AreEqual("DC=devquavizo,DC=example", service.DefaultNamingContext);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDefaultNamingContext__PELTATIA_WithOutConnectionString()
        {
            // Uses the domain-name constructor with a null user name and password instead of a
            // connection string, and expects the same naming context as the connection-string test
            // above.
            LookUpService service = new LookUpService("peltatia.example", null, null);
            Assert.AreEqual(PELTATIA_ROOT, service.DefaultNamingContext);
        }

        #endregion Sanity Check Tests

        #region SearchForUserByDistiguishedName

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForUserByDistiguishedName()
        {
            LookUpService service = new LookUpService(PELTATIA_CONNECTION_STRING);
            // The first argument is the search base and the second is the full DN of the account;
            // the test checks the UPN mapped onto the returned user.
            ActiveDirectoryUser user = service.SearchForUserByDistiguishedName(PELTATIA_ROOT, "CN=Jane Sample,OU=PELTATIA Users,DC=peltatia,DC=example");
            Assert.AreEqual("jane.sample@peltatia.example", user.UPN);
        }

        #endregion SearchForUserByDistiguishedName

        #region UsersInGroup()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestRetrieveUsersInAGroup()
        {
            // The Group is created in memory from a name alone and passed to UsersInGroup together
            // with the root to search under.
            Group adminGroup = new Group("hID.Managers");
            // Called through the LookUpService property below, which builds a new service on the
            // PELTATIA connection every time it is read.
            System.Collections.Generic.List<ActiveDirectoryUser> users = LookUpService.UsersInGroup(PELTATIA_ROOT, adminGroup);

            Assert.IsNotEmpty(users);
        }

        #endregion UsersInGroup()

        #region SearchForGroup()

        /// <summary>
        /// On the test domain (scripts/samba-ad.sh): a group that does not exist is null.
        /// </summary>
        [Test]
        public void TestSearchForAGroupThatDoesNotExist()
        {
            LookUpService service = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);

            // An existing group is asserted first, so the null on the next line comes from a
            // missing group and not from a search that can match nothing at all.
            Assert.IsNotNull(service.SearchForGroup("DC=corp,DC=example", "sAMAccountName", "hID.Managers"));
            // Same search base and attribute; a name with no match must give null, not an
            // exception or an empty object.
            Assert.IsNull(service.SearchForGroup("DC=corp,DC=example", "sAMAccountName", "No.Such.Group"));
        }

        #endregion SearchForGroup()

        #region GroupsForUser()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestGroupsForUser()
        {
            // The user is built in memory with only names and a UPN and is never read from the
            // directory, so GroupsForUser works from the fields set here.
            ActiveDirectoryUser user = new ActiveDirectoryUser();
            user.FirstName = "Chris";
            user.LastName = "Tester";
            user.UPN = "Chris.Tester@peltatia.example";
            LookUpService service = new LookUpService(PELTATIA_CONNECTION_STRING);

            System.Collections.Generic.List<Group> userGroups = service.GroupsForUser(PELTATIA_ROOT, user);

            Assert.IsNotEmpty(userGroups);
        }

        #endregion GroupsForUser()

        #region GetUserByUPN

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestGetUserByUPN()
        {
            // Despite the test name, this searches on sAMAccountName through the property, then
            // checks that UPN, last name and first name are mapped from the entry.
            ActiveDirectoryUser user = LookUpService.SearchForUser(PELTATIA_USER_LOCATION, "sAMAccountName", "Jane.Sample");
            Assert.AreEqual("jane.sample@peltatia.example", user.UPN);
            Assert.AreEqual("Sample", user.LastName);
            Assert.AreEqual("Jane", user.FirstName);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestGetUserByUPN_WhereUPNNotFound()
        {
            // An account name with no match yields null instead of throwing.
            ActiveDirectoryUser user = LookUpService.SearchForUser(PELTATIA_USER_LOCATION, "sAMAccountName", "WhereIs.Waldo");
            Assert.AreEqual(null, user);
        }

        #endregion GetUserByUPN

        #region SearchForActiveDirectoryUser

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForActiveDirectoryUser()
        {
            // Searches by first and last name and treats the first result as the expected account.
            System.Collections.Generic.List<ActiveDirectoryUser> users = LookUpService.SearchForUsers(PELTATIA_USER_LOCATION, "Jane", "Sample");
            Assert.AreEqual("Jane", users[0].FirstName);
            Assert.AreEqual("Sample", users[0].LastName);
            Assert.AreEqual("jane.sample@peltatia.example", users[0].UPN);
            Quatalia.Framework.Domain.Parties.PhoneNumber phoneNumberShouldBe = null;
            // Collects contact points of the phone type. Both the phone check and the e-mail check
            // below read only the first of them, so that single contact point must carry both
            // values for the test to pass.
            System.Collections.ArrayList contactPoints = users[0].FindContactPoints(Quatalia.Framework.Domain.Parties.TypeOfContactPoint.With(Quatalia.Framework.Domain.Parties.TypeOfContactPoint.PHONE));
            if (contactPoints.Count > 0)
            {
                Quatalia.Framework.Domain.Parties.ContactPoint contactPoint = (Quatalia.Framework.Domain.Parties.ContactPoint)contactPoints[0];
                if (contactPoint.Phone != null)
                {
                    phoneNumberShouldBe = contactPoint.Phone;
                }
            }
            Assert.AreEqual("5555550100", phoneNumberShouldBe.AsUnformattedString());
            Quatalia.Framework.Domain.Parties.EMailAddress emailAddressShouldBe = null;
            if (contactPoints.Count > 0)
            {
                Quatalia.Framework.Domain.Parties.ContactPoint contactPoint = (Quatalia.Framework.Domain.Parties.ContactPoint)contactPoints[0];
                if (contactPoint.EMailAddress != null)
                {
                    emailAddressShouldBe = contactPoint.EMailAddress;
                }
            }
            Assert.AreEqual("Jane.Sample@mail.example", emailAddressShouldBe.Text.ToString());
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForActiveDirectoryUserInActiveDirectoryUsersOU()
        {
            // An empty first name combined with a last name searches by surname alone; each
            // returned user is checked to have that surname.
            System.Collections.Generic.List<ActiveDirectoryUser> usersFound = LookUpService.SearchForUsers(PELTATIA_USER_PREVIOUSE_EMPLOYEES_LOCATION, "", "Malone");
            foreach (ActiveDirectoryUser user in usersFound)
            {
                Assert.AreEqual("Malone", user.LastName);
            }
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForActiveDirectoryUserInActiveDirectoryUsersMultipleOUs()
        {
            // Passing an array of search bases selects the overload that covers several locations;
            // the test only needs a match somewhere across them.
            string[] searchLocations = { PELTATIA_USER_PREVIOUSE_EMPLOYEES_LOCATION, PELTATIA_USER_LOCATION };
            System.Collections.Generic.List<ActiveDirectoryUser> usersFound = LookUpService.SearchForUsers(searchLocations, "", "Nguyen");
            Assert.IsNotEmpty(usersFound);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForActiveDirectoryUserWithLastNameSmith()
        {
            System.Collections.Generic.List<ActiveDirectoryUser> usersFound = LookUpService.SearchForUsers(PELTATIA_USER_LOCATION, "", "Smith");
            foreach (ActiveDirectoryUser user in usersFound)
            {
                Assert.AreEqual("Smith", user.LastName);
            }
        }

        #endregion SearchForActiveDirectoryUser

        #region SearchDirectoryForAUser()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForAUser()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Raw search: the attribute name comes from the ADConfigurationMapping section, and
            // the value is matched against that attribute under DEVQUAVIZO_SEARCHLOCATION.
            SearchResult result = looupService.SearchDirectoryForAUser(DEVQUAVIZO_SEARCHLOCATION, ActiveDirectoryConfigurationHandler.EmployeeID,
                DEVQUAVIZO_READONLY_USER_EMPLOYEEID);

            Assert.AreNotEqual(null, result);

            // Properties is keyed by attribute name and each entry holds a list of values. [0]
            // takes the first value, and 'as string' yields null instead of throwing when that
            // value is not a string, which then fails the equality check.
            Assert.AreEqual(DEVQUAVIZO_READONLY_USER_UPN, result.Properties[ActiveDirectoryConfigurationHandler.UPN][0] as string);
        }

        #endregion SearchDirectoryForAUser()

        #region SearchDirectoryForUsers()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Matches on the configured first-name attribute and returns every hit as a raw
            // SearchResult.
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(DEVQUAVIZO_SEARCHLOCATION,
                ActiveDirectoryConfigurationHandler.FirstName, DEVQUAVIZO_READONLY_USER_FIRSTNAME);
            Assert.IsNotEmpty(result);
        }

        #endregion SearchDirectoryForUsers()

        #region RetrieveDefaultNamingContext()

        [Test]
        [Ignore("Temp, server not responding")]
        public void RetrieveDefaultNamingContext()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            string result = looupService.DefaultNamingContext;
            // Repeats TestDefaultNamingContext_DEV, but compares against the constant instead of a
            // literal.
            Assert.AreEqual(DEVQUAVIZO_DEFAULT_NAMING_CONTEXT, result);
        }

        #endregion RetrieveDefaultNamingContext()

        #region DoesOrganizationalUnitExists()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDoesOrganizationalUnitExists()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Checks for OU=CreatedBy directly under OU_PARENTLOCATION, which is the container
            // OrganizationalUnitServiceTests writes into.
            Assert.IsTrue(looupService.DoesOrganizationalUnitExists(OU_NAME, OU_PARENTLOCATION));
        }

        #endregion DoesOrganizationalUnitExists()

        #region SearchForOrganizationalUnit()

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestSearchForOrganizationalUnit()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Same OU as the existence test, but here the lookup must return the entry itself
            // instead of a flag.
            Assert.IsNotNull(looupService.SearchForOrganizationalUnit(OU_NAME, OU_PARENTLOCATION));
        }

        #endregion SearchForOrganizationalUnit()

        #region SearchDirectoryForUsers() - DistinguishedName
        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_ASTERISK()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Searches from the domain root, because the target OUs sit outside
            // DEVQUAVIZO_SEARCHLOCATION.
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_ASTERISK);
            Assert.IsNotEmpty(result);
        }
        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_LEFT_PARENTHESES()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_LEFT_PARENTHESES);
            Assert.IsNotEmpty(result);
        }
        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_RIGHT_PARENTHESES()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_RIGHT_PARENTHESES);
            Assert.IsNotEmpty(result);
        }
        [Test]
        [Ignore("Changing a back slash to back slash 5C in DistinguishedName doesn't work!")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_BACKSLASH()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_BACKSLASH);
            Assert.IsNotEmpty(result);
        }
        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_FORWARDSLASH()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_FORWARDSLASH);
            Assert.IsNotEmpty(result);
        }
        [Test]
        [Ignore("Changing a back slash to back slash 5C in DistinguishedName doesn't work!")]
        public void TestDirectorySearchForUsers_DistinguishedName_With_ALL_RESERVED()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.DistinguishedName, DEVQUAVIZO_DISTINGUISHEDNAME_WITH_ALL_RESERVED);
            Assert.IsNotEmpty(result);
        }
        #endregion SearchDirectoryForUsers() - DistinguishedName

        #region SearchDirectoryForUsers() - CN
        [Test]
        [Ignore("Temp, server not responding")]
        public void TestDirectorySearchForUsers_CN_With_BACKSLASH()
        {
            LookUpService looupService = new LookUpService(DEV_QUAVIZO_CONNECTION_STRING);
            // Searches on the common-name attribute, so the backslash sits in a plain attribute
            // value and not inside a DN component.
            System.Collections.Generic.List<SearchResult> result = looupService.SearchDirectoryForUsers(looupService.DefaultNamingContext,
                ActiveDirectoryConfigurationHandler.CommonName, DEVQUAVIZO_CN_WITH_BACKSLASH);
            Assert.IsNotEmpty(result);
        }
        #endregion SearchDirectoryForUsers() - CN

        #region Properties
        public LookUpService LookUpService
        {
            get
            {
                // Builds a fresh service on every read, so no two calls to LookUpService.X in
                // these tests share an instance.
                i_LookUpService = new LookUpService(PELTATIA_CONNECTION_STRING);
                return i_LookUpService;
            }
        }
        #endregion Properties
        
        #region Properties
        protected ActiveDirectoryConfigurationHandler ActiveDirectoryConfigurationHandler
        {
            // Reads the ADConfigurationMapping section from the application configuration on every
            // access; the cast throws if that section is registered with a different handler type.
            get { return (ActiveDirectoryConfigurationHandler)ConfigurationManager.GetSection("ADConfigurationMapping"); }
        }
        #endregion Properties
    }
}
