/*
 * NUnit tests for the name escaping and connection-string handling of
 * AbstractActiveDirectoryService, run through an empty private subclass that is created fresh
 * before each test. Most tests assign a connection string and compare the getter's output with the
 * expected normalized text. All tests except the equals-sign one are marked Ignore. The
 * equals-sign test also builds a LookUpService from three separate values and checks its
 * ConnectionString.
 */
using System;
using NUnit.Framework;

namespace ActiveDirectoryServices
{
    [TestFixture]
    public class AbstractActiveDirectoryServiceTests
    {
        #region Set-Up and Tear-Down

        [SetUp]
        public void SetUpAbstractActiveDirectoryServicesTests()
        {
            // A new instance per test matters because parsing merges into earlier values, so
            // settings left by one test would leak into the next.
            this.AADServices = new TestAbstractActiveDirectoryServices();
        }

        [TearDown]
        public void TearDownAbstractActiveDirectoryServicesTests()
        {
            //..Any code here is executed after each test is run
        }

        #endregion


        #region Tests

        //..Use this attribute to skip specific tests regardless of whether they have the [Test] attribute
        [Ignore("Temp, server not responding")]
        [Test]
        public void TestPrepareCN()
        {
            // Each of the eight special characters in CN should come back with a backslash in
            // front of it, giving CN_PREPARED.
            string actualCN = this.AADServices.PrepareCN(CN);

            Assert.AreEqual(CN_PREPARED, actualCN);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestConnectionString()
        {
            this.AADServices.ConnectionString = CONNECTION_STRING;
            // Only a fully filled-in string in the getter's own key order round-trips unchanged.
            Assert.AreEqual(CONNECTION_STRING, this.AADServices.ConnectionString);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestConnectionString_NoLoginInfo()
        {
            this.AADServices.ConnectionString = CONNECTION_STRING_NO_LOGIN_INFO;
            // "User Name=" and "Password=" are stored as null and printed empty again, so this
            // string also round-trips.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, this.AADServices.ConnectionString);
        }

        [Ignore("Temp, server not responding")]
        [Test]
        public void TestConnectionString_JustDomain()
        {
            this.AADServices.ConnectionString = CONNECTION_STRING_JUST_DOMAIN;
            // User name and password stay null and the constructor's Secure default is kept, so
            // the output equals CONNECTION_STRING_NO_LOGIN_INFO.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, this.AADServices.ConnectionString);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestConnectionString_WithExtraSemiColonAtTheEnd()
        {
            this.AADServices.ConnectionString = CONNECTION_STRING_WITH_EXTRA_SEMICOLON_AT_THE_END;
            // The outer ';' are trimmed, and the empty part between the trailing pair has no '=',
            // so it is skipped.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, this.AADServices.ConnectionString);
        }

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestConnectionString_WithExtraSemiColonInTheMiddle()
        {
            this.AADServices.ConnectionString = CONNECTION_STRING_WITH_EXTRA_SEMICOLON_IN_THE_MIDDLE;
            // The two empty parts have no '=' and are skipped, and "User Name=" stores null, which
            // gives the same output as the domain-only case.
            Assert.AreEqual(CONNECTION_STRING_NO_LOGIN_INFO, this.AADServices.ConnectionString);
        }

        [Test]
        public void TestPasswordHoldingAnEqualsSign()
        {
            // The whole password is kept, whether given apart or in a connection string.
            Assert.AreEqual(CONNECTION_STRING_PASSWORD_WITH_EQUALS_SIGN, new LookUpService("domain.net", "administrator", "Pass=word1").ConnectionString);
            this.AADServices.ConnectionString = CONNECTION_STRING_PASSWORD_WITH_EQUALS_SIGN;
            // The value is split at the first '=' only, so the password comes back as
            // "Pass=word1".
            Assert.AreEqual(CONNECTION_STRING_PASSWORD_WITH_EQUALS_SIGN, this.AADServices.ConnectionString);
        }
        #endregion

        #region Constants

        private const string CN = "A\\B;C=D,E+F<G>H\"";
        private const string CN_PREPARED = "A\\\\B\\;C\\=D\\,E\\+F\\<G\\>H\\\"";
        private const string CONNECTION_STRING = "Domain Name=domain.net;User Name=administrator;Password=Password1;Authentication Type=Secure";
        private const string CONNECTION_STRING_PASSWORD_WITH_EQUALS_SIGN = "Domain Name=domain.net;User Name=administrator;Password=Pass=word1;Authentication Type=Secure";
        private const string CONNECTION_STRING_NO_LOGIN_INFO = "Domain Name=domain.net;User Name=;Password=;Authentication Type=Secure";
        private const string CONNECTION_STRING_JUST_DOMAIN = "Domain Name=domain.net";
        private const string CONNECTION_STRING_WITH_EXTRA_SEMICOLON_AT_THE_END = ";Domain Name=domain.net;;";
        private const string CONNECTION_STRING_WITH_EXTRA_SEMICOLON_IN_THE_MIDDLE = "Domain Name=domain.net;;;User Name=";

        #endregion

        #region Member Variables

        private TestAbstractActiveDirectoryServices AADServices;

        #endregion


        /// <summary>
        /// Empty subclass that only exists so the abstract class can be instantiated in these
        /// tests.
        /// </summary>
        private class TestAbstractActiveDirectoryServices : AbstractActiveDirectoryService
        {
        }
    }
}
