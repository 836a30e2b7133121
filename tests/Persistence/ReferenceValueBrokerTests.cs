using System;
using NUnit.Framework;
using Quatalia.Framework.Configuration;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// ReferenceValueBroker against the SQL Server stand-in's AllRegions list. The fixture derives
	/// from CachingBroker only to drop the list it cached, so CachingBrokerTests' counts hold.
	/// </summary>
	[TestFixture]
	public class ReferenceValueBrokerTests : CachingBroker
	{
		[TearDown]
		public void TearDown()
		{
			RemoveCacheItem("ListOfValues." + typeof(TestRegion).Name);
			// The brokers' finalizers unregister their keys.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		[Test]
		public void TestValuesLoadedOnceAndCached()
		{
			ReferenceValueBroker<TestRegion> broker = new ReferenceValueBroker<TestRegion>(ApplicationConfiguration.Settings["ConnectionString"], "AllRegions");
			Assert.AreEqual(3, broker.Values().Count);
			Assert.AreEqual(2, broker.ActiveValues().Count);
			Assert.AreEqual("East (retired)", broker.InactiveValues()[0].Description);
			Assert.AreEqual("South", broker.ValueWith(2).Description);
			Assert.AreEqual(2, broker.ValueWith(2).DisplayOrder);
			Assert.IsNull(broker.ValueWith(99));
			// A broker that cannot reach the database is served the same list from the shared cache.
			ReferenceValueBroker<TestRegion> offline = new ReferenceValueBroker<TestRegion>("Data Source=127.0.0.1,1", "AllRegions");
			Assert.AreSame(broker.Values(), offline.Values());
		}

		[Serializable]
		public class TestRegion : ReferenceValue
		{
			public TestRegion(long oid, byte[] version, string description, long displayOrder, bool active) : base(oid, description, version)
			{
				DisplayOrder = displayOrder;
				IsActive = active;
			}

			public long DisplayOrder { get; set; }
		}
	}
}
