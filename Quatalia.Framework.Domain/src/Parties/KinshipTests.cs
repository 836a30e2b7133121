/*
 * NUnit tests for the Kinship.With lookup. Known descriptions are expected to map to fixed oids:
 * Daughter to 1, Son to 2 and Mother to 17. An unknown description is expected to get an oid of at
 * least 19. Two lookups of the same unknown description must give objects that compare equal but
 * are separate instances.
 */
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Parties {
  [TestFixture]
  public class KinshipTests {
    private const string TEST_SECOND_COUSIN = "Second Cousin Once Removed";

    #region Set-up and Tear-down Interface Region
    [SetUp]
    public void SetUpKinshipTests() {
    }

    [TearDown]
    public void TearDownKinshipTests() {
    }
    #endregion

    #region Tests
    [Test]
    public void TestKnownTypes() {
      Kinship k = Kinship.With("Daughter");
      Assert.IsNotNull(k);
      Assert.AreEqual(new decimal(1), k.Oid);
      Assert.AreEqual("Daughter", k.Description);

      Kinship son = Kinship.With("Son");
      Assert.IsNotNull(son);
      Assert.AreEqual(new decimal(2), son.Oid);
      Assert.AreEqual("Son", son.Description);

      Kinship mother = Kinship.With("Mother");
      Assert.IsNotNull(mother);
      Assert.AreEqual(new decimal(17), mother.Oid);
      Assert.AreEqual("Mother", mother.Description);
    }

    [Test]
    public void TestUnknownTypes() {
      Kinship cousin = Kinship.With(TEST_SECOND_COUSIN);
      Assert.IsNotNull(cousin);
      Assert.IsTrue(cousin.Oid >= 19);
      Assert.AreEqual(TEST_SECOND_COUSIN, cousin.Description);

      Kinship vase = Kinship.With(TEST_SECOND_COUSIN);
      Assert.IsNotNull(vase);
      Assert.IsTrue(cousin.Oid >= 19);
      Assert.AreEqual(TEST_SECOND_COUSIN, vase.Description);

      // Both lookups used the same unknown description, so the two results are expected to compare
      // equal.
      Assert.AreEqual(cousin, vase);

      cousin.Description = string.Empty;
      // AreNotSame checks references, so With must have returned a separate instance for each
      // call.
      Assert.AreNotSame(cousin, vase);
    }
    #endregion
  }
}
