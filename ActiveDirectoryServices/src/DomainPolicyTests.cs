/*
 * Integration tests for DomainPolicy that take the connection string from the
 * ActiveDirectoryConnectionString app setting and read policy from a real directory. Each test
 * builds its own DomainPolicy and compares one property with a constant below. These constants
 * must match the target domain's configured policy, or the tests fail even when the code is
 * correct.
 */
using System;
// NUnit Namespaces
using NUnit.Framework;

namespace ActiveDirectoryServices 
{
	/// <summary>
	/// Summary description for DomainPolicyTests.
	/// </summary>
	[TestFixture]
	public class DomainPolicyTests 
	{
		#region CLASS ATTRIBUTES

		/// <summary>
		/// Read once when the class is initialised. If the setting is absent the value is null, and
		/// every test passes null to DomainPolicy.
		/// </summary>
		private static readonly string CONNECTION_STRING = System.Configuration.ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
		/// <summary>
		/// Must be the distinguished name of the domain the connection string points at.
		/// </summary>
		private const string DOMAIN_DISTINGUISHED_NAME = "DC=corp,DC=example";
		/// <summary>
		/// TimeSpan(hours, minutes, seconds), so both lockout values expect 30 minutes.
		/// </summary>
		private readonly TimeSpan LOCKOUT_DURATION = new TimeSpan(0,30,0);
		private readonly TimeSpan LOCKOUT_OBSERVATION_WINDOW = new TimeSpan(0,30,0);
		private const int LOCKOUT_THRESHOLD = 20;
		private const int MIN_PASSWORD_LENGTH = 6;
		/// <summary>
		/// The four-argument TimeSpan is days, hours, minutes, seconds, so both password ages
		/// expect TimeSpan.Zero.
		/// </summary>
		private readonly TimeSpan MAX_PASSWORD_AGE = new TimeSpan(0,0,0,0);
		private readonly TimeSpan MIN_PASSWORD_AGE = new TimeSpan(0,0,0,0);
		private const int PASSWORD_HISTORY_LENGTH = 5;
		/// <summary>
		/// Compared as a single enum value, so the domain's password properties must equal exactly
		/// this member.
		/// </summary>
		private const PasswordPolicy PASSWORD_PROPERTIES = PasswordPolicy.DOMAIN_PASSWORD_COMPLEX;

		#endregion //CLASS ATTRIBUTES
		#region SETUP AND TEARDOWN

		[SetUp]
		public void SetUpDomainPolicyTests()
		{
		}

		[TearDown]
		public void TearDownDomainPolicyTests() 
		{
		}

		#endregion //SETUP AND TEARDOWN

		#region TEST PUBLIC METHODS

		[Test]
		public void TestDomainDistinguishedName()
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(DOMAIN_DISTINGUISHED_NAME, testObject.DomainDistinguishedName);
		}

		[Test]
		public void TestMaxPasswordAge() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(MAX_PASSWORD_AGE, testObject.MaxPasswordAge);
		}

		[Test]
		public void TestMinPasswordAge() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(MIN_PASSWORD_AGE, testObject.MinPasswordAge);
		}

		[Test]
		public void TestLockoutDuration() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(LOCKOUT_DURATION, testObject.LockoutDuration); 
		}

		[Test]
		public void TestLockoutObservationWindow() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(LOCKOUT_OBSERVATION_WINDOW, testObject.LockoutObservationWindow);
		}
		
		[Test]
		public void TestLockoutThreshold() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(LOCKOUT_THRESHOLD, testObject.LockoutThreshold); 
		}

		[Test]
		public void TestMinPasswordLength() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(MIN_PASSWORD_LENGTH, testObject.MinPasswordLength); 
		}

		[Test]
		public void TestPasswordHistoryLength() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			Assert.AreEqual(PASSWORD_HISTORY_LENGTH, testObject.PasswordHistoryLength); 
		}

		[Test]
		public void TestPasswordProperties() 
		{
			DomainPolicy testObject = new DomainPolicy(CONNECTION_STRING);

			// Assert.AreEqual on an enum requires an exact match, so a domain with any different
			// combination of password properties fails here.
			Assert.AreEqual(PASSWORD_PROPERTIES, testObject.PasswordProperties); 
		}
		#endregion //TEST PUBLIC METHODS
	}
}
