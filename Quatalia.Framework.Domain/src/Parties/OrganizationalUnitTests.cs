/*
 * NUnit tests pin down how OrganizationalUnit and Facility behave: their constructor defaults,
 * their Equals rules, and how a parent/child tree is navigated. Each test builds its own objects,
 * so no state passes between tests, and the empty SetUp and TearDown hooks have nothing to prepare
 * or release. The structural tests share one tree built by CreateTestHierarchy and wired by
 * ConnectLevels. They find members in the lists the units return by using OrganizationalUnitWith.
 * The equality tests set Equals, which is keyed on code and type, against ==, which the assertions
 * expect to be false for distinct instances.
 */
using System;
using System.Collections;
using System.Web;

using NUnit.Framework;

using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Persistence;


namespace Quatalia.Framework.Domain.Parties {
	/// <summary>
	/// <p>Title: OrganizationalUnitTests</p>
	/// <p>Description: Test fixture for the organization domain object model</p>
	/// </summary>
	[TestFixture]
    public class OrganizationalUnitTests {

        /// <summary>
        /// {0} receives the code that UnitWith was asked to locate.
        /// </summary>
        private const string MSG_ELEMENT_NOT_FOUND = "The {0} element was expected but not located in the object graph.";

		#region SetUp & TearDown
		
		[SetUp]
		public void SetUpOrganizationalUnitTests() {
		}

		[TearDown]
		public void TearDownOrganizationalUnitTests() {}

		#endregion

		#region Constructors & FRAMEWORK methods

		[Test]
		public void TestEmptyConstructor() {
			// With no arguments, code and name are expected to be empty strings rather than null,
			// and a Type object still exists with an empty description.
			OrganizationalUnit unit = new OrganizationalUnit();
			Assert.AreEqual( true, unit.Active );
			Assert.AreEqual( String.Empty, unit.Code );
			Assert.AreEqual( String.Empty, unit.Name );
			Assert.IsNotNull( unit.Type );
			Assert.AreEqual( String.Empty, unit.Type.Description );
			Assert.IsTrue( unit.HasVersion( PersistentModel.NEW_VERSION ) );
			Assert.AreEqual( PersistentModel.NEW_OID, unit.Oid );
		}

		[Test]
		public void TestConstructorWithoutOID() {
			// The three arguments are code, name and type description, and the unit keeps the new
			// OID and version markers.
			OrganizationalUnit unit = new OrganizationalUnit( "TEST", "Test Region", "Region" );
			Assert.AreEqual( true, unit.Active );
			Assert.AreEqual( "TEST", unit.Code );
			Assert.AreEqual( "Test Region", unit.Name );
			Assert.IsNotNull( unit.Type );
			Assert.AreEqual( "Region", unit.Type.Description );
			Assert.IsTrue( unit.HasVersion( PersistentModel.NEW_VERSION ) );
			Assert.AreEqual( PersistentModel.NEW_OID, unit.Oid );
		}

		[Test]
		public void TestFullContructor() {
			const long TEST_OID = 1;
			// HasVersion is checked against the same array passed to the constructor, so the given
			// version must be kept and matched.
			byte[] test_version = new byte[]{0,1,2,3,4,5,6,7};

			OrganizationalUnit unit = new OrganizationalUnit( TEST_OID, test_version, "TEST", "Test Region", "Region" );
			Assert.AreEqual( true, unit.Active );
			Assert.AreEqual( "TEST", unit.Code );
			Assert.AreEqual( "Test Region", unit.Name );
			Assert.IsNotNull( unit.Type );
			Assert.AreEqual( "Region", unit.Type.Description );
			Assert.IsTrue( unit.HasVersion( test_version ) );
			Assert.AreEqual( TEST_OID, unit.Oid );
		}

		#endregion

		#region Organizational Equality Tests

		[Test]
		public void TestIsOfType() {
			OrganizationalUnit unit			= new OrganizationalUnit( "TEST", "Test Region", "Region" );			
			// Type matching ignores case, so the lowercase "region" matches a unit created with
			// "Region", both as a string and as an OrganizationalUnitType.
			OrganizationalUnitType region	= new OrganizationalUnitType( "region" );

			Assert.IsTrue( unit.IsOfType( region.Description ), "IsOfType( string ) failed" );
			Assert.IsTrue( unit.IsOfType( region ), "IsOfType( OrganizationalUnitType ) failed" );
		}

		[Test]
		public void TestEquals() {
			// Equals is expected to compare code and type description without regard to case or
			// trailing spaces, and to ignore OID and name. For example, region3 has OID 3, an
			// empty name, code "TeSt   " and type "Region  ", yet it equals region1.
			OrganizationalUnit region1		= new OrganizationalUnit( 1, PersistentModel.NEW_VERSION, "TEST", "Test Region 1", "region" );
			OrganizationalUnit region2		= new OrganizationalUnit( 2, PersistentModel.NEW_VERSION, "test", "Test Region 2", "Region" );
			OrganizationalUnit region3		= new OrganizationalUnit( 3, PersistentModel.NEW_VERSION, "TeSt   ", String.Empty, "Region  " );
			// division1 shares OID 1 and code "TEST" with region1, so its inequality shows that a
			// different type alone breaks equality.
			OrganizationalUnit division1	= new OrganizationalUnit( 1, PersistentModel.NEW_VERSION, "TEST", "Test Division", "division" );

			Facility facility1				= new Facility( 1, PersistentModel.NEW_VERSION, "TEST", "Test Facility 1" );
			Facility facility2				= new Facility( 2, PersistentModel.NEW_VERSION, "test", "Test Facility 2" );
			Facility facility3				= new Facility( 2, PersistentModel.NEW_VERSION, "TeSt  ", "Test Facility 2" );

			// REGION
			Assert.IsTrue( region1.Equals(region2), "region1 should be equal to region2" );
			Assert.IsTrue( region1.Equals(region3), "region1 should be equal to region3" );
			Assert.IsTrue( region2.Equals(region3), "region2 should be equal to region3" );

			// Distinct instances are expected to compare false with == even when Equals is true.
			Assert.IsTrue( !( region1 == region2 ) );
			Assert.IsTrue( !( region1 == region3 ) );
			Assert.IsTrue( !( region2 == region3 ) );

			Assert.IsTrue( !region1.Equals(division1), "region1 should not be equal to division" );
			// A facility with the same OID and code as region1 still must not equal it.
			Assert.IsTrue( !region1.Equals(facility1), "region1 should not be equal to facility1" );
			Assert.IsTrue( !( region1 == division1 ) );

			// FACILITY
			Assert.IsTrue( facility1.Equals(facility2), "facility1 should be equal to facility2" );
			Assert.IsTrue( facility1.Equals(facility3), "facility1 should be equal to facility3" );
			Assert.IsTrue( facility2.Equals(facility3), "facility2 should be equal to facility3" );

			Assert.IsTrue( !( facility1 == facility2 ) );
			Assert.IsTrue( !( facility1 == facility3 ) );
			Assert.IsTrue( !( facility2 == facility3 ) );
		}

		[Test]
		public void TestEqualsWithString() {
			OrganizationalUnit unit = new OrganizationalUnit( 1, PersistentModel.NEW_VERSION, "TEST", "Test Region 1", "region" );
			// A string is matched either as a bare code ("Test") or as "type:::code", and the type
			// part is also compared without case.
			Assert.IsTrue( unit.Equals( "Test" ) );
			Assert.IsTrue( unit.Equals( "Region:::Test" ) );

			Assert.IsTrue( !unit.Equals( "division:::Test" ) );
			// An empty type before ":::" is rejected and is not read as "any type".
			Assert.IsTrue( !unit.Equals( ":::Test" ) );
		}

		[Test]
		public void TestEqualWithForeignObject() {
			OrganizationalUnit unit1	= new OrganizationalUnit( 1, PersistentModel.NEW_VERSION, "TEST", "Test Region 1", "region" );
			Object			   foreign  = new Object();

			// Passing an argument that is not a unit is expected to yield false, not an exception.
			Assert.IsTrue( !unit1.Equals( foreign ), "organization object should not be equal to a foregin object" );
			Assert.IsTrue( !( unit1 == foreign ), "Object references should be different" );
		}

		[Test]
		public void TestEqualWithNull() {
			OrganizationalUnit unit1	= new OrganizationalUnit( "TEST", "Test Region 1", "region" );
			// A null code or a null type on either side makes the pair unequal. Equals(null) is
			// expected to be false for every unit, including units that hold nulls.
			OrganizationalUnit unit2	= new OrganizationalUnit( null, "Test Region 2", "region" );
			OrganizationalUnit unit3	= new OrganizationalUnit( "TEST", "Test Region 3", null );
			OrganizationalUnit unit4	= new OrganizationalUnit( null, "Test Region 3", null );
			object myNull				= null;

			Assert.IsTrue( !unit1.Equals( unit2 ) );
			Assert.IsTrue( !unit1.Equals( unit3 ) );
			Assert.IsTrue( !unit1.Equals( unit4 ) );
			Assert.IsTrue( !unit1.Equals( myNull ) );
			Assert.IsTrue( !unit2.Equals( myNull ) );
			Assert.IsTrue( !unit3.Equals( myNull ) );
			Assert.IsTrue( !unit4.Equals( myNull ) );
			Assert.IsTrue( !unit2.Equals( unit3 ) );
			Assert.IsTrue( !unit2.Equals( unit4 ) );
		}

		[Test]
		public void TestEqualWithNullTypes() {
			// The same code with two null types still never gives equality.
			OrganizationalUnit unit1	= new OrganizationalUnit( "TEST", "Test Region 1", null );
			OrganizationalUnit unit2	= new OrganizationalUnit( "TEST", "Test Region 2", null );

			Assert.IsFalse( unit1.Equals( unit2 ) );
		}

		#endregion

		#region Structural Tests

		[Test]
		public void TestHierarchy() {
			// The tree has ALL over 1, 2 and FC5. Unit 1 is over 1.1, 1.2 and FC4, and unit 2 is
			// over 2.1. Unit 1.1 holds FC1 and FC6, 1.2 holds FC2, and 2.1 holds FC3.
			OrganizationalUnit topRegion			= CreateTestHierarchy();
			ArrayList allFacilities					= topRegion.AllFacilities();
			ArrayList allChildren					= topRegion.AllChildren();

			// There are 5 organizational units and 6 facilities below ALL, which gives 11, so
			// AllChildren counts facilities too. Only FC5 hangs directly under ALL, which is why
			// Facilities() returns 1.
			Assert.AreEqual( 6, allFacilities.Count, "Test AllFacilities()" );
			Assert.AreEqual( 11, allChildren.Count, "Test AllChildren()" );
			Assert.AreEqual( 1, topRegion.Facilities().Count, "Test Facilities()" );
			
			Facility fc6							= (Facility) OrganizationalUnitWith( "FC6", allFacilities );
			Assert.AreEqual( "1.1", fc6.Parent().Code, "Test Parent()" );

			OrganizationalUnit m1					= (OrganizationalUnit) OrganizationalUnitWith( "1.1", allChildren );
			// Unit 1.1 has FC1 and FC6, so Children() includes facilities.
			Assert.AreEqual( 2, m1.Children().Count, "Test Children()" );

			ArrayList incomplete					= new ArrayList();
			// Indexes 0 to 2 take three of the six facilities, a list that IsComplete must reject.
			for( int index = 0; index <= 2; index++ ) {
				incomplete.Add( allFacilities[index] );
			}
			Assert.IsTrue( !( topRegion.IsComplete( incomplete ) ), "Test IsComplete( Incomplete facility list )" );
			Assert.IsTrue( topRegion.IsComplete( allFacilities ), "Test IsComplete( Complete facility list )" );

			OrganizationalUnit removeFromRegion		= (OrganizationalUnit) OrganizationalUnitWith( "1", allChildren );				
			// Only ALL's side of the link is removed here. Dropping unit 1 takes FC1, FC2, FC4 and
			// FC6 out of ALL's reach and leaves FC3 and FC5, a count of 2.
			topRegion.RemoveRelationshipWith( removeFromRegion );
			Assert.AreEqual( 2, topRegion.AllFacilities().Count, "Test RemoveRelationshipWith()" );
		}

		[Test]
		public void TestSearching() {
			OrganizationalUnit topRegion			= CreateTestHierarchy();
			// UnitWith is expected to find both organizational units and facilities anywhere below
			// the top unit.
			Assert.IsNotNull( topRegion.UnitWith( "1.1" ), String.Format( MSG_ELEMENT_NOT_FOUND, "1.1" ) );
			Assert.IsNotNull( topRegion.UnitWith( "FC1" ), String.Format( MSG_ELEMENT_NOT_FOUND, "FC1" ) );
		}

		private OrganizationalUnit CreateTestHierarchy() {
			OrganizationalUnit top			= new OrganizationalUnit( "ALL", "All", "Root" );
			OrganizationalUnit regAll		= new OrganizationalUnit( "1", "Level 1", "Region" );
			OrganizationalUnit regNo		= new OrganizationalUnit( "2", "Level 2", "Region" );
			OrganizationalUnit rac1			= new OrganizationalUnit( "1.1", "Level 1.1", "Market" );
			OrganizationalUnit rac2			= new OrganizationalUnit( "1.2", "Level 1.2", "Market" );
			OrganizationalUnit racNo		= new OrganizationalUnit( "2.1", "Level 2.1", "Market" );
			Facility fc1					= new Facility( "FC1", "Facility 1" );
			Facility fc2					= new Facility( "FC2", "Facility 2" );
			Facility fc3					= new Facility( "FC3", "Facility 3" );
			Facility fc4					= new Facility( "FC4", "Facility 4" );
			Facility fc5					= new Facility( "FC5", "Facility 5" );
			Facility fc6					= new Facility( "FC6", "Facility 6" );

			// Region Levels
			ConnectLevels( top, regAll );
			ConnectLevels( top, regNo );

			// Market Levels
			ConnectLevels( regAll, rac1 );
			ConnectLevels( regAll, rac2 );
			ConnectLevels( regNo, racNo );

			// Facility Levels
			ConnectLevels( rac1, fc1 );
			ConnectLevels( rac1, fc6 );
			ConnectLevels( rac2, fc2 );
			ConnectLevels( racNo, fc3 );
			ConnectLevels( regAll, fc4 );
			ConnectLevels( top, fc5 );

			return top;
		}

		private void ConnectLevels( AbstractOrganizationalUnit parent, AbstractOrganizationalUnit child ) {
			// Each end gets its own OrganizationalRelationship. The parent's copy lets AllChildren
			// and AllFacilities walk downward, and the child's copy lets Parent() walk upward,
			// which the FC6 parent check relies on.
			parent.AddRelationship( new OrganizationalRelationship( parent, child ) );
			child.AddRelationship( new OrganizationalRelationship( parent, child ) );
		}

		private AbstractOrganizationalUnit OrganizationalUnitWith( string code, ArrayList units ) {
			foreach( AbstractOrganizationalUnit unit in units ) {
				// The codes are compared with string ==, which is case-sensitive, unlike Equals.
				// The first match wins. When no unit matches, the method returns null, and a
				// caller that casts and dereferences that result would throw.
				if( unit.Code == code ) {
					return unit;
				}
			}
			return null;
		}

		#endregion
    }
}
