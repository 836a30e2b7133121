using System;
using System.Collections;
using Quatalia.Framework.Persistence;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Measurements
{
    /// <summary>
    /// Acceptance tests for <see cref="Phenomenon" />.
    /// </summary>
    /// <version>$LastChangedRevision$ $LastChangedDate$</version>
    [TestFixture]
    public class PhenomenonTests
    {
        /// <summary>
        /// Arrays cannot be const, so this eight-byte version is an instance field and is shared by
        /// every object built from it.
        /// </summary>
        private const string TEST_DESCRIPTION = "Description";
        private const string TEST_NAME = "NameOFPhenomenon";
        private const long TEST_OID = 10L;
        private byte[] TEST_VERSION = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        private Phenomenon i_Empty;
        private Phenomenon i_WithNameAndDescription;
        private Phenomenon i_WithAll;
        /// <summary>
        /// Setup for tests.
        /// </summary>
        [SetUp]
        public void SetupPhenomenonTests()
        {
            // NUnit runs this before every test, so the mutations in TestProperties and
            // TestNullDescription never leak into other tests.
            Empty = new Phenomenon();
            WithNameAndDescription = new Phenomenon(TEST_NAME, TEST_DESCRIPTION);
            WithAll = new Phenomenon( TEST_OID, TEST_VERSION, TEST_NAME, TEST_DESCRIPTION );
        }

        /// <summary>
        /// TearDown for tests.
        /// </summary>
        [TearDown]
        public void TearDownPhenomenonTests()
        {
        }

        /// <summary>
        /// Ensures that an empty object is built and all existing properties
        /// get their default values.
        /// </summary>
        public void TestEmptyConstructor()
        {
            Phenomenon instance = Empty;

            Assert.AreEqual(PersistentModel.NEW_OID, instance.Oid);
            // The version is a byte array, so it is checked through HasVersion rather than read
            // back.
            Assert.IsTrue(instance.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(string.Empty, instance.Description);
        }

        /// <summary>
        /// Ensures that an object is constructed with the right name and 
        /// description and all existing properties
        /// get their default values.
        /// </summary>
        [Test]
        public void TestConstructorWithNameAndDescription()
        {
            Phenomenon instance = WithNameAndDescription;

            Assert.AreEqual(TEST_NAME, instance.Name);
            Assert.IsTrue(instance.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, instance.Description);
        }

        /// <summary>
        /// Ensures that an object is constructed with the right name
        /// description and all existing properties
        /// get their default values.
        /// </summary>
        [Test]
        public void TestFullConstructor()
        {
            Phenomenon instance = WithAll;

            Assert.AreEqual(TEST_NAME, instance.Name);
            Assert.IsTrue(instance.HasVersion(TEST_VERSION));
            Assert.AreEqual(TEST_DESCRIPTION, instance.Description);
        }

        /// <summary>
        /// Ensures that I can set and get up all the fields.
        /// </summary>
        [Test]
        public void TestProperties()
        {
            Phenomenon instance = Empty;

            Assert.AreEqual(PersistentModel.NEW_OID, instance.Oid);
            Assert.IsTrue(instance.HasVersion(PersistentModel.NEW_VERSION));
            Assert.AreEqual( string.Empty, instance.Description);

            // The fixture is rebuilt per test, so setting values on Empty here does not affect the
            // other tests.
            instance.Name = TEST_NAME;
            instance.Version = TEST_VERSION;
            instance.Description = TEST_DESCRIPTION;

            Assert.AreEqual(TEST_NAME, instance.Name);
            Assert.IsTrue(instance.HasVersion(TEST_VERSION));
            Assert.AreEqual( TEST_DESCRIPTION, instance.Description);
        }

        /// <summary>
        /// Ensures null description returns empty string.
        /// </summary>
        [Test]
        public void TestNullDescription()
        {            
            WithNameAndDescription.Description = null;

            // The setter maps null to the empty string, so Description never reads back as null.
            Assert.IsNotNull(WithNameAndDescription.Description);
            Assert.AreEqual(string.Empty, WithNameAndDescription.Description);
        }


        /// <summary>
        /// Ensure that two objects with same data are equal.
        /// </summary>
        [Test]
        public void TestEquality()
        {
            Phenomenon expected1 = new Phenomenon(TEST_NAME, TEST_DESCRIPTION);
            // This instance carries the same oid, version, name and description as WithAll, so the
            // two must compare equal.
            Phenomenon expected2 = new Phenomenon( TEST_OID, TEST_VERSION, TEST_NAME, TEST_DESCRIPTION );
            
            Assert.AreEqual( expected1, expected1 );            
            Assert.AreSame( expected1, expected1 );
            Assert.AreEqual( expected2, expected2 );
            Assert.AreSame( expected2, expected2 );
            // Objects that compare equal must also give equal hash codes.
            Assert.AreEqual( expected1.GetHashCode(), WithNameAndDescription.GetHashCode() );
            Assert.AreEqual( WithNameAndDescription, expected1 );
            // Equals compares data, but == must stay a reference comparison, so two distinct equal
            // instances are not ==.
            Assert.IsFalse( WithNameAndDescription == expected1 );                                    
            Assert.AreEqual( expected2.GetHashCode(), WithAll.GetHashCode() );
            Assert.AreEqual( WithAll, expected2 );
            Assert.IsFalse( WithAll == expected2 );
        }

        /// <summary>
        /// Ensure that two objects with different names are unequal.
        /// </summary>
        [Test]
        public void TestEqualityWithDifferentNames()
        {
            // Oid and version match and only the name differs, so equality has to include the name
            // and not just the identifier.
            Phenomenon expected1 = new Phenomenon( TEST_OID, TEST_VERSION, "NameOFPhenomenon1", TEST_DESCRIPTION );
            Phenomenon expected2 = new Phenomenon( TEST_OID, TEST_VERSION, "NameOFPhenomenon2", TEST_DESCRIPTION );

            Assert.IsFalse(expected1 == expected2);
            Assert.IsFalse(expected1.Equals(expected2));           
        }

        /// <summary>
        /// Ensures that foreign type objects are not equal to the phenomenon.
        /// </summary>
        [Test]
        public void TestEqualityWithForegnObject()
        {
            // Equals must return false, not throw, for an object of another type.
            Assert.IsFalse( Empty.Equals( new object() ) );
        }

        /// <summary>
        /// Ensures that a null phenomenon is not equal to an existing phenomenon.
        /// </summary>
        [Test]
        public void TestEqualityWithNull()
        {            
            // Comparing with null must likewise return false.
            Assert.IsFalse( Empty.Equals( null ) );
        }       
         
         /// <summary>
         /// Ensures the as dictionary entry ads phenomenon with name and description.
         /// </summary>
        [Test]
        public void TestAsDictionaryEntry()
        {
            DictionaryEntry entry = WithNameAndDescription.AsDictionaryEntry;

            // The key is the oid, which is NEW_OID for this unsaved instance. The value is the
            // description, not the name.
            Assert.AreEqual(WithNameAndDescription.Oid, entry.Key);
            Assert.AreEqual(WithNameAndDescription.Description, entry.Value);        
        }

        /// <summary>
        /// Ensures the to string returns description of phenomenon.
        /// </summary>
        [Test]
        public void TestToString()
        {
            // ToString returns the description, so the empty instance gives the empty string.
            Assert.AreEqual(string.Empty, Empty.ToString());
            Assert.AreEqual(WithNameAndDescription.Description, WithNameAndDescription.ToString());
            Assert.AreEqual(WithAll.Description, WithAll.ToString());
        }

        /// <summary>
        /// Gets or sets the empty phenomenon.
        /// </summary>
        /// <value> The empty phenomenon.</value>
        private Phenomenon Empty
        {
            get { return i_Empty; }
            set { i_Empty = value; }
        }

        /// <summary>
        /// Gets or sets the phenomenon with name and description.
        /// </summary>
        /// <value>The phenomenon with name and description.</value>
        private Phenomenon WithNameAndDescription
        {
            get { return i_WithNameAndDescription; }
            set { i_WithNameAndDescription = value; }
        }

        /// <summary>
        /// Gets or sets the phenomenon with version name and description.
        /// </summary>
        /// <value>The phenomenon with name and description.</value>
        private Phenomenon WithAll
        {
            get { return i_WithAll; }
            set { i_WithAll = value; }
        }
    }
}
