/*
 * NUnit tests for ActiveDirectoryConnectionStrings covering the constructors, Add, PDC lookup,
 * failover filtering, sort order and serialization back to strings. The constants are complete
 * connection strings that differ in domain, failover order, PDC flag and use in failover. Set up
 * and tear down do nothing, and each test builds its own collection.
 */
using System;
using System.DirectoryServices;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
	[TestFixture]
	public class ActiveDirectoryConnectionStringsTests
	{
		#region Constants

		/// <summary>
		/// Strings 1 to 4 carry failover orders 4, 3, 2 and 1, so string 4 sorts first.
		/// </summary>
		private const string CONNECTION_STRING_1 = "Domain Name=domain1.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=4;Is PDC=False;Failover PDC Call=False";
		private const string CONNECTION_STRING_2 = "Domain Name=domain2.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=3;Is PDC=False;Failover PDC Call=False";
		private const string CONNECTION_STRING_3 = "Domain Name=domain3.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=2;Is PDC=False;Failover PDC Call=False";
		private const string CONNECTION_STRING_4 = "Domain Name=domain4.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=1;Is PDC=False;Failover PDC Call=False";
		/// <summary>
		/// Shares domain4.net with string 4 but has order 10, so CompareTo tells the two apart and
		/// both can be keys in the same sorted list.
		/// </summary>
		private const string CONNECTION_STRING_PDC = "Domain Name=domain4.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=10;Is PDC=True;Failover PDC Call=False";
		/// <summary>
		/// Identical to the PDC string except for Use In Failover=False, which keeps it out of the
		/// failover list but not out of the PDC lookup.
		/// </summary>
		private const string CONNECTION_STRING_PDC_DONT_FAILOVER = "Domain Name=domain4.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=False;Failover Order=10;Is PDC=True;Failover PDC Call=False";

		#endregion

		#region Set Up / Tear Down

		[SetUp]
		public void SetUpActiveDirectoryConnectionStringsTests() { }

		[TearDown]
		public void TearDownActiveDirectoryConnectionStringsTests() { }
		
		#endregion

		#region Tests

		[Test]
		public void TestCtor_NoParams() {
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			// An empty collection yields an empty failover list instead of throwing.
			Assert.AreEqual(0, connectionStrings.FailoverConnectionStrings.Count);
		}

		[Test]
		public void TestCtor_OneConnectionString() {
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings(CONNECTION_STRING_1);
			Assert.AreEqual(1, connectionStrings.FailoverConnectionStrings.Count);
		}

		[Test]
		public void TestCtor_ListOfConnectionStrings() {
			System.Collections.Generic.List<string> connectionStringsList = new System.Collections.Generic.List<string>();
			connectionStringsList.Add(CONNECTION_STRING_1);
			connectionStringsList.Add(CONNECTION_STRING_2);
			connectionStringsList.Add(CONNECTION_STRING_3);
			connectionStringsList.Add(CONNECTION_STRING_4);
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings(connectionStringsList);
			Assert.AreEqual(4, connectionStrings.FailoverConnectionStrings.Count);
		}

		[Test]
		public void TestAdd() {
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			Assert.AreEqual(2, connectionStrings.FailoverConnectionStrings.Count);
		}

		[Test]
		public void TestProperty_PDC() {
			// This is a separate instance parsed from the same text; AreEqual passes through the
			// Equals override because the failover order (10) and the domain match.
			ActiveDirectoryConnectionString expectedPDC = new ActiveDirectoryConnectionString(CONNECTION_STRING_PDC);

			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			connectionStrings.Add(CONNECTION_STRING_PDC);
			connectionStrings.Add(CONNECTION_STRING_4);

			Assert.AreEqual(expectedPDC, connectionStrings.PDC);
		}

		[Test]
		public void TestProperty_PDC_NotSpecified() {
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			connectionStrings.Add(CONNECTION_STRING_3);

			// None of these strings sets Is PDC=True, so the lookup falls through to null.
			Assert.AreEqual(null, connectionStrings.PDC);
		}

		[Test]
		public void TestProperty_FailoverConnectionStrings_woPDC() {
			ActiveDirectoryConnectionString connectionString3 = new ActiveDirectoryConnectionString(CONNECTION_STRING_3);
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			connectionStrings.Add(CONNECTION_STRING_3);
			connectionStrings.Add(CONNECTION_STRING_4);
			Assert.AreEqual(4, connectionStrings.FailoverConnectionStrings.Count);
			// ContainsKey finds a separately parsed instance because SortedList locates keys
			// through CompareTo, which returns 0 when order and domain match.
			Assert.IsTrue(connectionStrings.FailoverConnectionStrings.ContainsKey(connectionString3));
		}

		[Test]
		public void TestProperty_FailoverConnectionStrings_wPDC_Include_In_Failover() {
			ActiveDirectoryConnectionString PDCConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_PDC);
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			connectionStrings.Add(CONNECTION_STRING_3);
			connectionStrings.Add(CONNECTION_STRING_4);
			connectionStrings.Add(CONNECTION_STRING_PDC);
			Assert.AreEqual(5, connectionStrings.FailoverConnectionStrings.Count);
			// A PDC entry with Use In Failover=True counts as a failover target like any other
			// entry, giving five entries.
			Assert.IsTrue(connectionStrings.FailoverConnectionStrings.ContainsKey(PDCConnectionString));
		}

		[Test]
		public void TestProperty_FailoverConnectionStrings_wPDC_NotIncluded_In_Failover() {
			ActiveDirectoryConnectionString PDCConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_PDC_DONT_FAILOVER);
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			connectionStrings.Add(CONNECTION_STRING_3);
			connectionStrings.Add(CONNECTION_STRING_4);
			connectionStrings.Add(CONNECTION_STRING_PDC_DONT_FAILOVER);
			// The excluded PDC entry leaves only strings 1 to 4 in the list.
			Assert.AreEqual(4, connectionStrings.FailoverConnectionStrings.Count);
			Assert.IsNotNull(connectionStrings.FailoverConnectionStrings.ContainsKey(PDCConnectionString));
		}

		[Test]
		public void TestProperty_FailoverConnectionStrings_SortOrder() {
			// Expected order by failover order: 1, 2, 3, 4, then the PDC at 10.
			ActiveDirectoryConnectionString[] connectionStrings = new ActiveDirectoryConnectionString[5];
			connectionStrings[0] = new ActiveDirectoryConnectionString(CONNECTION_STRING_4);
			connectionStrings[1] = new ActiveDirectoryConnectionString(CONNECTION_STRING_3);
			connectionStrings[2] = new ActiveDirectoryConnectionString(CONNECTION_STRING_2);
			connectionStrings[3] = new ActiveDirectoryConnectionString(CONNECTION_STRING_1);
			connectionStrings[4] = new ActiveDirectoryConnectionString(CONNECTION_STRING_PDC);
			ActiveDirectoryConnectionStrings ADConnectionStrings = new ActiveDirectoryConnectionStrings();
			// Entries are added out of order so that the assertion checks the sort rather than
			// insertion order.
			ADConnectionStrings.Add(CONNECTION_STRING_1);
			ADConnectionStrings.Add(CONNECTION_STRING_4);
			ADConnectionStrings.Add(CONNECTION_STRING_PDC);
			ADConnectionStrings.Add(CONNECTION_STRING_2);
			ADConnectionStrings.Add(CONNECTION_STRING_3);
			Assert.AreEqual(5, ADConnectionStrings.FailoverConnectionStrings.Count);
			int i = 0;
			// Keys enumerate in ascending CompareTo order; each pair is compared with the Equals
			// override.
			foreach (ActiveDirectoryConnectionString connectionString in ADConnectionStrings.FailoverConnectionStrings.Keys) {
				Assert.AreEqual(connectionStrings[i++], connectionString);
			}
		}

		[Test]
		public void TestToList() {
			ActiveDirectoryConnectionStrings connectionStrings = new ActiveDirectoryConnectionStrings();
			connectionStrings.Add(CONNECTION_STRING_1);
			connectionStrings.Add(CONNECTION_STRING_2);
			// The constants use exactly the key order and value spelling of
			// CONNECTION_STRING_FORMAT ("Secure", "True"/"False"), so ToList regenerates text
			// identical to the input.
			Assert.IsTrue(connectionStrings.ToList().Contains(CONNECTION_STRING_1));
			Assert.IsTrue(connectionStrings.ToList().Contains(CONNECTION_STRING_2));
		}

		#endregion
	}
}
