/*
 * NUnit tests for LDAPProvider, where each test gets a fresh provider from SetUp that TearDown
 * clears through the LDAPProvider property. Some tests need no directory, such as the unsupported
 * methods and group-name parsing. Others reach a live directory using a password from app
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using NUnit.Framework;
using ActiveDirectoryServices;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;

namespace Quatalia.Framework.SecurityProviders
{
    [TestFixture]
    public class LDAPProviderTests
    {
        private LDAPProvider i_LDAPProvider;

        [SetUp]
        public void SetupLDAPProviderTests()
        {
            LDAPProvider = new LDAPProvider();
        }

        [TearDown]
        public void TeardownLDAPProviderTests()
        {
            LDAPProvider = null;
        }
		
        [Test]
        public void TestHasUserWith()
        {
            // Empty credentials cannot authenticate, and HasUserWith turns the resulting
            // SecuritySecurityException into false.
            Assert.AreEqual(false,  LDAPProvider.HasUserWith(string.Empty, string.Empty) );
        }

		[Test]
        [ExpectedException(typeof(NotSupportedException))]
		public void TestLegacyUserWith()
		{
			LDAPProvider.LegacyUserWith( string.Empty, string.Empty, string.Empty );
		}

		[Test]
		[ExpectedException(typeof(NotImplementedException))]
		public void TestLogout()
		{
			User u = new User();
			LDAPProvider.Logout(u);
		}

        [Test]
        public void TestRolesForApplicationWithUserName()
        {
            Application app = new Application("Liberty","GUID","Liberty");
            // Needs a reachable directory and the Tests.DirectoryUserPassword setting. The only
            // check is that LoadXml accepts the result, which relies on the escaping in the
            // provider; the XML is printed, not asserted.
            string roleXml = LDAPProvider.RolesFor(app, "Liberty.CaseDirector", System.Configuration.ConfigurationManager.AppSettings["Tests.DirectoryUserPassword"]);

            XmlDocument doc = new XmlDocument();
			doc.LoadXml(roleXml);

            Console.WriteLine(doc.DocumentElement.OuterXml);
        }

		[Test]
        [ExpectedException(typeof(NotSupportedException))]
		public void TestRolesForApplication()
		{
			LDAPProvider.RolesFor(null);
		}

		/// <summary>
		/// UsersIn throws the base Exception type, which is what this test expects.
		/// </summary>
		[Test]
        [ExpectedException(typeof(System.Exception))]
		public void TestUsersIn()
		{
            LDAPProvider.UsersIn(null, null, null);
		}

        [Test]
        [Ignore("Temporarily disabled.")]
        public void TestActiveDirectoryUserWith()
        {
            LDAPProvider.ActiveDirectoryUserWith("Liberty.CaseDirector", System.Configuration.ConfigurationManager.AppSettings["Tests.DirectoryUserPassword"]);
        }

        [Test]
        [Ignore("Temporarily disabled.")]
        public void TestGroupsForUser()
        {
            // The provider strips the domain suffix before the samAccountName search, so this
            // resolves the same account as the bare name.
            ActiveDirectoryUser user = LDAPProvider.ActiveDirectoryUserWith("Liberty.CaseDirector@corp.example", System.Configuration.ConfigurationManager.AppSettings["Tests.DirectoryUserPassword"]);

            List<Group> groups = LDAPProvider.GroupsForUser(user);
            foreach (Group group in groups)
            {
                Console.WriteLine(group.GroupName);
            }
        }

        [Test]
        public void TestParseGroupNameFrom()
        {
            // Covers a leading CN component and a name with no 'CN=', which must give an empty
            // string.
            string distinguishedName = "CN=Liberty.CaseDirectors,OU=Groups,OU=Liberty,OU=Applications,OU=Quatalia,OU=Accounts,DC=corp,DC=example";
            string groupName = LDAPProvider.ParseGroupNameFrom(distinguishedName);
            Assert.AreEqual("Liberty.CaseDirectors", groupName, "Invalid Groupname with CN");

            distinguishedName = "OU=Groups,OU=Liberty,OU=Applications,OU=Quatalia,OU=Accounts,DC=corp,DC=example";
            groupName = LDAPProvider.ParseGroupNameFrom(distinguishedName);
            Assert.AreEqual(string.Empty, groupName, "Invalid Groupname without CN");

            distinguishedName = "CN=abcd,OU=Groups,OU=Liberty,OU=Applications,OU=Quatalia,OU=Accounts,DC=corp,DC=example";
            groupName = LDAPProvider.ParseGroupNameFrom(distinguishedName);
            Assert.AreEqual("abcd", groupName, "Some Groupname with CN");
        }

        [Test]
        public void TestUserWithGuid()
        {
        }

        [Test]
        public void TestUserWithGuidFindingNoUser()
        {
            // A freshly generated GUID matches no directory entry, so the failed bind or property
            // read inside UserWith is caught and it returns null.
            Guid userGuid = Guid.NewGuid();
            User user = LDAPProvider.UserWith(userGuid);

            Assert.IsTrue(user == null);
        }

		#region Properties

        /// <summary>
        /// Wraps the field so that SetUp and TearDown replace the instance each test uses.
        /// </summary>
        private LDAPProvider LDAPProvider
		{
			get
			{
				return i_LDAPProvider;
			}
			set
			{
				i_LDAPProvider = value;
			}
		}

		#endregion
    }
}
