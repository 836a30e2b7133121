/*
 * NUnit tests for ActiveDirectoryConnectionString, which is built from a semicolon-separated list
 * of Key=Value pairs. Each test builds a new instance from one of the constant strings below. It
 * then checks the value behaviour (CompareTo, Equals, GetHashCode), the ConnectionString property
 * rebuilt from the parsed fields, or one typed property. Inputs with stray semicolons or missing
 * keys are expected to come back as the full key list with defaults filled in. A key whose value
 * cannot be parsed must raise ConfigurationException naming that key.
 */
using System;
using System.Collections;
using System.DirectoryServices;
// NUnit Namespaces
using NUnit.Framework;
// Custom Namespaces
using ActiveDirectoryServices.Exceptions;

namespace ActiveDirectoryServices
{
	[TestFixture]
	public class ActiveDirectoryConnectionStringTests
	{
        #region CLASS ATTRIBUTES

        /// <summary>
        /// Baseline input: all eight keys, in the order the ConnectionString property is expected
        /// to reproduce them, so this string must round-trip unchanged.
        /// </summary>
        private const string CONNECTION_STRING = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=0;Is PDC=False;Failover PDC Call=False";
        /// <summary>
        /// Same keys with empty user name and password. It is also the normalised form expected
        /// from the partial and semicolon-padded inputs below. Those tests therefore pin the
        /// defaults: Authentication Type=Secure, Use In Failover=True, Failover Order=0 and both
        /// PDC flags False.
        /// </summary>
        private const string CONNECTION_STRING_NO_LOGIN_INFO = "Domain Name=domain.net;User Name=;Password=;Authentication Type=Secure;Use In Failover=True;Failover Order=0;Is PDC=False;Failover PDC Call=False";
        private const string CONNECTION_STRING_JUST_DOMAIN = "Domain Name=domain.net";
        /// <summary>
        /// Leading, doubled and trailing semicolons produce empty segments, which the parser is
        /// expected to skip rather than reject.
        /// </summary>
        private const string CONNECTION_STRING_WITH_EXTRA_SEMICOLON_AT_THE_END = ";Domain Name=domain.net;;";
        /// <summary>
        /// Empty segments between pairs, plus a key with an empty value; that empty User Name must
        /// give the same result as leaving the key out.
        /// </summary>
        private const string CONNECTION_STRING_WITH_EXTRA_SEMICOLON_IN_THE_MIDDLE = "Domain Name=domain.net;;;User Name=";
        /// <summary>
        /// Along with Authentication Type=None this sets Use In Failover=False; only
        /// AuthenticationType is asserted for this string.
        /// </summary>
        private const string CONNECTION_STRING_AUTHENTICATION_NONE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=None;Use In Failover=False;Failover Order=0;Is PDC=False;Failover PDC Call=False";
        /// <summary>
        /// Besides Use In Failover=False this sets both PDC flags True; only UseInFailover is
        /// asserted for this string.
        /// </summary>
        private const string CONNECTION_STRING_USE_IN_FAILOVER_FALSE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=False;Failover Order=0;Is PDC=True;Failover PDC Call=True";
        private const string CONNECTION_STRING_FAILOVER_ORDER_5 = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=False;Failover Order=5;Is PDC=False;Failover PDC Call=False";
        private const string CONNECTION_STRING_ISPDC_TRUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=False;Failover Order=0;Is PDC=True;Failover PDC Call=False";
        private const string CONNECTION_STRING_FAILOVER_PDC_CALL_TRUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=False;Failover Order=0;Is PDC=False;Failover PDC Call=True";
        /// <summary>
        /// Each BADVALUE string differs from CONNECTION_STRING in exactly one key, so the expected
        /// exception message ties the failure to that key alone.
        /// </summary>
        private const string CONNECTION_STRING_AUTHENTICATION_TYPE_BADVALUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=BadValue;Use In Failover=True;Failover Order=0;Is PDC=False;Failover PDC Call=False";
        private const string CONNECTION_STRING_USE_IN_FAILOVER_BADVALUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=BadValue;Failover Order=0;Is PDC=False;Failover PDC Call=False";
        /// <summary>
        /// "No" is not an integer, so reading Failover Order must fail.
        /// </summary>
        private const string CONNECTION_STRING_FAILOVER_ORDER_BADVALUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=No;Is PDC=False;Failover PDC Call=False";
        private const string CONNECTION_STRING_ISPDC_BADVALUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=0;Is PDC=BadValue;Failover PDC Call=False";
        private const string CONNECTION_STRING_FAILOVER_PDC_CALL_BADVALUE = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure;Use In Failover=True;Failover Order=0;Is PDC=False;Failover PDC Call=BadValue";
        /// <summary>
        /// Expected property values when parsing CONNECTION_STRING.
        /// </summary>
        private const string DOMAIN_NAME = "domain.net";
        private const string PASSWORD = "Password1";
		private const string USER_NAME = "administrator";

		/// <summary>
		/// One field is shared by all tests in the fixture, but each test assigns it before use, so
		/// no state carries from one test to the next.
		/// </summary>
		private ActiveDirectoryConnectionString ADConnectionString;

		#endregion //CLASS ATTRIBUTES
		/// <summary>
		/// Empty because each test constructs everything it needs.
		/// </summary>
		[SetUp]
		public void SetUpAbstractActiveDirectoryServicesTests()
		{
		}

		[TearDown]
		public void TearDownAbstractActiveDirectoryServicesTests()
		{
		}

		#region CONSTRUCTORS
		#endregion //CONSTRUCTORS

        #region TEST PUBLIC METHODS

        [Test]
        public void TestCompareTo()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            ActiveDirectoryConnectionString testObject = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            // A result of 0 shows that two separate instances built from the same text compare as
            // equal by value, not by reference.
            Assert.AreEqual(0, ADConnectionString.CompareTo(testObject));
        }

        [Test]
        public void TestEquals()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            // Typed as object so the call binds to Equals(object) rather than any typed overload.
            object testObject = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.IsTrue(ADConnectionString.Equals(testObject));
        }

        [Test]
        public void TestGetHashCode()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            object testObject = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Hashtable testHashtable = new Hashtable();
            // The key and value are the same instance; only the key matters for the lookup below.
            testHashtable.Add(ADConnectionString, ADConnectionString);

            // Hashtable.Contains looks up by GetHashCode and then confirms with Equals. Finding a
            // separate instance therefore shows both methods agree for equal values; a
            // reference-based hash would make this fail.
            Assert.IsTrue(testHashtable.Contains(testObject));
        }
        #endregion //TestPUBLIC METHODS

        #region TEST PROPERTIES
        [Test]
        public void TestConnectionString()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            // The rebuilt string must match the input exactly, including key order and the
            // True/False spelling.
            Assert.AreEqual(CONNECTION_STRING, ADConnectionString.ConnectionString);
        }

        [Test]
        public void TestConnectionString_NoLoginInfo()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_NO_LOGIN_INFO);

            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, ADConnectionString.ConnectionString);
        }
        [Test]
        public void TestConnectionString_JustDomain()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_JUST_DOMAIN);

            // Only the domain is given, yet the rebuilt string is expected to list every key, with
            // the missing ones at their defaults.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, ADConnectionString.ConnectionString);
        }
        [Test]
        public void TestConnectionString_WithExtraSemiColonAtTheEnd()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_WITH_EXTRA_SEMICOLON_AT_THE_END);

            // The empty segments leave no trace in the rebuilt string.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, ADConnectionString.ConnectionString);
        }
        [Test]
        public void TestConnectionString_WithExtraSemiColonInTheMiddle()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_WITH_EXTRA_SEMICOLON_IN_THE_MIDDLE);

            // Expected to equal the no-login form, so an empty User Name is treated the same as an
            // absent one.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, ADConnectionString.ConnectionString);
        }

        /// <summary>
        /// ExpectedException passes only if the constructor throws ConfigurationException with
        /// exactly this message. The same pattern repeats below for each key that has a typed
        /// value.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ConfigurationException), ExpectedMessage = "The \"Authentication Type\" contains an invalid value in the connection string!")]
        public void TestConnectionString_AuthenticationTypeBadValue()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_AUTHENTICATION_TYPE_BADVALUE);
        }
        [Test]
        [ExpectedException(typeof(ConfigurationException), ExpectedMessage = "The \"Use In Failover\" contains an invalid value in the connection string!")]
        public void TestConnectionString_UseInFailoverBadValue()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_USE_IN_FAILOVER_BADVALUE);
        }
        [Test]
        [ExpectedException(typeof(ConfigurationException), ExpectedMessage = "The \"Failover Order\" contains an invalid value in the connection string!")]
        public void TestConnectionString_FailoverOrderBadValue()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_FAILOVER_ORDER_BADVALUE);
        }
        [Test]
        [ExpectedException(typeof(ConfigurationException), ExpectedMessage = "The \"Is PDC\" contains an invalid value in the connection string!")]
        public void TestConnectionString_IsPDCBadValue()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_ISPDC_BADVALUE);
        }
        [Test]
        [ExpectedException(typeof(ConfigurationException), ExpectedMessage = "The \"Failover PDC Call\" contains an invalid value in the connection string!")]
        public void TestConnectionString_FailoverPDCCallBadValue()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_FAILOVER_PDC_CALL_BADVALUE);
        }

        [Test]
        public void TestProperty_DomainName()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.AreEqual(DOMAIN_NAME, ADConnectionString.DomainName);
        }

        [Test]
        public void TestProperty_ActiveDirectoryUserName()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.AreEqual(USER_NAME, ADConnectionString.ActiveDirectoryUserName);
        }

        [Test]
        public void TestProperty_Password()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.AreEqual(PASSWORD, ADConnectionString.Password);

            // A password may hold '='.
            ADConnectionString = new ActiveDirectoryConnectionString("Domain Name=domain.net;Password=Pass=word1");
            // The test expects the pair to split at the first '=' only, keeping the rest of the
            // segment as the value.
            Assert.AreEqual("Pass=word1", ADConnectionString.Password);
        }

        [Test]
        public void TestProperty_AuthenticationType_Secure()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            // The text value maps to the System.DirectoryServices AuthenticationTypes member of
            // the same name.
            Assert.AreEqual(AuthenticationTypes.Secure, ADConnectionString.AuthenticationType);
        }
        [Test]
        public void TestProperty_AuthenticationType_None()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_AUTHENTICATION_NONE);

            Assert.AreEqual(AuthenticationTypes.None, ADConnectionString.AuthenticationType);
        }

        [Test]
        public void TestProperty_UseInFailover_True()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            // Use In Failover=True in the baseline is read as a bool.
            Assert.IsTrue(ADConnectionString.UseInFailover);
        }
        [Test]
        public void TestProperty_UseInFailover_False()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_USE_IN_FAILOVER_FALSE);

            Assert.IsFalse(ADConnectionString.UseInFailover);
        }

        [Test]
        public void TestProperty_FailoverOrder_0()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.AreEqual(0, ADConnectionString.FailoverOrder);
        }
        [Test]
        public void TestProperty_FailoverOrder_5()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_FAILOVER_ORDER_5);

            // Failover Order is parsed as an integer. The baseline gives 0 and this string gives
            // 5, showing the value is actually read and not just defaulted.
            Assert.AreEqual(5, ADConnectionString.FailoverOrder);
        }

        [Test]
        public void TestProperty_IsPDC_False()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.IsFalse(ADConnectionString.IsPDC);
        }
        [Test]
        public void TestProperty_IsPDC_True()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_ISPDC_TRUE);

            // The baseline has Is PDC=False, so this string is needed to show the flag can be set.
            Assert.IsTrue(ADConnectionString.IsPDC);
        }

        [Test]
        public void TestProperty_FailoverPDCCall_False()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING);

            Assert.IsFalse(ADConnectionString.FailoverPDCCall);
        }
        [Test]
        public void TestProperty_FailoverPDCCall_True()
        {
            ADConnectionString = new ActiveDirectoryConnectionString(CONNECTION_STRING_FAILOVER_PDC_CALL_TRUE);

            // The baseline has Failover PDC Call=False, so this string shows the flag is read
            // independently of Is PDC.
            Assert.IsTrue(ADConnectionString.FailoverPDCCall);
        }

        #endregion //TEST PROPERTIES
	}
}
