using System;
using System.Collections;
using System.Threading;
using Quatalia.Framework.Domain.Threading.Exceptions;

namespace Quatalia.Framework.Domain.Threading {
	/// <summary>
	/// This class manages a pool of threads which perform a
	/// given task on a list of targets (work). The pool takes
	/// work from its local queue and, when the queue is empty,
	/// requests more work through the <see cref="GetUnitOfWork"/>
	/// delegate provided by the requester. The Worker Pool
	/// manages the threads by aborting them if they exceed the
	/// timeout or upon an abort requested by the creator of the
	/// Worker Pool instance.
	/// 
	/// When the WorkerPool is created, the caller must supply a size
	/// for the number of threads in the pool, a sleep time used to 
	/// wait for activity from the threads and a delegate used
	/// to obtain more work units.
	/// 
	/// If the caller wants to be notified of activity within the 
	/// pool, they must first subscribe to the appropriate event
	/// via the event handler delegates.
	/// 
	/// To start the thread pool, the caller must invoke the 
	/// Run() method which puts the workers in motion.  The
	/// call to Run() is a blocking call and does not return
	/// until all the work is completed or an abort is requested.
	/// The breakdown for starting the threads is as follows:
	/// 
	/// (a) call Run() - run pool is called.
	/// (b) Run() starts the main thread.
	/// (c) main thread begins execution in BeginWork() and
	/// (d) starts a worker for each unit of work, waiting while
	///     the pool is at capacity.
	/// (e) the main thread returns when there is no more work
	///     or an abort is requested.
	/// (f) Run() waits for the running workers to finish.
	/// 
	/// RunAsService() starts the main thread in ContinueWork(),
	/// which keeps waiting for more work until the service is
	/// stopped or aborted.
	/// </summary>
	[Serializable]
	public class WorkerPool {

		// Local Constants
		private const string WORKER_THREAD_NAME = "WorkerPool-UnitOfWork{0}";
		private const string POOL_THREAD_NAME = "WorkerPool";
		public const int DEFAULT_SLEEP_TIME = 100;
		public const int DEFAULT_POOL_SIZE = 10;
		public const int NO_TIMEOUTS = -1;

		/// <summary>
		/// Pairs a unit of work with the thread running it. The thread's name is its key in
		/// RunningWorkers.
		/// </summary>
		private class Worker {
			public TimedUnitOfWork Work;
			public Thread Thread;
			public Worker(TimedUnitOfWork work, Thread thread) {
				Work = work;
				Thread = thread;
			}
		}

		#region Delegate Events
        public event Aborted AbortedListeners {
            add { AbortedEvent += value; }
            remove { AbortedEvent -= value; }
        }

        public event AllCompleted AllCompletedListeners {
            add { AllCompletedEvent += value; }
            remove { AllCompletedEvent -= value; }
        }

        public event Completed CompletedListeners {
            add { CompletedEvent += value; }
            remove { CompletedEvent -= value; }
        }

        public event ErrorOccurred ErrorOccurredListeners {
            add { ErrorOccurredEvent += value; }
            remove { ErrorOccurredEvent -= value; }
        }

        public event NoMoreWorkDetected NoMoreWorkDetectedListeners {
            add { NoMoreWorkDetectedEvent += value; }
            remove { NoMoreWorkDetectedEvent -= value; }
        }

        public event PoolStarted PoolStartedListeners {
            add { PoolStartedEvent += value; }
            remove { PoolStartedEvent -= value; }
        }

        public event Queued QueuedListeners {
            add { QueuedEvent += value; }
            remove { QueuedEvent -= value; }
        }

        public event QueueLimitReached QueueLimitReachedListeners {
            add { QueueLimitReachedEvent += value; }
            remove { QueueLimitReachedEvent -= value; }
        }

        public event Requested RequestedListeners {
            add { RequestedEvent += value; }
            remove { RequestedEvent -= value; }
        }

        public event Started StartedListeners {
            add { StartedEvent += value; }
            remove { StartedEvent -= value; }
        }

	    public event Timeout TimeoutListeners {
	        add { TimeoutEvent += value; }
	        remove { TimeoutEvent -= value; }
	    }
		#endregion

		#region Private Variables
		private Aborted i_AbortedEvent;
		private AllCompleted i_AllCompletedEvent;
		private Completed i_CompletedEvent;
		private Exception i_Error;
		private ErrorOccurred i_ErrorOccurredEvent;
		private bool i_IsAborted;
		private Thread i_MainThread;
		private NoMoreWorkDetected i_NoMoreWorkDetectedEvent;
		private PoolStarted i_PoolStartedEvent;
		private int i_PoolSize;
		private int i_ProcessedCount;
		private Queued i_QueuedEvent;
		private Requested i_RequestedEvent;
		private GetUnitOfWork i_RequestMoreWork;
		private int i_SleepTime;
		private Started i_StartedEvent;
		private Hashtable i_RunningWorkers;
		private Queue i_WorkQueue;
		private int i_QueueSizeLimit;
		private QueueLimitReached i_QueueLimitReachedEvent;
		private Timeout i_TimeoutEvent;
		private int i_Timeout;
		private bool i_IsRunningAsService;
		#endregion

		#region Private Properties / Delegates
        private Aborted AbortedEvent
        {
            get { return i_AbortedEvent; }
            set { i_AbortedEvent = value; }
        }

        private AllCompleted AllCompletedEvent
        {
            get { return i_AllCompletedEvent; }
            set { i_AllCompletedEvent = value; }
        }

        private bool CanRequestWork {
            get { return (RequestMoreWork != null); }
        }

        private Completed CompletedEvent {
            get { return i_CompletedEvent; }
            set { i_CompletedEvent = value; }
        }

        private ErrorOccurred ErrorOccurredEvent {
            get { return i_ErrorOccurredEvent; }
            set { i_ErrorOccurredEvent = value; }
        }

        private bool HasTimeout {
            // Both NO_TIMEOUTS (-1) and 0 disable timeouts.
            get { return this.Timeout > 0; }
        }

        private Thread MainThread {
            get { return i_MainThread; }
            set { i_MainThread = value; }
        }

        private Requested RequestedEvent {
            get { return i_RequestedEvent; }
            set { i_RequestedEvent = value; }
        }

        private GetUnitOfWork RequestMoreWork
        {
            get { return i_RequestMoreWork; }
            set { i_RequestMoreWork = value; }
        }

        private Timeout TimeoutEvent {
            get { return i_TimeoutEvent; }
            set { i_TimeoutEvent = value; }
        }

        private Hashtable RunningWorkers {
            get { return i_RunningWorkers; }
            set { i_RunningWorkers = value; }
        }

        private NoMoreWorkDetected NoMoreWorkDetectedEvent {
            get { return i_NoMoreWorkDetectedEvent; }
            set { i_NoMoreWorkDetectedEvent = value; }
        }

        private PoolStarted PoolStartedEvent {
            get { return i_PoolStartedEvent; }
            set { i_PoolStartedEvent = value; }
        }

        private Started StartedEvent
        {
            get { return i_StartedEvent; }
            set { i_StartedEvent = value; }
        }

        private Queued QueuedEvent {
            get { return i_QueuedEvent; }
            set { i_QueuedEvent = value; }
        }

        private QueueLimitReached QueueLimitReachedEvent {
            get { return i_QueueLimitReachedEvent; }
            set { i_QueueLimitReachedEvent = value; }
        }

        private Queue WorkQueue {
            get { return i_WorkQueue; }
            set { i_WorkQueue = value; }
        }
		#endregion

		#region Others
        /// <summary>
        /// No param constructor.
        /// </summary>
        public WorkerPool() : this(null, DEFAULT_POOL_SIZE, DEFAULT_SLEEP_TIME) {}

	    /// <summary>
	    /// No queue limit and no timeouts.
	    /// </summary>
	    public WorkerPool(GetUnitOfWork requestMoreWork, int size, int sleepTime)
	        : this(requestMoreWork, size, sleepTime, int.MaxValue, NO_TIMEOUTS) {}

        public WorkerPool(GetUnitOfWork requestMoreWork, int size, int sleepTime, int queueSizeLimit)
            : this(requestMoreWork, size, sleepTime, queueSizeLimit, NO_TIMEOUTS) {}
        
        public WorkerPool(GetUnitOfWork requestMoreWork, int size, int sleepTime, int queueSizeLimit, int timeout) {
			RequestMoreWork = requestMoreWork;
			RunningWorkers = new Hashtable();
			SleepTime = sleepTime;
			PoolSize = size;
		    // A limit of zero or below means no limit; for example, 0 or -5 both become
		    // int.MaxValue.
		    QueueSizeLimit = queueSizeLimit > 0 ? queueSizeLimit : int.MaxValue;
			this.Timeout = timeout;
			ProcessedCount = 0;
			IsAborted = false;
			Error = null;
			WorkQueue = new Queue();
			IsRunningAsService = false;
		}
		#endregion

		#region Properties
		public Exception Error {
			get { return i_Error; }
			private set { i_Error = value; }
		}

	    public bool IsAborted {
			get { return i_IsAborted; }
			private set { i_IsAborted = value; }
		}

		public bool IsRunningAsService {
			get { return i_IsRunningAsService; }
			private set { i_IsRunningAsService = value; }
		}

		/// <summary>
		/// Returns the maximum number of threads in the thread pool
		/// </summary>
		public int PoolSize {
			get { return i_PoolSize; }
			private set { i_PoolSize = value; }
		}

		public int ProcessedCount {
			get { return i_ProcessedCount; }
			private set { i_ProcessedCount = value; }
		}

	    public int QueueSize {
	        get { return WorkQueue.Count; }
	    }

	    public int QueueSizeLimit {
	        get { return i_QueueSizeLimit; }
	        private set{ i_QueueSizeLimit = value; }
	    }

		public int SleepTime {
			get { return i_SleepTime; }
			private set { i_SleepTime = value; }
		}

		public int Timeout {
			get { return i_Timeout; }
			private set { i_Timeout = value; }
		}

		public int WorkerCount {
			get { return RunningWorkers.Count; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Workers are aborted before the main thread. StopService runs under the same lock, which
		/// is allowed because Monitor locks are reentrant.
		/// </summary>
		public void Abort() {
			lock(this) {
				AbortAllWorkers();
				AbortMainThread();
				IsAborted = true;
				StopService();
			}
		}

		/// <summary>
		/// Adds a unit of work to the queue, unless the queue size limit is reached.
		/// </summary>
		/// <param name="work">IUnitOfWork</param>
		/// <returns>WorkerPool</returns>
		public WorkerPool Enqueue(IUnitOfWork work) {
		    bool wasQueued = false;

		    // Double-checked: the unlocked test skips the lock when the queue is clearly full, and
		    // the locked test stops two callers from both taking the last slot. A full queue
		    // raises QueueLimitReached and then throws.
		    if(WorkQueue.Count < QueueSizeLimit) {
		        lock (WorkQueue.SyncRoot) {
		            if(WorkQueue.Count < QueueSizeLimit) {
		                wasQueued = true;
		                WorkQueue.Enqueue(work);
		            }
		        }
		    }

		    if(wasQueued) {
                RaiseQueuedEvent(work);
		    } else {
		        RaiseQueueLimitReachedEvent();
                throw new QueueLimitReachedException(QueueSizeLimit);
		    }

			return this;
		}

		public bool HasThreadsRunning() {
			return (RunningWorkers.Count > 0);
		}

		public bool IsAtCapacity() {
			return (RunningWorkers.Count == PoolSize);
		}

		/// <summary>
		/// A null monitor is ignored. Registering the same monitor twice subscribes each handler
		/// twice, so every event reaches it twice, and each UnRegister removes only one copy.
		/// </summary>
		public WorkerPool Register(IWorkerPoolMonitor monitor) {
			if (monitor != null) {
				AbortedListeners += monitor.Aborted;
				AllCompletedListeners += monitor.AllCompleted;
				CompletedListeners += monitor.Completed;
				ErrorOccurredListeners +=  monitor.ErrorOccurred;
				NoMoreWorkDetectedListeners += monitor.NoMoreWorkDetected;
				PoolStartedListeners += monitor.PoolStarted;
				StartedListeners += monitor.Started;
                QueuedListeners += monitor.Queued;
                RequestedListeners += monitor.Requested;
                QueueLimitReachedListeners += monitor.QueueLimitReached;
                TimeoutListeners += monitor.Timeout;
			}
			return this;
		}

		/// <summary>
		/// This is a blocking call and does not return until all the threads
		/// have returned.  This method should be called when it is expected
		/// that it should take a finite amount of time.  Run() and RunAsService()
		/// are mutually exclusive, where this method does not attempt to take
		/// continuous, over time, requests for more work... unlike RunAsService.
		/// </summary>
		public void Run() {
		    // Run and RunAsService are exclusive, so a running service is stopped before the
		    // blocking run starts.
		    if(IsRunningAsService) StopService();

		    RaisePoolStartedEvent();
			MainThread = new Thread(BeginWork);
			MainThread.Name = POOL_THREAD_NAME;
			MainThread.Start();
			// Join waits only for the main loop to end. SleepWhileFinishingWork then waits for the
			// workers, and it is also where their Completed events are raised in this mode.
			MainThread.Join();
			SleepWhileFinishingWork();
			RaiseAllCompletedEvent();
			// The main thread has already ended, so this only clears the reference.
			AbortMainThread();
			
		    if (Error != null) throw Error;
		}

	    /// <summary>
	    /// This is a non blocking call and returns when the main thread has started.
	    /// The main thread continuously checks for work.  If there is no more work,
	    /// it goes into wait mode checking every SleepTime milliseconds for new work.
	    /// 
	    /// This is ideal for scheduled tasks where threadpools do not need to be recreated
	    /// to continue to process more work from time-to-time.
	    /// </summary>
	    public void RunAsService() {
            // A second call while the service is running does nothing.
            if (!IsRunningAsService) {
                IsRunningAsService = true;
                RaisePoolStartedEvent();
                MainThread = new Thread(ContinueWork);
                MainThread.Name = POOL_THREAD_NAME;
                MainThread.Start();   
            }
		}

        public void StopService() {
            if(IsRunningAsService) {
                // Checked again under the lock so that AllCompleted is raised only once when Stop
                // and Abort race.
                lock(this) {
                    if(IsRunningAsService) {
                        IsRunningAsService = false;
                        RaiseAllCompletedEvent();
                        AbortMainThread();
                    }
                }    
            }
        }

		public WorkerPool UnRegister(IWorkerPoolMonitor monitor) {
			if (monitor != null) {
				AbortedListeners -= monitor.Aborted;
				AllCompletedListeners -= monitor.AllCompleted;
				CompletedListeners -= monitor.Completed;
				ErrorOccurredListeners -=  monitor.ErrorOccurred;
				NoMoreWorkDetectedListeners -= monitor.NoMoreWorkDetected;
				PoolStartedListeners -= monitor.PoolStarted;
				StartedListeners -= monitor.Started;
                QueuedListeners -= monitor.Queued;
                RequestedListeners -= monitor.Requested;
                QueueLimitReachedListeners -= monitor.QueueLimitReached;
			    TimeoutListeners -= monitor.Timeout;
			}
			return this;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Abort also wakes a thread blocked in Sleep, Join or Wait; interrupting it as well makes
		/// the two race, which crashes Mono's runtime.
		/// </summary>
		private void Abort(Thread thread) {
			if (thread != null && thread.IsAlive) {
				thread.Abort();
			}
		}

		private void AbortAllWorkers() {
			bool hasAborted = false;
			lock(RunningWorkers.SyncRoot) {
				foreach(Worker worker in RunningWorkers.Values) {
					AbortSingleWorker(worker);
					hasAborted = true;
				}
				RunningWorkers.Clear();
			}
			// This becomes true if at least one worker was running, and an earlier true value is
			// kept. Abort() sets IsAborted afterwards regardless.
			IsAborted = IsAborted || hasAborted;
		}

		private void AbortMainThread() {
			Abort(MainThread);
			MainThread = null;
		}

		private void AbortSingleWorker(Worker worker) {
			if (worker != null) {
				Abort(worker.Thread);
                RaiseAbortedEvent(worker);
			}
		}

        /// <summary>
        /// Called while PurgeTimedOutWork holds the RunningWorkers lock. The check is repeated so
        /// that a unit that finished since the scan is left for PurgeCompletedWork. A timed-out
        /// worker raises Aborted first and then Timeout.
        /// </summary>
        private void AbortSingleWorkerWithTimeout(Worker worker) {
		    if(HasTimedOut(worker)) {
		        AbortSingleWorker(worker);
		        RunningWorkers.Remove(worker.Thread.Name);
		        RaiseTimeoutEvent(worker);
		    }
		}

		/// <summary>
		/// Main thread for this class.  Thread can be aborted by Abort() method.
		/// </summary>
		private void BeginWork() {
			try {
				bool hasWorkerStarted = true;
				IsAborted = false;
				// The loop ends on the first pass that finds no work. In this mode, finished
				// workers are purged only while waiting for capacity.
				do {
					SleepIfFull();
					IUnitOfWork work = MoreWork();
					if (work != null && !IsAborted) {
						StartWorker(work);
					} else {
						hasWorkerStarted = false;
					}
				} while(hasWorkerStarted && !IsAborted);
				if (!IsAborted) {
                    RaiseNoMoreWorkDetectedEvent();
				}
			} catch(ThreadAbortException) {
				Thread.ResetAbort();
				AbortAllWorkers();
			} catch(Exception ex) {
				lock(this) {
					Error = ex;
				}
				AbortAllWorkers();
			}
		}

		/// <summary>
		/// Main thread for a service type pool.  Thread only stops when aborted or
		/// service is no longer running.
		/// </summary>
		private void ContinueWork() {
			try {
				IsAborted = false;
				// Each pass purges finished and timed-out workers even when no new unit was
				// started.
				do  {
					bool hasWorkerStarted = true;
					SleepIfFull();
					IUnitOfWork work = MoreWork();
					if (work != null && !IsAborted) {
						StartWorker(work);
					} else {
						hasWorkerStarted = false;
					}
                    PurgeCompletedWork();
                    PurgeTimedOutWork();

					if (!IsAborted && !hasWorkerStarted) {
                        RaiseNoMoreWorkDetectedEvent();
						// StopService may have cleared the flag during this pass, in which case
						// the loop exits instead of waiting.
						if (IsRunningAsService) {
							WaitForMoreWork();
						}
					}
				} while(!IsAborted && IsRunningAsService);
			} catch(ThreadAbortException) {
				Thread.ResetAbort();
				AbortAllWorkers();
			} catch(Exception ex) {
				lock(this) {
					Error = ex;
				}
				AbortAllWorkers();
			}
		}

        private bool HasTimedOut(Worker worker) {
		    bool hasTimedOut = false;
		    if (HasTimeout) {
		        TimedUnitOfWork toWork = worker.Work;
		        if (toWork.HasStarted && !toWork.HasFinished && !toWork.HasError) {
		            // Measured in wall-clock time. For example, with Timeout 5000 a unit started 6
		            // seconds ago and still running counts as timed out. Units that have not
		            // started, have finished or have failed are never timed out.
		            hasTimedOut = ((DateTime.Now - toWork.StartTime).TotalMilliseconds > this.Timeout);
		        }
		    }
		    return hasTimedOut;
		}

		/// <summary>
		/// Has the thread completed or stopped
		/// </summary>
		private bool IsCompleted(Thread thread) {
			// A thread counts as completed when it has either ended normally or been aborted.
			return ((thread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted)) != 0);
		}

		private IUnitOfWork MoreWork() {
			// A requested unit goes through the queue and so counts against QueueSizeLimit. If the
			// queue is full, Enqueue throws on the main thread, where the exception is stored in
			// Error. The queue was just empty, so this usually dequeues the unit that was
			// requested, but a concurrent Enqueue can place another unit ahead of it.
			IUnitOfWork work = MoreLocalWork();
			if (work == null && CanRequestWork) {
				work = RequestMoreWork.Invoke();
				if (work != null) {
					RaiseRequestedEvent(work);
					Enqueue(work);
					work = MoreLocalWork();
				}
			}
			return work;
		}

		private IUnitOfWork MoreLocalWork() {
			IUnitOfWork work = null;
			if (WorkQueue.Count > 0) {
				lock (WorkQueue.SyncRoot) {
					// Checked again under the lock because another thread may have emptied the
					// queue after the first check.
					if (WorkQueue.Count > 0) {
						work = WorkQueue.Dequeue() as IUnitOfWork;
					}
				}
			}
			return work;
		}

		private void PurgeCompletedWork() {
			lock(RunningWorkers.SyncRoot) {
				ArrayList toRemove = new ArrayList();
				// Workers are collected first and removed afterwards because a Hashtable cannot be
				// changed while its Values are being enumerated. The events are raised while the
				// lock is held, on whichever thread is purging.
				foreach (object o in RunningWorkers.Values) {
					Worker worker = (Worker) o;
					if (IsCompleted(worker.Thread)) {
						toRemove.Add(worker);
					}
				}
				foreach (object o in toRemove) {
					Worker worker = (Worker) o;
					RunningWorkers.Remove(worker.Thread.Name);
					if(worker.Work.HasError) {
					    RaiseErrorOccurredEvent(worker);
					} else {
					    RaiseCompletedEvent(worker);
					}
				}
			}
		}

		private void PurgeTimedOutWork() {
		    if(HasTimeout) {
		        lock(RunningWorkers.SyncRoot)
		        {
		            var abortWorkerList = new ArrayList();
		            foreach(object o in RunningWorkers.Values) {
		                var worker = (Worker) o;
		                if(HasTimedOut(worker)) {
		                    abortWorkerList.Add(worker);
		                }
		            }

		            foreach(object o in abortWorkerList) {
		                var worker = (Worker) o;
		                AbortSingleWorkerWithTimeout(worker);
		            }
		        }
		    }
		}

        private void RaiseAbortedEvent(Worker worker) {
		    if(AbortedEvent != null) {
                AbortedEvent(worker.Work.Unwrap(), WorkQueue.Count);
		    }
		}

        private void RaiseAllCompletedEvent() {
			if(AllCompletedEvent != null) {
				AllCompletedEvent();
			}
		}

		private void RaiseCompletedEvent(Worker worker) {
			if (CompletedEvent != null) {
                CompletedEvent(worker.Work.Unwrap(), WorkQueue.Count, worker.Work.ElapsedTime);
			}
		}

        private void RaiseErrorOccurredEvent(Worker worker) {
			if (ErrorOccurredEvent != null) {
                ErrorOccurredEvent(worker.Work.Error, worker.Work.Unwrap(), worker.Work.ElapsedTime);
			}
		}

        private void RaiseNoMoreWorkDetectedEvent() {
			if(NoMoreWorkDetectedEvent != null) {
				NoMoreWorkDetectedEvent();
			}
		}

        private void RaisePoolStartedEvent() {
			if(PoolStartedEvent != null) {
				PoolStartedEvent();
			}
		}

	    private void RaiseQueuedEvent(IUnitOfWork work) {
			if (QueuedEvent != null) {
                // The count is read after the enqueue and outside the lock, so it may already
                // reflect later changes.
                QueuedEvent(work, WorkQueue.Count);
			}
		}

        private void RaiseQueueLimitReachedEvent() {
            if(QueueLimitReachedEvent != null) {
                QueueLimitReachedEvent(QueueSizeLimit);
            }
        }

        private void RaiseRequestedEvent(IUnitOfWork work) {
			if (RequestedEvent != null) {
				RequestedEvent(work);
			}
		}

        private void RaiseStartedEvent(IUnitOfWork unitOfWork) {
			if (StartedEvent != null) {
                StartedEvent(unitOfWork, WorkQueue.Count);
			}
		}

        private void RaiseTimeoutEvent(Worker worker) {
            if(TimeoutEvent != null) {
                TimeoutEvent(worker.Work.Unwrap(), WorkQueue.Count, TimeSpan.FromMilliseconds(Timeout));
            }
        }

		private void SleepIfFull() {
			// A slot frees up only when a purge removes a finished or timed-out worker, so the
			// pool purges after each pause.
			while(IsAtCapacity()) {
				Thread.Sleep(SleepTime);
                PurgeCompletedWork();
                PurgeTimedOutWork();
			}
		}

		private void SleepWhileFinishingWork() {
			while(HasThreadsRunning()) {
				Thread.Sleep(SleepTime);
                PurgeCompletedWork();
                PurgeTimedOutWork();
			}
		}

		private void StartWorker(IUnitOfWork unitOfWork) {
			TimedUnitOfWork wrapped = TimedUnitOfWorkFor(unitOfWork);
			if (wrapped != null) {
				Thread thread = new Thread(wrapped.Start);
				// The worker is registered and Started is raised under the lock before the thread
				// runs. A purge therefore always sees the worker, and Started always comes before
				// that unit's Completed or ErrorOccurred.
				lock (RunningWorkers.SyncRoot) {
					// The GUID makes each thread name unique, and the name is the RunningWorkers
					// key used for removal.
					thread.Name = String.Format(WORKER_THREAD_NAME, Guid.NewGuid().ToString());
					RunningWorkers[thread.Name] = new Worker(wrapped, thread);
                    RaiseStartedEvent(unitOfWork);
				}
				thread.Start();
				// This counts units that were started, whatever their outcome. Only the main
				// thread increments it.
				ProcessedCount++;
			}
		}

		private TimedUnitOfWork TimedUnitOfWorkFor(IUnitOfWork unitOfWork) {
			TimedUnitOfWork work = null;
			if (unitOfWork != null) {
				// An existing TimedUnitOfWork is used as it is rather than wrapped a second time.
				// A null unit yields null, and StartWorker then does nothing.
				if (unitOfWork is TimedUnitOfWork) {
					work = unitOfWork as TimedUnitOfWork;
				} else {
					work = new TimedUnitOfWork(unitOfWork);
				}
			}
			return work;
		}

		private void WaitForMoreWork() {
			// Only the local queue is polled here, not the request callback. The loop ends when
			// Enqueue adds a unit or when the main thread is aborted, which StopService and Abort
			// both do.
			while(WorkQueue.Count == 0) {
				Thread.Sleep(SleepTime);
                PurgeCompletedWork();
                PurgeTimedOutWork();
			}
		}
		#endregion
	}
}
