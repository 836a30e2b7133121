using System;
using System.Collections.Generic;
using System.Configuration;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	/// <summary>
	/// ActiveDirectoryAccountOptions through a real UserService on the test domain
	/// (scripts/samba-ad.sh); its own fixture needs Rhino.Mocks.
	/// </summary>
	[TestFixture]
	public class AccountOptionsOnTheDomainTests
	{
		private static readonly string CONNECTION_STRING = ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
		private const string UNREACHABLE = "Domain Name=127.0.0.1:1;Use In Failover=True;Failover Order=0";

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
