/*
 * Runs a fixed list of directory jobs in order against the directory named by the
 * ActiveDirectoryConnectionString app setting, and prints what each call returns. When a job
 * throws, Main catches the exception, prints it with the job's name and counts it, and the
 * remaining jobs still run. The exit code is the number of failed jobs. The jobs change the
 * directory: OrganizationalUnits and UserAccount write under the Created OU, and Lockout locks and
 * unlocks an existing account.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;

using ActiveDirectoryServices;

namespace DirectoryJobs
{
	/// <summary>
	/// Each Active Directory job of ActiveDirectoryServices against the test domain, printing what the directory gives back.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// This is read once, at type initialization. If the setting is absent the value is null,
		/// and that null is passed to every service built below.
		/// </summary>
		private static readonly string CONNECTION_STRING = ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
		private const string BASE = "DC=corp,DC=example";
		private const string USERS = "OU=Quatalia Users,DC=corp,DC=example";
		/// <summary>
		/// This OU lies under USERS, so a search rooted at USERS also covers previous employees.
		/// </summary>
		private const string PREVIOUS = "OU=Previous Employees,OU=Quatalia Users,DC=corp,DC=example";
		/// <summary>
		/// Objects created by the jobs go here.
		/// </summary>
		private const string CREATED = "OU=Created,OU=OUs,DC=corp,DC=example";

		public static int Main()
		{
			int failed = 0;
			// Jobs run in list order, and a failure stops only its own job.
			foreach (KeyValuePair<string, Action> job in Jobs())
			{
				try
				{
					job.Value();
				}
				catch (Exception e)
				{
					failed++;
					Console.WriteLine("{0} FAILED: {1}", job.Key, e);
				}
			}
			// A return of 0 means every job completed without throwing.
			return failed;
		}

		/// <summary>
		/// The jobs are kept as a list of pairs rather than a dictionary so that they run in the
		/// order added. The names appear only in failure messages.
		/// </summary>
		private static List<KeyValuePair<string, Action>> Jobs()
		{
			List<KeyValuePair<string, Action>> jobs = new List<KeyValuePair<string, Action>>();
			jobs.Add(new KeyValuePair<string, Action>("connection strings", ConnectionStrings));
			jobs.Add(new KeyValuePair<string, Action>("look-ups", LookUps));
			jobs.Add(new KeyValuePair<string, Action>("organizational units", OrganizationalUnits));
			jobs.Add(new KeyValuePair<string, Action>("authentication", Authentication));
			jobs.Add(new KeyValuePair<string, Action>("user account", UserAccount));
			jobs.Add(new KeyValuePair<string, Action>("lockout", Lockout));
			jobs.Add(new KeyValuePair<string, Action>("domain policy", Policy));
			return jobs;
		}

		private static void ConnectionStrings()
		{
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			// The entries are added with dc2 before dc1, plus a third marked Use In
			// Failover=False. The output therefore shows how the collection orders and filters
			// failover entries and which entry it reports as the PDC.
			connectionStrings.Add("Domain Name=dc2;Failover Order=2");
			connectionStrings.Add("Domain Name=dc1;Failover Order=1;Is PDC=True");
			connectionStrings.Add("Domain Name=dc3;Use In Failover=False");
			foreach (ActiveDirectoryConnectionString connectionString in connectionStrings.FailoverConnectionStrings.Keys)
				Console.WriteLine("failover: {0}", connectionString.ConnectionString);
			Console.WriteLine("PDC: {0}", connectionStrings.PDC.DomainName);
		}

		private static void LookUps()
		{
			LookUpService service = new LookUpService(CONNECTION_STRING);
			Console.WriteLine("default naming context: {0}", service.DefaultNamingContext);
			// SearchForUser returns null for an unknown account, as the WhereIs.Waldo lookup
			// checks. In that case the next line throws, and the whole job counts as failed.
			ActiveDirectoryUser jane = service.SearchForUser(USERS, "sAMAccountName", "Jane.Sample");
			Console.WriteLine("by sAMAccountName: {0} {1} <{2}> {3} employee {4}, {5} {6}", jane.FirstName, jane.LastName, jane.UPN,
				jane.EmailAddressFor("Work").Text, jane.EmployeeID, jane.JobTitle, jane.Department);
			Console.WriteLine("by DN: {0}", service.SearchForUserByDistiguishedName(BASE, jane.DistinguishedName).UPN);
			Console.WriteLine("unknown user: {0}", service.SearchForUser(USERS, "sAMAccountName", "WhereIs.Waldo") == null ? "null" : "found");
			Console.WriteLine("first/last name: {0} found", service.SearchForUsers(USERS, "Jane", "Sample").Count);
			// The first name is left empty, so only the last name constrains the search, and both
			// OUs are searched in one call.
			foreach (ActiveDirectoryUser user in service.SearchForUsers(new string[] { PREVIOUS, CREATED }, "", "Malone"))
				Console.WriteLine("last name in two OUs: {0}", user.DistinguishedName);
			foreach (Group group in service.GroupsForUser(BASE, jane))
				Console.WriteLine("Jane's group: {0}", group.DistinguishedName);
			foreach (ActiveDirectoryUser user in service.UsersInGroup(BASE, new Group("hID.Managers")))
				Console.WriteLine("member of hID.Managers: {0}", user.UPN);
		}

		private static void OrganizationalUnits()
		{
			// The timestamp to the second makes the name unique per run; two runs within the same
			// second would try to create the same OU.
			string name = "Unit " + DateTime.Now.ToString("yyyyMMddHHmmss");
			new OrganizationalUnitService(CONNECTION_STRING).CreateOrganizationalUnitFor(name, CREATED);
			Console.WriteLine("OU '{0}' created, exists: {1}", name, new LookUpService(CONNECTION_STRING).DoesOrganizationalUnitExists(name, CREATED));
		}

		private static void Authentication()
		{
			AuthenticationService service = new AuthenticationService(CONNECTION_STRING);
			Console.WriteLine("TestAuth.NUnit / Password1: {0}", service.AuthenticateUserWith("TestAuth.NUnit", "Password1"));
			Console.WriteLine("CORP\\TestAuth.NUnit / Password1: {0}", service.AuthenticateUserWith(new NetworkCredential("TestAuth.NUnit", "Password1", "CORP")));
			Console.WriteLine("TestAuth.NUnit / Password2: {0}", service.AuthenticateUserWith("TestAuth.NUnit", "Password2"));
			Console.WriteLine("TestAuth.NUnit / (empty): {0}", service.AuthenticateUserWith("TestAuth.NUnit", string.Empty));
		}

		private static void UserAccount()
		{
			// The time of day to the millisecond gives a 12-character login that is unique within
			// a day.
			string login = "job" + DateTime.Now.ToString("HHmmssfff");
			ActiveDirectoryUser user = new ActiveDirectoryUser("Job", "Run");
			user.CommonName = login;
			user.SamAccountName = login;
			user.UPN = login + "@corp.example";
			user.ParentLocation = CREATED;
			user.JobTitle = "Tester";
			UserService service = new UserService(CONNECTION_STRING);
			LookUpService lookUp = new LookUpService(CONNECTION_STRING);

			// The account exists from here on, and each flag that is set is later unset again. If
			// any step before the delete throws, the account stays behind in CREATED or PREVIOUS.
			service.CreateAccountFor(user);
			Console.WriteLine("created {0}, disabled: {1}", user.DistinguishedName, service.IsAccountDisabledFor(user));
			service.EnableAccountFor(user);
			Console.WriteLine("enabled: {0} (flags {1})", service.IsAccountEnabledFor(user), service.AccountControlAttributeFor(user));
			service.DisableAccountFor(user);
			Console.WriteLine("disabled again: {0}", service.IsAccountDisabledFor(user));
			service.SetPasswordDoesNotExpireFor(user);
			Console.WriteLine("password never expires: {0}", service.IsPasswordDoesNotExpireSetFor(user));
			service.UnSetPasswordDoesNotExpireFor(user);
			Console.WriteLine("password never expires: {0}", service.IsPasswordDoesNotExpireSetFor(user));
			// Kind is Utc, and the "u" format prints the value without conversion, so the printed
			// round trip shows whether the service keeps the instant unchanged.
			service.SetAccoutExpirationFor(user, new DateTime(2031, 1, 2, 3, 4, 5, DateTimeKind.Utc));
			Console.WriteLine("account expires: {0:u}", service.AccountExpirationFor(user));
			service.UnSetAccoutExpirationFor(user);
			Console.WriteLine("expiration set: {0}, locked: {1}, bad passwords: {2}, password expires: {3}", service.IsAccountExpirationSetFor(user),
				service.IsAccountLockedFor(user), service.BadPasswordCountFor(user), service.PasswordExpirationDateFor(user));
			service.UnLockAccountFor(user);

			user.JobTitle = "Lead Tester";
			service.UpdateAccountFor(user);
			Console.WriteLine("title after update: {0}", service.FindAccountFor(user).JobTitle);
			// Both the move and the rename change the DN, so the check below searches from BASE by
			// sAMAccountName instead of using a stored DN.
			service.MoveAccountFor(user, PREVIOUS);
			user.CommonName = login + " Renamed";
			service.RenameAccountFor(user);
			Console.WriteLine("moved and renamed: {0}", lookUp.SearchForUser(BASE, "sAMAccountName", login).DistinguishedName);
			service.DeleteAccountFor(user);
			Console.WriteLine("after delete: {0}", service.FindAccountFor(user) == null ? "not found" : "still there");

			ActiveDirectoryAccountOptions options = service.AccountOptionsWith("Jane.Sample", true);
			Console.WriteLine("Jane's options: disabled {0}, locked {1}, bad passwords {2}, expires {3}", options.IsDisabled, options.IsLockedOut,
				options.BadPasswordCount, options.AccountExpiration == null ? "never" : options.AccountExpiration.ToString());
		}

		/// <summary>
		/// Enough bad passwords lock TestAuth.NUnit out (the domain's threshold); unlocking lets it in again.
		/// </summary>
		private static void Lockout()
		{
			AuthenticationService authentication = new AuthenticationService(CONNECTION_STRING);
			UserService service = new UserService(CONNECTION_STRING);
			ActiveDirectoryUser user = new ActiveDirectoryUser();
			user.SamAccountName = "TestAuth.NUnit";
			// The loop makes exactly as many bad attempts as the policy allows. With a threshold
			// of 0, Active Directory never locks accounts and the loop does nothing.
			int threshold = new DomainPolicy(CONNECTION_STRING).LockoutThreshold;
			try
			{
				for (int attempt = 0; attempt < threshold; attempt++)
					authentication.AuthenticateUserWith(user.SamAccountName, "Wrong.Password1");
				Console.WriteLine("after bad passwords: locked {0}, bad passwords {1}, right password accepted {2}", service.IsAccountLockedFor(user),
					service.BadPasswordCountFor(user), authentication.AuthenticateUserWith(user.SamAccountName, "Password1"));
			}
			finally
			{
				// Unlocking in finally keeps the shared account from being left locked if a check
				// throws, which would otherwise break later runs that use Password1.
				service.UnLockAccountFor(user);
			}
			Console.WriteLine("after unlocking: locked {0}, right password accepted {1}", service.IsAccountLockedFor(user),
				authentication.AuthenticateUserWith(user.SamAccountName, "Password1"));
		}

		private static void Policy()
		{
			DomainPolicy policy = new DomainPolicy(CONNECTION_STRING);
			// The policy values are printed as DomainPolicy returns them, in its own units and
			// types.
			Console.WriteLine("domain {0}: min length {1}, history {2}, max age {3}, lockout {4} after {5} ({6} window), {7}",
				policy.DomainDistinguishedName, policy.MinPasswordLength, policy.PasswordHistoryLength, policy.MaxPasswordAge,
				policy.LockoutDuration, policy.LockoutThreshold, policy.LockoutObservationWindow, policy.PasswordProperties);
		}
	}
}
