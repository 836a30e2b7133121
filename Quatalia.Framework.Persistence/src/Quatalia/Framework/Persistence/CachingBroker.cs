using System;
using System.Collections;
using System.Data.SqlClient;
using Quatalia.Framework.Domain.Caching;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// A broker that keeps what it loads in one cache shared by every caching broker. A broker
	/// registers the keys it caches under, so ClearCache can drop them; a key registered by
	/// several brokers stays registered until each has unregistered it.
	/// </summary>
	[Serializable]
	public abstract class CachingBroker : AbstractBroker
	{
		#region Fields
		private static Cache c_Cache = new Cache();
		private static ArrayList c_Keys = new ArrayList();
		#endregion Fields

		#region Properties

		/// <summary>
		/// The cache shared by all caching brokers.
		/// </summary>
		protected Cache Cache
		{
			get { return c_Cache; }
		}

		/// <summary>
		/// The registered keys, one entry per registration.
		/// </summary>
		protected ArrayList Keys
		{
			get { return c_Keys; }
		}
		#endregion Properties

		#region Protected Methods

		protected void RegisterKey(string key)
		{
			// Brokers unregister from their finalizers, on the finalizer thread.
			lock (c_Keys.SyncRoot)
			{
				c_Keys.Add(key);
			}
		}

		/// <summary>
		/// Removes one registration of the key; the cached item stays.
		/// </summary>
		protected void UnregisterKey(string key)
		{
			lock (c_Keys.SyncRoot)
			{
				c_Keys.Remove(key);
			}
		}

		/// <summary>
		/// Caches the item under the key, replacing what was cached under it.
		/// </summary>
		protected void CacheItem(string key, object item)
		{
			Cache.Remove(key);
			Cache.Add(key, item);
		}

		protected void RemoveCacheItem(string key)
		{
			Cache.Remove(key);
		}

		/// <summary>
		/// Drops the items cached under the registered keys.
		/// </summary>
		protected void ClearCache()
		{
			lock (c_Keys.SyncRoot)
			{
				foreach (string key in c_Keys)
				{
					Cache.Remove(key);
				}
			}
		}
		#endregion Protected Methods

		#region Constructors

		protected CachingBroker() : this((string)null)
		{
		}

		protected CachingBroker(string connectionString) : base(connectionString)
		{
		}

		protected CachingBroker(SqlTransaction txn) : base(txn)
		{
		}
		#endregion Constructors
	}
}
