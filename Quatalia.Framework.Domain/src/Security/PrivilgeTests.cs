/*
 * NUnit tests checking that two separately built Privilege objects with the same action and
 * context act as one Hashtable key; the setup and teardown hooks do nothing.
 */
using System;
using NUnit.Framework;
using System.Collections;
using Quatalia.Framework.Domain;
using Quatalia.Framework.Domain.Security;

namespace Quatalia.Framework.Domain.Security {
	[TestFixture]
	public class PrivilgeTests {


		#region Constants
		
		private const string PRIVILEGE_CONTEXT = "Context Test";

		#endregion


		#region Methods

		[SetUp]
		public void SetUpRoleTests() {
		}

		[TearDown]
		public void TearDownRoleTests() {
		}

		[Test]
		public void TestGetHashCode() {

			Privilege privilege1 = new Privilege( Privilege.Actions.Add, PRIVILEGE_CONTEXT );
			Privilege privilege2 = new Privilege( Privilege.Actions.Add, PRIVILEGE_CONTEXT );

			Hashtable hashtable = new Hashtable();

			hashtable.Add( privilege1, privilege1 );

			Assert.IsTrue( hashtable.Contains( privilege1 ) );
			// privilege2 was never added, so this holds only when Privilege's Equals and
			// GetHashCode treat the same action and context as the same key.
			Assert.IsTrue( hashtable.Contains( privilege2 ) );
		}

		#endregion
	}
}
