using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Security
{
	/// <summary>
	/// <para>Title: Domain Entities Credential Test Class</para>
	/// <para>Description: Domain Entities Credentials Test Class</para>
	/// </summary>
	/// <pattern>Domain Entities</pattern>
	[TestFixture]
	public class CredentialsTests
	{
		#region Constants

		/// <summary>
		/// Test user name constant.
		/// </summary>
		private const String TEST_USERNAME	=	"User.01";

		/// <summary>
		/// Test password constant.
		/// </summary>
		private const string TEST_PWD		=	"password";

		#endregion


		#region SetUp Method
		/// <summary>Sets up the test environment.</summary>
		[SetUp]
		public void SetUpCredentialsTests()
		{ /* nothing to setup */ }
		#endregion

		#region TearDown Invocation
		/// <summary>Tears the test environment down.</summary>
		[TearDown]
		public void TearDownCredentialsTests()
		{ /* nothing to teardown */ }
		#endregion

		#region Test Cases

		/// <summary>
		/// Tests the empty constructor.
		/// </summary>
		[Test]
		public void TestDefaultConstructor()
		{
			// A new instance must expose String.Empty, not null, for both UserName and Token.
			Credentials credentials = new Credentials();
			Assert.AreEqual(String.Empty, credentials.UserName);
			Assert.AreEqual(String.Empty, credentials.Token);
		}

		/// <summary>
		/// Tests the full argument constructor.
		/// </summary>
		[Test]
		public void TestFullConstructor()
		{
			// The second argument comes back through Token unchanged, so the password is stored as
			// given.
			Credentials credentials = new Credentials(TEST_USERNAME, TEST_PWD);
			Assert.AreEqual(TEST_USERNAME, credentials.UserName);
			Assert.AreEqual(TEST_PWD, credentials.Token);
		}

		/// <summary>
		/// Tests the properties.
		/// </summary>
		[Test]
		public void TestProperties()
		{
			Credentials credentials = new Credentials();
			Assert.AreEqual(String.Empty, credentials.UserName);
			Assert.AreEqual(String.Empty, credentials.Token);
			credentials.UserName = TEST_USERNAME;
			Assert.AreEqual(TEST_USERNAME, credentials.UserName);
			// Assigning null must read back as String.Empty. Callers can therefore rely on
			// UserName and Token never returning null.
			credentials.UserName = null;
			Assert.AreEqual(String.Empty, credentials.UserName);
			credentials.Token = TEST_PWD;
			Assert.AreEqual(TEST_PWD, credentials.Token);
			credentials.Token = null;
			Assert.AreEqual(String.Empty, credentials.Token);
		}

		#endregion
	}
}
