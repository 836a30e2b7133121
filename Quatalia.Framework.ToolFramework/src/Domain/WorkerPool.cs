/*
 * Runs units of work on separate threads, with at most PoolSize listed at a time. Run starts a
 * dispatch thread and waits for it. That loop waits while the pool is full, asks the GetUnitOfWork
 * callback for the next unit, and starts each unit on a new thread until the callback returns null
 * or the pool is aborted. Finished threads are dropped from WorkerPoolList by polling every
 * SleepTime milliseconds, and after dispatch ends Run keeps polling until the list is empty. An
 * error caught on the dispatch thread aborts all workers and is rethrown by Run.
 */
using System;
using System.Collections;
using System.Threading;
using Quatalia.Framework.ToolFramework.Exceptions;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// WorkerPool will produce a set number of threads
    /// to execute and track the task number that can be executed in
    /// an asynchronous manner.
	/// </summary>
	[Serializable]
	public class WorkerPool
	{
        /// <summary>
        /// {0} is the list count when the thread is added, so names repeat once finished threads
        /// have been purged.
        /// </summary>
        private const string WORKER_THREAD_NAME = "WorkerPool-UnitOfWork#{0}";
        private const string POOL_THREAD_NAME = "WorkerPool";

		//Instance data
		private GetUnitOfWork i_GetUnitOfWorkMethod;
        private int i_ProcessedCount;
        private int i_SleepTime;
		private int	i_PoolSize;
		/// <summary>
		/// Checked by the dispatch loop on its own thread and set by Abort, which may run on other
		/// threads.
		/// </summary>
		private bool i_IsAborted;
		private Thread i_MainThread;
		private ArrayList i_WorkerPoolList;
        /// <summary>
        /// Written on the dispatch thread and read by Run after Join.
        /// </summary>
        private Exception i_Error;

        #region Method Abort
        /// <summary>
        /// Stops the dispatch loop from starting more workers and aborts every live worker. The
        /// loop sees IsAborted at its next check.
        /// </summary>
        public void Abort()
        {
            IsAborted = true;
            AbortWorkers();
        }
        #endregion

        #region Method IsAtCapacity()
        /// <summary>
        /// Counts listed threads, finished or not. With PoolSize 25, dispatch pauses at 25 entries
        /// until PurgePool removes one that has stopped.
        /// </summary>
        public bool IsAtCapacity()
        {
            return WorkerPoolList.Count == PoolSize;
        }
        #endregion

        #region Method HasThreadsRunning()
        public bool HasThreadsRunning()
        {
            return WorkerPoolList.Count > 0;
        }
        #endregion

        #region Method Run()
        //
        // Core Method
        //
        /// <summary>
        /// Run the WorkerPool
        /// </summary>
        public void Run()
        {
            // Join makes Run block until the dispatch loop ends.
            MainThread = new Thread(new ThreadStart(BeginWork));
            MainThread.Name = POOL_THREAD_NAME;
            MainThread.Start();
            MainThread.Join();

            // Workers still running after dispatch ends are waited for here.
            SleepWhileFinishingWork();

            if(Error != null)
            {
                // Rethrowing on the caller's thread lets Engine.Run see failures from the dispatch
                // thread.
                throw Error;
            }
        }
        #endregion

        #region Properties public and private
        public int WorkerCount
        {
            get { return i_WorkerPoolList.Count; }
        }
        public int ProcessedCount
        {
            get { return PrimProcessedCount; }
        }
        private bool IsThreadDone(Thread thread)
        {
            // A thread counts as done only when Stopped or Aborted. One that is sleeping, waiting
            // or not yet started stays in the pool.
            return (thread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted)) != 0;  
        }
        #endregion

        #region Method PurgePool()
        private void PurgePool()
        {
            // Dead threads are collected first and removed afterwards because an ArrayList can't
            // be changed while it is being enumerated.
            lock (WorkerPoolList.SyncRoot)
            {
                ArrayList deadWorkers = new ArrayList();

                foreach (Thread thread in WorkerPoolList)
                {
                    if (IsThreadDone(thread))
                    {
                        deadWorkers.Add(thread);
                    }
                }
                foreach (Thread thread in deadWorkers)
                {
                    WorkerPoolList.Remove(thread);
                }
            }
        }
        #endregion

        private void SleepWhileFinishingWork()
        {
            while (HasThreadsRunning())
            {
                Thread.Sleep(SleepTime);
                PurgePool();
            }
        }

		#region Method SleepIfFull()
        private void SleepIfFull()
		{
			while (IsAtCapacity())
			{
                Thread.Sleep(SleepTime);
                PurgePool();
			}
		}
		#endregion

        #region Method BeginWork()
        //
        // This method is sub-ordinate to the Run() method.
        // This method is intended to be called as its own thread.
        // This method cycles through all the tasks calling each task
        // with all the supplied visitors.
        //
        private void BeginWork()
        {
            try
            {
                bool isMoreWorkToDo = true;

                IsAborted = false;

                // The loop ends when the callback returns null, or when IsAborted is set by Abort
                // or AbortWorkers.
                for (IUnitOfWork unitOfWork = null; (unitOfWork != null || isMoreWorkToDo) && !IsAborted; )
                {
                    SleepIfFull();

                    unitOfWork = GetUnitOfWorkMethod();
                    // A unit fetched after an abort is dropped without being started.
                    if (unitOfWork != null && !IsAborted)
                    {
                        StartWorker(unitOfWork);
                    }
                    else
                    {
                        isMoreWorkToDo = false;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // ResetAbort cancels the pending abort so the runtime does not rethrow it when
                // this catch ends. The thread then finishes normally after aborting the workers.
                Thread.ResetAbort();
                AbortWorkers();
            }
            catch (Exception error)
            {
                lock (this)
                {
                    // Stored for Run, which rethrows it once the dispatch thread has ended.
                    Error = error;
                }

                AbortWorkers();
            }
        }
        #endregion

        #region Method AbortWorkers()
        private void AbortWorkers()
        {
            // Set first so the dispatch loop starts no new workers while the list is being
            // cleared.
            IsAborted = true;
            bool abortSelf = false;
            lock (WorkerPoolList.SyncRoot)
            {
                foreach (Thread thread in WorkerPoolList)
                {
                    // When a worker's own error leads here, through UnitOfWork,
                    // Engine.ReceiveTaskException and Abort, that worker is in the list. It is
                    // aborted last, after the lock is released, so the other workers are stopped
                    // and the list cleared first.
                    if (thread == Thread.CurrentThread)
                    {
                        abortSelf = true;
                    }
                    else if (thread.IsAlive)
                    {
                        thread.Abort();
                    }
                }
                // Clearing empties the pool at once, so SleepWhileFinishingWork does not wait for
                // aborted threads to reach Stopped.
                WorkerPoolList.Clear();
            }
            if (abortSelf)
            {
                Thread.CurrentThread.Abort();
            }
        }
        #endregion

        #region Method StartWorker()
        //
        // This method is called once for ever unit of work that pops off
        // the task queue.  
        //
        private void StartWorker(IUnitOfWork unitOfWork)
        {
            Thread newThread;
            ThreadStart unitOfWorkDelegate;

            unitOfWorkDelegate = new ThreadStart(unitOfWork.Start);
            newThread = new Thread(unitOfWorkDelegate);
            lock (WorkerPoolList.SyncRoot)
            {
                // Naming and adding under the lock keeps the name's number tied to the list count
                // and keeps PurgePool from enumerating the list while it changes.
                newThread.Name = String.Format(WORKER_THREAD_NAME, WorkerCount);
                WorkerPoolList.Add(newThread);

            }
            // The thread is listed before it starts, so IsAtCapacity counts it before it runs.
            newThread.Start();

            //This is used as a metric.
            PrimProcessedCount += 1;
        }
        #endregion

        #region Properties Private

        private Exception Error
        {
            get
            {
                return i_Error;
            }
            set
            {
                i_Error = value;
            }
        }

        /// <summary>
        /// Counts workers started, not finished. A unit that throws or is aborted still counts.
        /// </summary>
        private int PrimProcessedCount
        {
            get
            {
                return i_ProcessedCount;
            }
            set
            {
                i_ProcessedCount = value;
            }
        }

        private int PoolSize { get { return i_PoolSize; } set { i_PoolSize = value; } }

        private ArrayList WorkerPoolList { get { return i_WorkerPoolList; } set { i_WorkerPoolList = value; } }

        private bool IsAborted { get { return i_IsAborted; } set { i_IsAborted = value; } }

        private Thread MainThread { get { return i_MainThread; } set { i_MainThread = value; } }

        private GetUnitOfWork GetUnitOfWorkMethod { get { return i_GetUnitOfWorkMethod; } set { i_GetUnitOfWorkMethod = value; } }

        private int SleepTime { get { return i_SleepTime; } set { i_SleepTime = value; } }
        #endregion

        #region Constructors
		//
		// Construct and initialize a  WorkerPool instance.
		//
		public WorkerPool(GetUnitOfWork getUnitOfWork, int size, int sleepTime)
		{
            // The values are stored as given. The sleep time is in milliseconds, as passed to
            // Thread.Sleep.
            GetUnitOfWorkMethod = getUnitOfWork;
            WorkerPoolList = new ArrayList();
            SleepTime = sleepTime;
            PoolSize = size;
            PrimProcessedCount = 0;
            IsAborted = false;
            Error = null;
        }
		#endregion
	}
}
