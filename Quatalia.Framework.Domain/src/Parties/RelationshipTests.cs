/*
 * NUnit tests for Relationship's constructors and properties. The parameterless constructor is
 * expected to leave the type and both parties null. The three- and five-argument constructors must
 * store the type and the parties in argument order, together with the new oid and version markers
 * from PersistentModel. The property setters must keep the exact references they are given.
 */
using System;

using NUnit.Framework;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties {
  /// <summary>
  /// Tests for the Relationship object.
  /// </summary>
  [TestFixture]
  public class RelationshipTests {
    private const string TEST_RELATIONSHIP = "TestRelationship";

    #region "Set-up and Tear-down Interface" Region
    [SetUp]
    public void SetUpRelationshipTests() {
    }

    [TearDown]
    public void TearDownRelationshipTests() {
    }
    #endregion

    #region Tests
    [Test]
    public void TestCtors() {
      Relationship rel = new Relationship();

      Assert.IsNull(rel.Type);
      Assert.IsNull(rel.FirstParty);
      Assert.IsNull(rel.SecondParty);

      RelationshipType testRelationship = new RelationshipType(TEST_RELATIONSHIP);
      Party partyFirst = new Party();
      Party partySecond = new Party();

      // partySecond is passed in the first-party position on purpose, so the assertions check the
      // argument position rather than the variable names.
      rel = new Relationship(testRelationship, partySecond, partyFirst);

      Assert.AreEqual(PersistentModel.NEW_OID, rel.Oid);
      // AreSame means Version must hold the same NEW_VERSION instance, not an equal copy.
      Assert.AreSame(PersistentModel.NEW_VERSION, rel.Version);
      Assert.AreSame(testRelationship, rel.Type);
      Assert.AreSame(partySecond, rel.FirstParty);
      Assert.AreSame(partyFirst, rel.SecondParty);

      // The persistence constructor takes the oid and version first, followed by the same type and
      // parties in the same order.
      rel = new Relationship(PersistentModel.NEW_OID, PersistentModel.NEW_VERSION, testRelationship, partySecond, partyFirst);

      Assert.AreEqual(PersistentModel.NEW_OID, rel.Oid);
      Assert.AreSame(PersistentModel.NEW_VERSION, rel.Version);
      Assert.AreSame(testRelationship, rel.Type);
      Assert.AreSame(partySecond, rel.FirstParty);
      Assert.AreSame(partyFirst, rel.SecondParty);
    }

    [Test]
    public void TestProperties() {
      Relationship rel = new Relationship();
      RelationshipType testRelationship = new RelationshipType(TEST_RELATIONSHIP);
      Party partyFirst = new Party();
      Party partySecond = new Party();

      rel.Type = testRelationship;
      Assert.AreSame(testRelationship, rel.Type);

      // The variable names are swapped again here, so each setter is checked against the value
      // passed to it rather than against a name.
      rel.FirstParty = partySecond;
      Assert.AreSame(partySecond, rel.FirstParty);

      rel.SecondParty = partyFirst;
      Assert.AreSame(partyFirst, rel.SecondParty);
    }
    #endregion
  }
}
