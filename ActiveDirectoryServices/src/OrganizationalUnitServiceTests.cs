/*
 * Creates a new organizational unit through OrganizationalUnitService and confirms it through
 * LookUpService, with both built from the ActiveDirectoryConnectionString app setting. A fresh
 * service is assigned before each test. The OU name is the current time, so each run adds a new OU
 * under OU_PARENTLOCATION.
 */
using System;
using NUnit.Framework;
using System.Threading;

namespace ActiveDirectoryServices
{
    [TestFixture]
    public class OrganizationalUnitServiceTests
    {
        #region attributes
        /// <summary>
        /// Read once when the class is initialised; null if the key is absent from appSettings.
        /// </summary>
        private static readonly string CONNECTION_STRING = System.Configuration.ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
        private const string OU_PARENTLOCATION = "OU=CreatedBy,OU=OUs,OU=NUnitTesting,DC=devquavizo,DC=example";
        /// <summary>
        /// Fourteen digits running from year to second, so two names collide only if they are
        /// created within the same second.
        /// </summary>
        private const string OU_UNIQUE_NAME_FORMAT = "yyyyMMddHHmmss";

        private OrganizationalUnitService i_ActiveDirectoryOUService;
        #endregion attributes

        #region SetUp and TearDown
        [SetUp]
        public void SetUpOrganizationalUnitServiceTests()
        {
            ActiveDirectoryOUService = new OrganizationalUnitService(CONNECTION_STRING);
        }

        [TearDown]
        public void TearDownOrganizationalUnitServiceTests()
        {
        }
        #endregion SetUp and TearDown

        #region CreateOrganizationalUnit

        [Test]
        [Ignore("Temp, server not responding")]
        public void TestCreateOrganizationalUnitFor()
        {
            // Any OU name taken before this test began is then at least a second older, so the
            // timestamp below cannot equal it.
            Thread.Sleep(1000);
            string ouName = DateTime.Now.ToString(OU_UNIQUE_NAME_FORMAT);
            ActiveDirectoryOUService.CreateOrganizationalUnitFor(ouName, OU_PARENTLOCATION);
            LookUpService searchService = new LookUpService(CONNECTION_STRING);
            Assert.IsTrue(searchService.DoesOrganizationalUnitExists(ouName, OU_PARENTLOCATION));
        }

        #endregion CreateOrganizationalUnit

        #region Properties

        private OrganizationalUnitService ActiveDirectoryOUService
        {
            get { return i_ActiveDirectoryOUService; }
            set { i_ActiveDirectoryOUService = value; }
        }

        #endregion Properties
    }
}
