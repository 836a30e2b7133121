using System;
using System.Configuration;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	/// <summary>
	/// UserService on the test domain (scripts/samba-ad.sh).
	/// </summary>
	[TestFixture]
	public class UserServiceOnTheDomainTests
	{
		private static readonly string CONNECTION_STRING = ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];

		/// <summary>
		/// A CN that holds a comma keeps its escaping when the user moves.
		/// </summary>
		[Test]
		public void TestMoveAUserWhoseNameHoldsAComma()
		{
			string login = "comma" + DateTime.Now.ToString("HHmmssfff");
			ActiveDirectoryUser user = new ActiveDirectoryUser("Ada", "Quill");
			user.CommonName = "Quill, Ada " + login;
			user.SamAccountName = login;
			user.ParentLocation = "OU=Created,OU=OUs,DC=corp,DC=example";
			UserService service = new UserService(CONNECTION_STRING);
			service.CreateAccountFor(user);
			try
			{
				service.MoveAccountFor(user, "OU=Previous Employees,OU=Quatalia Users,DC=corp,DC=example");
				Assert.AreEqual(@"CN=Quill\, Ada " + login + ",OU=Previous Employees,OU=Quatalia Users,DC=corp,DC=example", user.DistinguishedName);
			}
			finally
			{
				// Mono deletes no entry whose name holds a comma (README), so the user is renamed first.
				user.CommonName = login;
				service.RenameAccountFor(user);
				service.DeleteAccountFor(user);
			}
		}
	}
}
