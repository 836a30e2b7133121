/*
 * Checks that LogicalObservation equality needs both a matching phenomenon and a matching boolean
 * value, covering all four combinations of same or different phenomenon and value.
 */
using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Measurements
{
	[TestFixture]
	public class LogicalObservationTests
	{
		[SetUp]
		public void SetUpLogicalObservationTests()
		{
		}

		[TearDown]
		public void TearDownLogicalObservationTests()
		{
		}

		[Test]
		public void TestEquals()
		{
			string phenomenonName = "TestPH";
			string descriptors = string.Empty;
			LogicalObservation obs = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), true);
			LogicalObservation obs2 = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), false);

			Assert.IsTrue(!obs.Equals(obs2), "Same phenomenon, different values should not be equal");

			obs = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), true);
			// Each observation gets its own new Phenomenon instance, so this passing case requires
			// Equals to compare phenomena by content rather than by reference.
			obs2 = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), true);

			Assert.IsTrue(obs.Equals(obs2), "Same phenomenon, same values should be equal");

			obs = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), true);
			// Swapping the two constructor arguments yields a phenomenon that differs from the
			// first one while the value stays the same.
			obs2 = new LogicalObservation(new Phenomenon(descriptors, phenomenonName), true);

			Assert.IsTrue(!obs.Equals(obs2), "Different phenomenon, same values should not be equal");

			obs = new LogicalObservation(new Phenomenon(phenomenonName, descriptors), true);
			obs2 = new LogicalObservation(new Phenomenon(descriptors, phenomenonName), false);

			Assert.IsTrue(!obs.Equals(obs2), "Different phenomenon, different values should not be equal");
		}
	}
}
