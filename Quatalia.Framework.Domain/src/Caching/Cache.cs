using System;
using System.Collections;
using System.Threading;


using Quatalia.Framework.Domain;

namespace Quatalia.Framework.Domain.Caching
{
    /// <summary>
    /// Shared store that wraps each value in a CacheElement with its own policy. The constructor
    /// starts a background thread that drops expired elements every i_SleepInterval milliseconds
    /// and raises CacheElementRemovedListeners once for each one dropped.
    /// </summary>
    [Serializable]
    public class Cache
    {
        #region Constants and Enumerations



        /// <summary>
        /// Used only by the parameterless constructor, which builds a LifeSpanPolicy of 60 minutes.
        /// </summary>
        const int DEFAULT_LIFESPAN_MINUTES = 60;

        const int DEFAULT_SLEEP_INTERVAL = 500;

        /// <summary>
        /// The constructor accepts a sleep interval only within 200 to 60000 inclusive. Anything
        /// outside the range is replaced by the 500 default rather than clamped, so 100 becomes
        /// 500, not 200.
        /// </summary>
        const int SLEEP_INTERVAL_LOWER_LIMIT = 200; //200 milliseconds = 5 garbage collections per second

        const int SLEEP_INTERVAL_UPPER_LIMIT = 60000; //60000 milliseconds = once per minute

        /// <summary>
        /// Only the starting capacity of the expired-key list; the list grows past it as needed.
        /// </summary>
        const int INITIAL_DELETE_KEYS_SIZE = 5;

        const string INVALID_POLICY_PARAM_MESSAGE = "The policy parameter cannot be null.  To add an element without a policy, call the appropriate Add method.";


        #endregion Constants and Enumerations

        #region Fields

        private bool i_IsActive = false;
        private Hashtable i_Elements = null;
        private Thread i_GarbageCollectionThread = null;
        private AbstractCachingPolicy i_DefaultCachingPolicy = null;
        private CacheElementRemoved i_CacheElementRemovedEvent = null;

        private int i_SleepInterval;

        #endregion Fields

        #region Events

        /// <summary>
        /// Called when an element is removed from the cache. This member is an event,
        /// and hence, you can wire up as many methods to this element
        /// removal event as you like -- the only caveat is that the same prototype is used for
        /// the delegates referent -- thus, you cannot use delegates for each element
        /// in the cache, but rather use this one, and depend on the Key/Value of
        /// the element to determine who was removed.
        /// </summary>
        public event CacheElementRemoved CacheElementRemovedListeners
        {
            add
            {
                i_CacheElementRemovedEvent += value;
            }

            remove
            {
                i_CacheElementRemovedEvent -= value;
            }
        }
        #endregion Events

        #region Properties

        private CacheElementRemoved CacheElementRemovedEvent          { get { return i_CacheElementRemovedEvent; } }
        private Hashtable           Elements                          { get { return i_Elements;                 } set { i_Elements = value;                 } }
        private Thread              GarbageCollectionThread           { get { return i_GarbageCollectionThread;  } set { i_GarbageCollectionThread = value;  } }
        public  AbstractCachingPolicy     DefaultCachingPolicy              { get { return i_DefaultCachingPolicy;     } set { i_DefaultCachingPolicy = value;     } }

        /// <summary>
        /// Makes the whole thing look like an array.
        /// </summary>
        public object this[object index]
        {
            get
            {
                return Find(index);
            }

            set
            {
                Add(index, value);
            }
        }

        /// <summary>
        /// Number of elements in this cache.
        /// </summary>
        public int Count
        {
            get
            {
                // Includes elements that have expired but have not yet been swept.
                return Elements.Count;
            }
        }

        /// <summary>
        /// True if the cache is active.  Methods that add, find or
        /// remove elements do nothing if it is false.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return i_IsActive;
            }
        }

        #endregion Properties

        #region Private/Protected Methods

        /// <summary>
        /// Runs in a thread invoked by the constructor.  Expired Elements
        /// are removed unless they are runtime.
        /// </summary>
        private void DoCollections()
        {

            // The flag is read once per pass, so the loop notices Close only when it next wakes.
            while (IsActive)
            {
                CollectGarbage();

                // The sweep runs before the sleep, so the first sweep happens as soon as the
                // thread starts.
                Thread.Sleep(i_SleepInterval);
            }

        }

        /// <summary>
        /// Cast each key to a value - check if they have expired.  Raise any
        /// events before removing.
        /// </summary>
        private void CollectGarbage()
        {
            // Keys are gathered from a copy first, because removing from Elements while
            // enumerating it throws InvalidOperationException.
            ArrayList deleteKeys = ElementsToDelete();
            CacheElement thisElement;

            foreach (object thisKey in deleteKeys)
            {
                // The element is read before Remove so its value can still be handed to the
                // listeners. Listeners run on the sweeper thread after the entry is gone, so a
                // Find from a listener returns null.
                thisElement = Elements[thisKey] as CacheElement;
                Elements.Remove(thisKey);

                // A key the caller removed after it was listed is gone already and raises nothing.
                if (thisElement != null)
                {
                    RaiseRemovedEvent(thisKey, thisElement.Value);
                }
            }
        }

        /// <summary>
        /// Build an arry list of the elements that have expired (and no longer
        /// run time).
        /// </summary>
        /// <returns></returns>
        private ArrayList ElementsToDelete()
        {
            ArrayList deleteKeys = new ArrayList(INITIAL_DELETE_KEYS_SIZE);

            // need to clone because you cannot alter a hashtable as you iterate
            // through it.
            Hashtable tempTable = Elements.Clone() as Hashtable;

            System.Collections.IDictionaryEnumerator en = tempTable.GetEnumerator();

            while (en.MoveNext())
            {
                DictionaryEntry thisEntry = (DictionaryEntry)en.Current;
                // Only Add writes into Elements, so every value is a CacheElement.
                CacheElement element = thisEntry.Value as CacheElement;

                // The element decides expiry itself; the cache never compares times.
                if (element.IsExpired())
                {
                    deleteKeys.Add(thisEntry.Key);
                }




            }

            return deleteKeys;
        }

        /// <summary>
        /// Raises the even with the specified key and value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void RaiseRemovedEvent(object key, object value)
        {
            // With no listeners attached, the element is still removed and nothing is raised.
            if (CacheElementRemovedEvent != null)
                CacheElementRemovedEvent(key, value);
        }

        private void KillGarbageCollectionThread()
        {
            if (GarbageCollectionThread != null)
            {
                // Checked again under the lock, so concurrent callers abort and clear the thread
                // only once.
                lock (GarbageCollectionThread)
                {
                    if (GarbageCollectionThread != null)
                    {
                        // Abort ends the sweeper even while it sleeps. The loop alone would stop
                        // only after its next wake.
                        GarbageCollectionThread.Abort();

                        GarbageCollectionThread = null;
                    }
                }
            }
        }

        #endregion Private/Protected Methods

        #region Public Methods

        /// <summary>
        /// Adds an object to the cache. A key must be submitted as well. And
        /// upon failure, an exception is thrown.
        /// </summary>
        /// <param name="key">Any valid object.</param>
        /// <param name="value">The object you wish to cache.</param>
        /// <returns>The value as it was added to the cache.</returns>

        public object Add(object key, object value, AbstractCachingPolicy policy)
        {

            // Checked even when the cache is inactive. The two-argument Add ends up here too, so
            // it throws when DefaultCachingPolicy is null.
            if (policy == null)
            {
                throw new Exception(INVALID_POLICY_PARAM_MESSAGE);
            }

            if (IsActive)
            {
                CacheElement element = new CacheElement(value, policy);
                // Hashtable.Add throws ArgumentException for an existing key, so neither Add nor
                // the indexer setter can overwrite an entry. Remove the key first.
                Elements.Add(key, element);
                // Both times are set from one reading, so a new element's last access equals its
                // add time.
                DateTime currentDateTime = DateTime.Now;
                element.TimeAdded = currentDateTime;
                element.TimeLastAccessed = currentDateTime;

                return element.Value;

            }

            // An inactive cache stores nothing and reports no error.
            return null;
        }

        /// <summary>
        /// Adds an object to the cache, using the default caching policy.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public object Add(object key, object value)
        {
            return Add(key, value, DefaultCachingPolicy);
        }

        /// <summary>
        /// Find an object in the cache. A key must be submitted and the
        /// object being searched for is returned. Will return null
        /// if there is no cache element with the specified key.
        /// </summary>
        /// <param name="key">Any valid object.</param>
        /// <returns>The object you are looking for.</returns>
        public object Find(object key)
        {
            if (IsActive)
            {
                CacheElement element = Elements[key] as CacheElement;

                if (element != null)
                {
                    // Each successful Find refreshes the last-access time.
                    element.TimeLastAccessed = DateTime.Now;

                    return element.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the removed value, or null when the key is absent or the cache is inactive. No
        /// removal event is raised here; only the sweeper raises it.
        /// </summary>
        public object Remove(object key)
        {
            if (IsActive)
            {
                CacheElement element = Elements[key] as CacheElement;

                if (element != null)
                {
                    Elements.Remove(key);

                    return element.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Closes the cache, clearing every element in the cache.
        /// </summary>
        public void Close()
        {
            // Cleared first so Add, Find and Remove become no-ops before the table is emptied.
            // Clearing raises no removal events.
            i_IsActive = false;

            KillGarbageCollectionThread();

            Elements.Clear();


        }


        #endregion Public Methods

        #region Constructors and Destructors

        public Cache() : this(new LifeSpanPolicy(new TimeSpan(0, DEFAULT_LIFESPAN_MINUTES, 0)), DEFAULT_SLEEP_INTERVAL)
        {}

        public Cache(AbstractCachingPolicy defaultPolicy) : this(defaultPolicy, DEFAULT_SLEEP_INTERVAL)
        {}

        public Cache(AbstractCachingPolicy defaultPolicy, int sleepInterval) : this(defaultPolicy, null, sleepInterval)
        {}

        public Cache(AbstractCachingPolicy defaultPolicy, CacheElementRemoved notificationMethod) : this(defaultPolicy, notificationMethod, DEFAULT_SLEEP_INTERVAL)
        {}

        public Cache(AbstractCachingPolicy defaultPolicy, CacheElementRemoved notificationMethod, int sleepInterval)
        {
            DefaultCachingPolicy = defaultPolicy;

            if (notificationMethod != null)
            {
                CacheElementRemovedListeners += notificationMethod;
            }


            // Example: 500 stays 500; 100 and 90000 both become 500.
            i_SleepInterval = (sleepInterval >= SLEEP_INTERVAL_LOWER_LIMIT && sleepInterval <= SLEEP_INTERVAL_UPPER_LIMIT) ? sleepInterval : DEFAULT_SLEEP_INTERVAL;


            // The table must exist and the flag must be true before the thread starts, or the
            // sweep loop would exit at once. Writes are synchronized, since the sweeper removes
            // from the table while callers add and remove.
            Elements = Hashtable.Synchronized(new Hashtable());
            i_IsActive = true;

            GarbageCollectionThread = new Thread(new ThreadStart(DoCollections));
            // A background sweeper, so a cache that is never closed does not keep the process alive.
            GarbageCollectionThread.IsBackground = true;
            GarbageCollectionThread.Start();
        }

        /// <summary>
        /// Close the cache, clearing it and deallocating all resources.
        /// </summary>
        ~Cache()
        {
            Close();
        }

        #endregion Constructors and Destructors


    }
}
