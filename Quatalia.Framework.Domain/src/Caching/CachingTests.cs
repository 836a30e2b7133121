namespace Quatalia.Framework.Domain.Caching
{
	#region References
	using System;
	using System.Threading;
	using NUnit.Framework;
	#endregion

	/// <summary>
	/// Unit tests for the Cache and the caching policies.
	/// </summary>
	[TestFixture]
	public class CachingTests 
	{
		#region Constants
		private const int DEFAULT_LIFESPAN_MINUTES = 30;
		private const int TEST_LIFESPAN_MINUTES = 10;
		private const int DEFAULT_SLEEP_TIME = 500;
		private const int TEST_SLEEP_TIME = 200;
		private const string DEFAULT_CACHING_POLICY_NAME = "Quatalia.Framework.Domain.Caching.LifeSpanPolicy";
		private const string TEST_CACHING_POLICY_NAME = "Quatalia.Framework.Domain.Caching.SlidingWindowPolicy";
		#endregion

		#region Public Unit Tests
		
		/// <summary>
		/// Unit tests for the CachingPolicy classes
		/// </summary>
		[Test]
		public void TestPolicyCreation()
		{
			TimeSpan testSpan = new TimeSpan( 0,TEST_LIFESPAN_MINUTES, 0 );
			
			// Test AbsoluteExpirationPolicy with a DateTime
			AbsoluteExpirationPolicy myAbsoluteExpirationPolicy = new AbsoluteExpirationPolicy( DateTime.Now );
			Assert.IsNotNull( myAbsoluteExpirationPolicy.ExpirationTime );

			// Test LifeSpanPolicy with a defualt value and a TimeSpan
			LifeSpanPolicy myLifeSpanPolicy = new LifeSpanPolicy();
			Assert.IsTrue( myLifeSpanPolicy.LifeSpan.Minutes == DEFAULT_LIFESPAN_MINUTES );
			myLifeSpanPolicy = new LifeSpanPolicy( testSpan );
			Assert.IsTrue( myLifeSpanPolicy.LifeSpan.Minutes == TEST_LIFESPAN_MINUTES );

			// Test SlidingWindowPolicy with a defualt value and a TimeSpan
			SlidingWindowPolicy mySlidingWindowPolicy = new SlidingWindowPolicy();
			Assert.IsTrue( mySlidingWindowPolicy.LifeSpan.Minutes == DEFAULT_LIFESPAN_MINUTES );
			mySlidingWindowPolicy = new SlidingWindowPolicy( testSpan );
			Assert.IsTrue( mySlidingWindowPolicy.LifeSpan.Minutes == TEST_LIFESPAN_MINUTES );
		}

		/// <summary>
		/// Unit tests for the Cache class's constructors. 
		/// </summary>
		[Test]
		public void TestCacheCreation()
		{
			TimeSpan expirationSpan = new TimeSpan( 0, TEST_LIFESPAN_MINUTES, 0 );
			
			TestCache = new Cache();
			Assert.IsTrue( TestCache.DefaultCachingPolicy.ToString() == DEFAULT_CACHING_POLICY_NAME );
			TestCache.Close();

			TestCache = new Cache( new SlidingWindowPolicy( expirationSpan ) );
			Assert.IsTrue( TestCache.DefaultCachingPolicy.ToString() == TEST_CACHING_POLICY_NAME );
			TestCache.Close();

			TestCache = new Cache( new SlidingWindowPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotification ) );
			Assert.IsTrue( TestCache.DefaultCachingPolicy.ToString() == TEST_CACHING_POLICY_NAME );
			TestCache.Close();

			TestCache = null;
		}

		/// <summary>
		/// Unit test for asynchronous removal of expired elements.
		/// </summary>
		[Test]
		public void TestAsyncCacheElementRemoval()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0,TEST_LIFESPAN_MINUTES, 0 );
			TestCache = new Cache( new LifeSpanPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotification ) );
			TestCache.Add( "test key1", "test object", new LifeSpanPolicy( new TimeSpan( 0,0,1 ) ) );
			TestCache.Add( "test key2", "test object", new LifeSpanPolicy( new TimeSpan( 0,0,TEST_LIFESPAN_MINUTES ) ) );
			TestCache.Add( "test key3", "test object", new LifeSpanPolicy( new TimeSpan( 0,0,15 ) ) );
			Assert.IsTrue( TestCache.Count == 3, "Initial count incorrect." );
			System.Threading.Thread.Sleep( 3000 );
			Assert.IsTrue( i_NotificationFired, "Removal callback failed to fire.");
			Assert.IsTrue( TestCache.Count == 2, "Incorrect number of elements remain after asynchronous element removal." );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for Cache.Remove( object key)
		/// </summary>
		[Test]
		public void TestCacheElementRemoval()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0,TEST_LIFESPAN_MINUTES,0 );
			TestCache = new Cache(new LifeSpanPolicy(expirationSpan),new CacheElementRemoved(RemovalNotification ));
			TestCache.Add("test key1", "test object",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			TestCache.Add("test key2", "test object",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			TestCache.Add("test key3", "test object",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			Assert.IsTrue(TestCache.Count == 3, "Initial count incorrect.");
			TestCache.Remove("test key2");
			Assert.IsTrue(TestCache.Count == 2, "Post-removal count incorrect.");
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for Cache.Find( object key).
		/// </summary>
		[Test]
		public void TestCacheAddAndFind()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0,TEST_LIFESPAN_MINUTES, 0 );
			TestCache = new Cache(new LifeSpanPolicy(expirationSpan),new CacheElementRemoved(RemovalNotification));
			TestCache.Add("test key1", "test object1",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			TestCache.Add("test key2", "test object2",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			TestCache.Add("test key3", "test object3",new LifeSpanPolicy(new TimeSpan(0,0,DEFAULT_LIFESPAN_MINUTES)));
			Assert.IsTrue( TestCache.Count == 3, "Initial count incorrect." );
			string temp = TestCache.Find( "test key2" ) as string;
			Assert.IsTrue( temp == "test object2" );
			Assert.IsTrue( TestCache.Find( "key not in cache" ) == null );
			// The indexer reads back the value it stored, as Find does.
			TestCache["test key4"] = "test object4";
			Assert.AreEqual( "test object4", TestCache["test key4"] );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the Cache.Close() method
		/// </summary>
		[Test]
		public void TestCacheClose()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0,TEST_LIFESPAN_MINUTES, 0 );
			TestCache = new Cache(new LifeSpanPolicy(expirationSpan),new CacheElementRemoved( RemovalNotification ));
			TestCache.Add("test key1", "test object",new LifeSpanPolicy(new TimeSpan(0,0,1)));
			TestCache.Add("test key2", "test object",new LifeSpanPolicy(new TimeSpan(0,0,1)));
			TestCache.Add("test key3", "test object",new LifeSpanPolicy(new TimeSpan(0,0,1)));
			TestCache.Close();
			Assert.IsTrue(TestCache.Find("test key1") == null, "Find method should not work after the Close method is called.");
			Assert.IsTrue(TestCache.Add( "test key1", "test object" ) == null, "Add method should not work after the Close method is called.");
			Assert.IsTrue(TestCache.Remove("test key2") == null, "Remove method should not work after the Close method is called.");
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the Count and DefaultCachingPolicy properties.
		/// </summary>
		[Test]
		public void TestCacheProperties()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, TEST_LIFESPAN_MINUTES, 0 );
			TestCache = new Cache( new SlidingWindowPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotification ) );
			TestCache.Add( "test key1", "test object", new LifeSpanPolicy( new TimeSpan( 0, 0, 1 ) ) );
			TestCache.Add( "test key2", "test object", new LifeSpanPolicy( new TimeSpan( 0, 0, 1 ) ) );
			TestCache.Add( "test key3", "test object", new LifeSpanPolicy( new TimeSpan( 0, 0, 1 ) ) );
			Assert.IsTrue( TestCache.Count == 3, "Cache has incorrect value for Count property." );
			Assert.IsTrue( TestCache.DefaultCachingPolicy.ToString() == TEST_CACHING_POLICY_NAME, "Cache has incorrect type for DefaultCachingPolicy property." );
			TestCache.Close();
		}

		/// <summary>
		/// Unit test for the AbsoluteExpirationPolicy.
		/// </summary>
		[Test]
		public void TestAbsoluteExpirationPolicy()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, 0, 1 );
			TestCache = new Cache( new LifeSpanPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotificationAbsolute ) );
			DateTime now = DateTime.Now;
			TestCache.Add( "test key1", "test object", new AbsoluteExpirationPolicy( now.AddSeconds( 5 ) ) );
			Assert.IsTrue( TestCache.Count == 1, "Initial count incorrect." );
			// We wait 6 seconds for the cache object to expire
			System.Threading.Thread.Sleep( 6000 );
			Assert.IsTrue( TestCache.Count == 0, "Incorrect number of elements remain after asynchronous element removal." );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the SlidingWindowPolicy.
		/// </summary>
		[Test]
		public void TestSlidingWindowPolicy()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, 0, 5 );
			TestCache = new Cache( new LifeSpanPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotificationAbsolute ) );
			TestCache.Add( "test key 1", "test object", new SlidingWindowPolicy( expirationSpan ) );
			Assert.IsTrue( TestCache.Count == 1, "Initial count incorrect." );
			System.Threading.Thread.Sleep( 3000 );
			object obj = TestCache.Find( "test key 1" );
			Assert.IsNotNull( obj, "Object not found in Cachne; Find() returned null." );
			System.Threading.Thread.Sleep( 3000 );
			Assert.IsTrue( TestCache.Count == 1, "Object missing from Cache; count is incorrect." );
			System.Threading.Thread.Sleep( 3000 );
			Assert.IsTrue( TestCache.Count == 0, "Object is still in cache; count is incorrect." );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the LifeSpanPolicy.
		/// </summary>
		[Test]
		public void TestLifeSpanPolicy()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, 0, 7 );
			// Create a cache that has a default ExpirationPolicy that does not
			// expire for 3 minutes.
			TestCache = new Cache( new AbsoluteExpirationPolicy( DateTime.Now.AddMinutes( 3 ) ), new CacheElementRemoved( RemovalNotificationAbsolute ) );
			DateTime now = DateTime.Now;
			// Add an item that expires after 7 seconds.
			TestCache.Add( "test key 1", "test object", new LifeSpanPolicy( expirationSpan ) );
			Assert.IsTrue( TestCache.Count == 1, "Initial count incorrect." );
			// sleep for 3 seconds.
			System.Threading.Thread.Sleep( 3000 );
			// Retrieve the object from the cache.
			object obj = TestCache.Find( "test key 1" );
			Assert.IsNotNull( obj, "Object not found in Cachne; Find() returned null." );
			// Sleep for 2 more seconds.
			System.Threading.Thread.Sleep( 2000 );
			// The object should still be in the cache. (we've counted down 5 seconds at this point)
			Assert.IsTrue( TestCache.Count == 1, "Object missing from Cache; count is incorrect." );
			// Now sleep for 3 more seconds.
			System.Threading.Thread.Sleep( 3000 );
			// Verify that the cache has been cleared of the expired item.
			Assert.IsTrue( TestCache.Count == 0, "Object is still in cache; count is incorrect." );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the default LifeSpanPolicy. 
		/// </summary>
		[Test]
		public void TestDefaultLifeSpanPolicy()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, 0, 5 );
			// Create a Cache that has a default expiration time of 5 seconds.
			TestCache = new Cache( new LifeSpanPolicy( expirationSpan ) , new CacheElementRemoved( RemovalNotificationAbsolute ) );
			// Add an object and allow it to inherit the Cache's default expiration policy.
			TestCache.Add( "test key 1", "test object" );
			Assert.IsTrue( TestCache.Count == 1, "Invalid initial count." );
			Assert.IsNotNull( TestCache.Find( "test key 1" ) );
			System.Threading.Thread.Sleep( 6000 );
			Assert.IsNull( TestCache.Find( "test key 1" ) );
			Assert.IsTrue( TestCache.Count == 0, "Invalid count after waiting." );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the default AbsoluteExpirationPolicy. 
		/// </summary>
		[Test]
		public void TestDefaultAbsoluteExpirationPolicy()
		{
			i_NotificationFired = false;
			DateTime now = DateTime.Now;
			// Create a Cache that has a default expiration time of 5 seconds.
			TestCache = new Cache( new AbsoluteExpirationPolicy( now.AddSeconds( 5 ) ), new CacheElementRemoved( RemovalNotificationAbsolute ) );
			// Add an object and allow it to inherit the Cache's default expiration policy.
			TestCache.Add( "test key 1", "test object" );
			Assert.IsTrue( TestCache.Count == 1, "Initial count incorrect." );
			Assert.IsNotNull( TestCache.Find( "test key 1" ) );
			// We wait 6 seconds for the cache object to expire
			System.Threading.Thread.Sleep( 6000 );
			Assert.IsTrue( TestCache.Count == 0, "Incorrect number of elements remain after asynchronous element removal." );
			Assert.IsNull( TestCache.Find( "test key 1" ) );
			TestCache.Close();
			TestCache = null;
		}

		/// <summary>
		/// Unit test for the default SlidingWindowPolicy. 
		/// </summary>
		[Test]
		public void TestDefaultSlidingWindowPolicy()
		{
			i_NotificationFired = false;
			TimeSpan expirationSpan = new TimeSpan( 0, 0, 5 );
			// Create a Cache that has a default expiration of 5 seconds.
			TestCache = new Cache( new SlidingWindowPolicy( expirationSpan ), new CacheElementRemoved( RemovalNotificationAbsolute ) );
			// Add an object and allow it to inherit the Cache's default expiration policy.
			TestCache.Add( "test key 1", "test object" );
			Assert.IsTrue( TestCache.Count == 1, "Initial count incorrect." );
			// Wait 3 seconds, then touch the object to slide its window
			System.Threading.Thread.Sleep( 3000 );
			Assert.IsNotNull( TestCache.Find( "test key 1" ), "Object not found in Cachne; Find() returned null." );
			// Sleep for 4 seconds
			System.Threading.Thread.Sleep( 4000 );
			// The object should still be in the cache. The sliding window should've been bumped at 3 seconds
			Assert.IsTrue( TestCache.Count == 1, "Object missing from Cache; count is incorrect." );
			// Now sleep for 4 more seconds.
			System.Threading.Thread.Sleep( 4000 );
			// Verify that the cache has been cleared of the expired item.
			Assert.IsTrue( TestCache.Count == 0, "Object is still in cache; count is incorrect." );
			TestCache.Close();
			TestCache = null;
		}
		#endregion

		#region Private - RemovalCallbackFunctions

        /// <summary>
        /// Invoked by the Cache if an element is expired in an asynchronous manner. 
        /// </summary>
        /// <param name="key">key of the invalidated element</param>
		/// <param name="value">the cached element or reference to this object</param>
		private void RemovalNotification( object key, Object value )
		{
			i_NotificationFired = true;
			string temp = key as string;
			Assert.IsTrue( temp == "test key1", "RemovalNotification:  Key returned is not correct." );
		}

        /// <summary>
        /// Invoked by the Cache if an element is expired in an asynchronous manner. 
        /// </summary>
        /// <param name="key">key of the invalidated element</param>
        /// <param name="value">the cached element or reference to this object</param>
		private void RemovalNotification2( object key, Object value )
		{
			i_RemovedCount += 1;
			if( i_RemovedCount % 1000 == 0 )
			{
				Console.WriteLine( i_RemovedCount.ToString() );
			}
			if( i_RemovedCount == i_NumberOfItemsForCache )
			{
				Assert.IsTrue( TestCache.Count == 0 );
			}
		}

        /// <summary>
        /// Invoked by the Cache if an element is expired in an asynchronous manner. 
        /// <param name="key">key of the invalidated element</param>
        /// <param name="value">the cached element or reference to this object</param>
        /// This version is for testing the absolute expiraion policy. 
        /// </summary>
		private void RemovalNotificationAbsolute( object key, Object value )
		{
			// Cannot insert Asserts because Thread will only send first failed Assert after the tread completes
			i_NotificationFired = true;
		}

		#endregion

		#region Fields
		private Boolean i_NotificationFired = false;
		private int i_RemovedCount = 0;
		private int i_NumberOfItemsForCache = 200000;
		private Cache i_TestCache;
		#endregion 

        #region Properties
        /// <summary>
        /// Instance of Cache for testing
        /// </summary>
        /// <returns></returns>
        private Cache TestCache { get{ return i_TestCache; } set { i_TestCache = value; } }
		#endregion
	}
}
