/*
 * NUnit tests that check how a Facility is built, what it reports, how it finds its region, market
 * and division through organizational relationships, how it searches by code, and how it compares
 * for equality. SetUp builds a fresh shared facility with the Central time zone before each test,
 * and TearDown drops it afterwards. Most other tests build their own facilities, passing null for
 * the time zone.
 */
using System;

using NUnit.Framework;

using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Time;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties {
  /// <summary>
  /// Tests for the Facility object.
  /// </summary>
  [TestFixture]
  public class FacilityTests {
    private const string FACILITY_TYPE = "Facility";
    private const string TEST_CODE = "TestCode";
    private const string TEST_CODE_BMC = "BMC";
    private const string TEST_CONTAINS_FACILITY = "TestContainsFacility";
    private const string TEST_NAME = "TestName";
    private const string TEST_NAME_ZENVATRA = "Zenvatra Medical Center";
    private const string TEST_TIME_ZONE_NAME = "CST";
    private const long TEST_OID = 253;
    private const string MSG_ELEMENT_NOT_FOUND = "The {0} element was expected but not located in the object graph.";
    private const string MSG_ELEMENT_FOUND = "The {0} element was not expected but was located in the object graph.";
    private const string MSG_WRONG_ATTRIBUTE_VALUE = "Wrong value for <{0}>";
    private const string MSG_WRONG_NUMBER_OF_RECORDS = "Expecting Different Number of records for <{0}>";
    private const string EXPECTED_OBJECTS_EQUALS = "Expecting objects to be equal";
    private const string EXPECTED_OBJECTS_DIFFERENT = "Expecting objects not to be equal";
    private const string MSG_INCORRECT_ROOT_FOUND = "Found {0} when searching for root {1}";

    /// <summary>
    /// Backing field for the TestFacility property. It is replaced before every test, so a test
    /// that changes it does not affect the others.
    /// </summary>
    private Facility i_TestFacility;

    #region "Set-up and Tear-down Interface" Region
    [SetUp]
    public void SetUpFacilityTests() {
      // The Central time zone given here is what TestFacilityProperties expects to read back as
      // the standard name "CST".
      TestFacility = new Facility(TEST_CODE, TEST_NAME, USTimeZone.CentralTimeZone());
    }

    [TearDown]
    public void TearDownFacilityTests() { 
      TestFacility = null;
    }
    #endregion
    
    [Test]
    public void TestConstructors() {
      Assert.IsNotNull(TestFacility, "Facility object cannot be null.");
      Assert.IsNotNull(TestFacility.Type, "Expecting to see Type not null");
      // A facility should carry an organizational type whose description is "Facility" without the
      // caller ever supplying one.
      Assert.AreEqual(FACILITY_TYPE, TestFacility.Type.Description, "Expecting type description to be 'Facility'");
     
      // The persistence constructor takes the oid and version before the code, name and time zone.
      Facility test = new Facility(TEST_OID, PersistentModel.NEW_VERSION, TEST_CODE_BMC, TEST_NAME_ZENVATRA, USTimeZone.CentralTimeZone());
      Assert.AreEqual(TEST_OID, test.Oid, string.Format("Oid should be {0}", TEST_OID));                       
      Assert.AreEqual(TEST_CODE_BMC, test.Code, string.Format("HSP Code should be {0}", TEST_CODE_BMC));
      Assert.AreEqual(TEST_NAME_ZENVATRA, test.Name, string.Format("Facility Name should be {0}", TEST_NAME_ZENVATRA));
      Assert.AreEqual(TEST_TIME_ZONE_NAME, test.TimeZone.StandardName, string.Format("TimeZone should be {0}", TEST_TIME_ZONE_NAME));
      
      // Here no time zone is passed, yet the test still expects "CST", so this constructor is
      // expected to fall back to the Central zone.
      test = new Facility(TEST_OID, PersistentModel.NEW_VERSION, TEST_CODE_BMC, TEST_NAME_ZENVATRA);
      Assert.AreEqual(TEST_TIME_ZONE_NAME, test.TimeZone.StandardName, string.Format("TimeZone should be {0}", TEST_TIME_ZONE_NAME));      
      
    }                

    [Test]
    public void TestFacilityProperties() {
      Assert.AreEqual(TEST_CODE, TestFacility.Code, string.Format(MSG_WRONG_ATTRIBUTE_VALUE, TEST_CODE));
      Assert.AreEqual(TEST_NAME, TestFacility.Name, string.Format(MSG_WRONG_ATTRIBUTE_VALUE, TEST_NAME));
      Assert.AreEqual(TEST_TIME_ZONE_NAME, TestFacility.TimeZone.StandardName, string.Format(MSG_WRONG_ATTRIBUTE_VALUE, TEST_TIME_ZONE_NAME));
      Assert.IsNotNull(TestFacility.Type, "Expecting to see Type not null");
      Assert.AreEqual(FACILITY_TYPE, TestFacility.Type.Description, "Expecting type description to be 'Facility'");
    }

    [Test]
    public void TestRoots() {
      // Builds a chain of relationships: division above market, market above region, and region
      // above facility. Each relationship is added to both of its ends, so the chain can be
      // followed from the facility upward.
      Facility facility = new Facility("123", "Test Facility", null);
      OrganizationalUnit region = new OrganizationalUnit("r", "Test Region", "Region");
      // Market and division reuse the region's code and name and differ only in their type
      // description. The lookups below must therefore find the right ancestor by type, not by code
      // or name.
      OrganizationalUnit market = new OrganizationalUnit("r", "Test Region", "Market");
      OrganizationalUnit division = new OrganizationalUnit("r", "Test Region", "Division");
      OrganizationalRelationship parentElement = new OrganizationalRelationship(division, market);

      division.AddRelationship(parentElement);
      market.AddRelationship(parentElement);

      parentElement = new OrganizationalRelationship(market, region);
      market.AddRelationship(parentElement);
      region.AddRelationship(parentElement);

      parentElement = new OrganizationalRelationship(region, facility);
      region.AddRelationship(parentElement);
      facility.AddRelationship(parentElement);

      // AreSame asserts reference identity, so each lookup must return the exact object built
      // above, not an equal copy.
      Assert.AreSame(region, facility.Region(), string.Format(MSG_INCORRECT_ROOT_FOUND, facility.Region(), region));
      Assert.AreSame(market, facility.Market(), string.Format(MSG_INCORRECT_ROOT_FOUND, facility.Market(), market));
      Assert.AreSame(division, facility.Division(), string.Format(MSG_INCORRECT_ROOT_FOUND, facility.Division(), division));
    }

    [Test]
    public void TestChangingType() {
      Assert.AreEqual(FACILITY_TYPE, TestFacility.Type.Description, "Expecting type description to be 'Facility'");      

      // After Type is set to a "Division" type, the description is still expected to read
      // "Facility", so the assignment must not change the facility's type.
      TestFacility.Type = new OrganizationalUnitType("Division");
      Assert.AreEqual(FACILITY_TYPE, TestFacility.Type.Description, "Expecting type description to be 'Facility'");      
    }

    [Test]
    public void TestSearching() {
      Facility facility = new Facility("FC1", "Test Facility", null);

      // Searching by the facility's own code, "FC1", is expected to return a unit. An unknown code
      // such as "FC2" is expected to return null.
      Assert.IsNotNull(facility.UnitWith("FC1"), string.Format(MSG_ELEMENT_NOT_FOUND, facility.UnitWith("FC1")));
      Assert.IsNull(facility.UnitWith("FC2"), string.Format(MSG_ELEMENT_FOUND, facility.UnitWith("FC2")));
    }

    public void TestEqual() {
      Facility first = new Facility(TEST_CODE, TEST_NAME, null);
      Facility second = new Facility(TEST_CODE, TEST_NAME_ZENVATRA, null);

      Assert.AreEqual(first, first, EXPECTED_OBJECTS_EQUALS);
      Assert.AreEqual(second, second, EXPECTED_OBJECTS_EQUALS);
      Assert.AreEqual(first, second, EXPECTED_OBJECTS_EQUALS);
      Assert.IsTrue(!Object.ReferenceEquals(first, second), "Object references should be different");
    }

    [Test]
    public void TestNotEqual() {
      Facility first = new Facility(TEST_CODE, TEST_NAME, null);
      // Both the code and the name differ, so the two facilities must not be equal.
      Facility second = new Facility(TEST_CODE_BMC, TEST_NAME_ZENVATRA, null);

      Assert.IsTrue(!first.Equals(second), EXPECTED_OBJECTS_DIFFERENT);
      Assert.IsTrue(!Object.ReferenceEquals(first, second), "Object references should be different");
    }

    [Test]
    public void TestEqualWithSpacesInHSPCode() {
      Facility first = new Facility(TEST_CODE, TEST_NAME, null);
      // The second code has a trailing space, and the facilities are still expected to be equal. A
      // trailing space in the code therefore must not affect equality.
      Facility second = new Facility("TestCode " , TEST_NAME, null);

      Assert.IsTrue(first.Equals(second), EXPECTED_OBJECTS_DIFFERENT);
      Assert.IsTrue(!Object.ReferenceEquals(first, second), "Object references should be different");
    }

    [Test]
    public void TestEqualWithForeignObject() {
      Facility first = new Facility(TEST_CODE, TEST_NAME, null);
      // A plain object that is not a Facility must never compare equal to one.
      object second = new object();

      Assert.IsTrue(!first.Equals(second), EXPECTED_OBJECTS_DIFFERENT);
      Assert.IsTrue(!Object.ReferenceEquals(first, second), "Object references should be different");
    }

    [Test]
    public void TestEqualWithNull() {
      Facility first = new Facility(TEST_CODE, TEST_NAME, null);
      // The test expects a facility with empty code and name to be unequal to a populated one, and
      // comparing with a null reference to return false rather than throw.
      Facility second = new Facility(string.Empty, string.Empty, null);
      object third = null;

      Assert.IsTrue(!first.Equals(second), EXPECTED_OBJECTS_DIFFERENT);
      Assert.IsTrue(!first.Equals(third), EXPECTED_OBJECTS_DIFFERENT);
    }

    private Facility TestFacility {
      get { return i_TestFacility; }
      set { i_TestFacility = value; }
    }
  }
}
