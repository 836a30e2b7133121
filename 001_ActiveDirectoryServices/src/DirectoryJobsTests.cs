using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	/// <summary>
	/// The Active Directory jobs run against the test domain (scripts/samba-ad.sh), each result read
	/// back from the directory.
	/// </summary>
	[TestFixture]
	public class DirectoryJobsTests
	{
		private static readonly string CONNECTION_STRING = ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
		private const string BASE = "DC=corp,DC=example";
		private const string USERS = "OU=Quatalia Users,DC=corp,DC=example";
		private const string PREVIOUS = "OU=Previous Employees,OU=Quatalia Users,DC=corp,DC=example";
		private const string CREATED = "OU=Created,OU=OUs,DC=corp,DC=example";
		private const string UNREACHABLE = "Domain Name=127.0.0.1:1;Use In Failover=True;Failover Order=0";

		[Test]
		public void TestLookUps()
		{
			LookUpService service = new LookUpService(CONNECTION_STRING);
			Assert.AreEqual(BASE, service.DefaultNamingContext);

			ActiveDirectoryUser jane = service.SearchForUser(USERS, "sAMAccountName", "Jane.Sample");
			Assert.AreEqual("Jane.Sample@corp.example", jane.UPN);
			Assert.AreEqual("R00000001", jane.EmployeeID);
			Assert.AreEqual("Jane.Sample@mail.example", jane.EmailAddressFor("Work").Text);
			Assert.AreEqual(jane.UPN, service.SearchForUserByDistiguishedName(BASE, jane.DistinguishedName).UPN);
			Assert.IsNull(service.SearchForUser(USERS, "sAMAccountName", "WhereIs.Waldo"));

			Assert.AreEqual(1, service.SearchForUsers(USERS, "Jane", "Sample").Count);
			Assert.AreEqual(1, service.SearchForUsers(new string[] { PREVIOUS, CREATED }, "", "Malone").Count);

			List<Group> groups = service.GroupsForUser(BASE, jane);
			Assert.AreEqual("CN=hID.Managers,OU=Groups,DC=corp,DC=example", groups[0].DistinguishedName);
			Assert.AreEqual(2, service.UsersInGroup(BASE, new Group("hID.Managers")).Count);
		}

		[Test]
		public void TestOrganizationalUnits()
		{
			string name = "Unit " + Guid.NewGuid().ToString("N");
			new OrganizationalUnitService(CONNECTION_STRING).CreateOrganizationalUnitFor(name, CREATED);
			Assert.IsTrue(new LookUpService(CONNECTION_STRING).DoesOrganizationalUnitExists(name, CREATED));
			Assert.IsFalse(new LookUpService(CONNECTION_STRING).DoesOrganizationalUnitExists(name, BASE));
		}

		[Test]
		public void TestAuthentication()
		{
			AuthenticationService service = new AuthenticationService(CONNECTION_STRING);
			Assert.IsTrue(service.AuthenticateUserWith("TestAuth.NUnit", "Password1"));
			Assert.IsTrue(service.AuthenticateUserWith(new NetworkCredential("TestAuth.NUnit", "Password1", "CORP")));
			Assert.IsFalse(service.AuthenticateUserWith("TestAuth.NUnit", "Password2"));
			Assert.IsFalse(service.AuthenticateUserWith("TestAuth.NUnit", string.Empty));
			Assert.IsFalse(service.AuthenticateUserWith("WhereIs.Waldo", "Password1"));
		}

		[Test]
		public void TestUserAccount()
		{
			string login = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
			ActiveDirectoryUser user = new ActiveDirectoryUser("Test", "Account");
			user.CommonName = login;
			user.SamAccountName = login;
			user.UPN = login + "@corp.example";
			user.ParentLocation = CREATED;
			user.JobTitle = "Tester";
			UserService service = new UserService(CONNECTION_STRING);
			LookUpService lookUp = new LookUpService(CONNECTION_STRING);

			service.CreateAccountFor(user);
			Assert.AreEqual("CN=" + login + "," + CREATED, user.DistinguishedName);
			Assert.IsTrue(service.IsAccountDisabledFor(user));

			Assert.IsTrue(service.EnableAccountFor(user));
			Assert.IsTrue(service.IsAccountEnabledFor(user));
			Assert.IsTrue(service.DisableAccountFor(user));
			Assert.IsFalse(service.IsAccountEnabledFor(user));
			Assert.IsTrue(service.SetPasswordDoesNotExpireFor(user));
			Assert.IsTrue(service.IsPasswordDoesNotExpireSetFor(user));
			Assert.IsTrue(service.UnSetPasswordDoesNotExpireFor(user));
			Assert.IsFalse(service.IsPasswordDoesNotExpireSetFor(user));

			DateTime expires = new DateTime(2031, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			service.SetAccoutExpirationFor(user, expires);
			Assert.AreEqual(expires, service.AccountExpirationFor(user));
			service.UnSetAccoutExpirationFor(user);
			Assert.IsFalse(service.IsAccountExpirationSetFor(user));
			Assert.IsFalse(service.IsAccountLockedFor(user));
			Assert.IsTrue(service.UnLockAccountFor(user));
			Assert.AreEqual(0, service.BadPasswordCountFor(user));

			user.JobTitle = "Lead Tester";
			service.UpdateAccountFor(user);
			Assert.AreEqual("Lead Tester", service.FindAccountFor(user).JobTitle);

			service.MoveAccountFor(user, PREVIOUS);
			user.CommonName = login + " Renamed";
			service.RenameAccountFor(user);
			Assert.AreEqual("CN=" + login + " Renamed," + PREVIOUS, lookUp.SearchForUser(BASE, "sAMAccountName", login).DistinguishedName);

			Assert.IsTrue(service.DeleteAccountFor(user));
			Assert.IsNull(service.FindAccountFor(user));
		}

		/// <summary>
		/// The PDC is searched first when asked; otherwise the servers in failover order, past one
		/// that does not answer.
		/// </summary>
		[Test]
		public void TestAccountOptionsOnThePDCAndFailover()
		{
			List<string> connectionStrings = new List<string>();
			connectionStrings.Add(UNREACHABLE);
			connectionStrings.Add(CONNECTION_STRING + ";Is PDC=True;Failover Order=1");

			foreach (bool searchPDC in new bool[] { true, false })
			{
				ActiveDirectoryAccountOptions options = new ActiveDirectoryAccountOptions("Tom.Malone", searchPDC, connectionStrings);
				Assert.IsFalse(options.IsDisabled);
				Assert.IsFalse(options.IsLockedOut);
				Assert.IsFalse(options.IsPasswordSetToNeverExpire);
				Assert.AreEqual(0, options.BadPasswordCount);
				Assert.IsNull(options.AccountExpiration);
				Assert.IsNull(options.PasswordExpiration);
			}
		}
	}
}
