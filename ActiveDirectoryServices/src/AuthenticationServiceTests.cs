/*
 * NUnit fixture that checks an AuthenticationService against a directory named by a connection
 * string inherited from AbstractTests. It expects a known account to authenticate with its
 * password through both the NetworkCredential and the name and password overloads. It also expects
 * the account to be refused with a wrong password. All three tests are marked Ignore.
 */
using System.DirectoryServices.Protocols;
using ActiveDirectoryServices.Exceptions;
using System.Net;
using ActiveDirectoryServices;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	[TestFixture]
	public class AuthenticationServiceTests : AbstractTests
	{
		#region Fields

		private const string TEST_USER_UPN = @"TestAuth.NUnit";
		private const string TEST_USER_PASSWORD = "Password1";
		private const string TEST_USER_BAD_PASSWORD = "Password2";
		private AuthenticationService i_ActiveDirectoryAuthenticationService;

		#endregion Fields

		#region SetUp

		[SetUp]
		public void SetUpAuthenticationServiceTests()
		{
			// A new service is built before each test, so no state carries over between tests.
			ActiveDirectoryAuthenticationService = new AuthenticationService(DEV_QUAVIZO_CONNECTION_STRING);
		}

		[TearDown]
		public void TearDownAuthenticationServiceTests()
		{
		}

		#endregion SetUp

		#region Tests

		[Test]
		[Ignore("Temp, server not responding")]
		public void AuthenticateUserWith_NetworkCredential()
		{
			NetworkCredential networkCredential = new NetworkCredential(TEST_USER_UPN, TEST_USER_PASSWORD);
			Assert.IsTrue(ActiveDirectoryAuthenticationService.AuthenticateUserWith(networkCredential));
		}

		[Ignore("Temp, server not responding")]
		[Test]
		public void AuthenticateUserWith_UserName_Password()
		{
			Assert.IsTrue(ActiveDirectoryAuthenticationService.AuthenticateUserWith(TEST_USER_UPN, TEST_USER_PASSWORD));
		}

		[Ignore("Temp, server not responding")]
		[Test]
		public void AuthenticateUserWith_UserName_BadPassword()
		{
			// A wrong password is expected to return false rather than throw.
			Assert.IsFalse(ActiveDirectoryAuthenticationService.AuthenticateUserWith(TEST_USER_UPN, TEST_USER_BAD_PASSWORD));
		}

		#endregion Tests

		#region Properties

		private AuthenticationService ActiveDirectoryAuthenticationService
		{
			get { return i_ActiveDirectoryAuthenticationService; }
			set { i_ActiveDirectoryAuthenticationService = value; }
		}

		#endregion Properties
	}
}
