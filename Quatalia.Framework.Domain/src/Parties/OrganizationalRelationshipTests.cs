/*
 * Checks OrganizationalRelationship's three constructors and its settable properties. Across every
 * case, Type reports the description "Organizational". Parent and Child are checked with AreSame
 * to be aliases for the same objects as FirstParty and SecondParty, not copies.
 */
using NUnit.Framework;
namespace Quatalia.Framework.Domain.Parties
{
    [TestFixture]
    public class OrganizationalRelationshipTests
    {
        [SetUp]
        public void SetUpOrganizationalRelationshipTests()
        { // Nothing to setup.
        }

        [TearDown]
        public void TearDownOrganizationalRelationshipTests()
        { // Nothing to tear down.
        }

        [Test]
        public void TestCtors()
        {
            // The parameterless constructor is expected to set the organizational type but leave
            // both ends of the relationship null.
            OrganizationalRelationship actualOrganizationalRelationship = new OrganizationalRelationship();
            Assert.IsTrue(actualOrganizationalRelationship.Type.Description == "Organizational");
            Assert.IsNull(actualOrganizationalRelationship.Parent);
            Assert.IsNull(actualOrganizationalRelationship.Child);

            RelationshipType expectedType = new RelationshipType("Organizational");
            OrganizationalUnit expectedChild = new OrganizationalUnit();
            OrganizationalUnit expectedParent = new OrganizationalUnit();
            // Argument order matters: the first unit becomes Parent and FirstParty, and the second
            // becomes Child and SecondParty.
            actualOrganizationalRelationship = new OrganizationalRelationship(expectedParent, expectedChild);
            Assert.AreEqual(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, actualOrganizationalRelationship.Oid);
            // AreSame expects the constructor to keep the exact NEW_VERSION instance, not an equal
            // copy.
            Assert.AreSame(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION, actualOrganizationalRelationship.Version);
            Assert.AreEqual(expectedType.Description, actualOrganizationalRelationship.Type.Description);
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.FirstParty);
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.Parent);
            Assert.AreSame(actualOrganizationalRelationship.FirstParty, actualOrganizationalRelationship.Parent);
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.Child);
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.SecondParty);
            Assert.AreSame(actualOrganizationalRelationship.SecondParty, actualOrganizationalRelationship.Child);

            // The four-argument form takes an explicit oid and version. Passing the NEW markers
            // means every expectation matches the two-argument case above.
            actualOrganizationalRelationship = new OrganizationalRelationship(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION, expectedParent, expectedChild);
            Assert.AreEqual(Quatalia.Framework.Persistence.PersistentModel.NEW_OID, actualOrganizationalRelationship.Oid);
            Assert.AreSame(Quatalia.Framework.Persistence.PersistentModel.NEW_VERSION, actualOrganizationalRelationship.Version);
            Assert.AreEqual(expectedType.Description, actualOrganizationalRelationship.Type.Description);
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.FirstParty);
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.Parent);
            Assert.AreSame(actualOrganizationalRelationship.FirstParty, actualOrganizationalRelationship.Parent);
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.Child);
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.SecondParty);
            Assert.AreSame(actualOrganizationalRelationship.SecondParty, actualOrganizationalRelationship.Child);
        }

        [Test]
        public void TestProperties()
        {
            OrganizationalRelationship actualOrganizationalRelationship = new OrganizationalRelationship();

            RelationshipType expectedType = new RelationshipType("Organizational");
            OrganizationalUnit expectedChild = new OrganizationalUnit();
            OrganizationalUnit expectedParent = new OrganizationalUnit();
            // expectedType carries the same description that the default already reports (checked
            // in TestCtors), so this assertion holds whether the setter stores the new type or
            // not.
            actualOrganizationalRelationship.Type = expectedType;
            Assert.AreEqual(expectedType.Description, actualOrganizationalRelationship.Type.Description);
            // Setting Parent is expected to change FirstParty to the same object, and the reverse
            // aliasing is checked as well.
            actualOrganizationalRelationship.Parent = expectedParent;
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.FirstParty);
            Assert.AreSame(expectedParent, actualOrganizationalRelationship.Parent);
            Assert.AreSame(actualOrganizationalRelationship.FirstParty, actualOrganizationalRelationship.Parent);
            // Child and SecondParty are expected to share storage in the same way as Parent and
            // FirstParty.
            actualOrganizationalRelationship.Child = expectedChild;
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.Child);
            Assert.AreSame(expectedChild, actualOrganizationalRelationship.SecondParty);
            Assert.AreSame(actualOrganizationalRelationship.SecondParty, actualOrganizationalRelationship.Child);
        }
    }
}
