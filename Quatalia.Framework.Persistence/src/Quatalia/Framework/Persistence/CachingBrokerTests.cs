/*
 * Exercises CachingBroker's cache and key registry through NUnit tests; deriving from
 * CachingBroker lets the fixture call CacheItem, RemoveCacheItem, ClearCache, RegisterKey and
 * UnregisterKey on itself and on its own instances. Tests compare Cache.Count across two separate
 * instances to check that an item cached through one is seen through the other. Each test first
 * asserts an empty count, so state left over from an earlier test would make it fail.
 */
using NUnit.Framework;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Tests for the shared cache and key registration of CachingBroker.
	/// </summary>
	[TestFixture]
	public class CachingBrokerTests : CachingBroker
	{
		private const string KEYS				= "keys";
		private const string TEST_KEY			= "Cache.Test";
		/// <summary>
		/// {0} is the item noun, {1} the expected and {2} the found count, so KEYS, 1 and 0 give
		/// "Expected 1 keys and found 0 keys instead."
		/// </summary>
		private const string ERROR_MSG_INVALID_COUNT		= "Expected {1} {0} and found {2} {0} instead.";

		#region Setup and Teardown
		
		[SetUp]
		public void SetUpCachingBrokerTests()
		{
		}
		[TearDown]
		public void TearDownCachingBrokerTests()
		{
			// Runs after every test, so the next test's opening zero-count checks find no leftover
			// test key.
			UnregisterKey(TEST_KEY);
		}
		#endregion

		#region Test methods

		[Test]
		public void TestCaching()
		{
			int count = 0;
			// Two separate instances; the asserts below expect both counts to change together,
			// which holds only if the cache is shared between instances.
			CachingBrokerTests broker1 = new CachingBrokerTests();
			CachingBrokerTests broker2 = new CachingBrokerTests();

			Assert.AreEqual(count, broker1.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker1.Cache.Count));
			Assert.AreEqual(count, broker2.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker2.Cache.Count));

			broker1.CacheItem(TEST_KEY, new object());
			count++;

			Assert.AreEqual(count, broker1.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker1.Cache.Count));
			Assert.AreEqual(count, broker2.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker2.Cache.Count));

			broker1.RemoveCacheItem(TEST_KEY);
			count--;

			Assert.AreEqual(count, broker1.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker1.Cache.Count));
			Assert.AreEqual(count, broker2.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, broker2.Cache.Count));
		}

		[Test]
		public void TestClearingCache()
		{
			int count	= 0;

			Assert.AreEqual(count, this.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, Cache.Count));
			RegisterKey(TEST_KEY);
			this.CacheItem(TEST_KEY, new object());
			count++;
			Assert.AreEqual(count, this.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, Cache.Count));
			ClearCache();
			count--;
			Assert.AreEqual(count, this.Cache.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, Cache.Count));
		}

		[Test]
		public void TestKeyRegistration()
		{
			int count	= 0;

			Assert.AreEqual(0, Keys.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, Keys.Count));
			RegisterKey(TEST_KEY);
			count++;
			Assert.AreEqual(count, Keys.Count, string.Format(ERROR_MSG_INVALID_COUNT, KEYS, count, Keys.Count));
		}
		#endregion
	}
}
