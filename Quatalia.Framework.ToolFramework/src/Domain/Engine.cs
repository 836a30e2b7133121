/*
 * Drives a batch run. The constructor builds a ToolBox from a config file and reads the pool
 * settings. Run then hands UnitOfWorkRequest to a WorkerPool as its callback, and each call pulls
 * the next task from the toolbox's task factory, records it, raises the task-created event and
 * wraps the task with the toolbox visitors in a UnitOfWork. Errors from startup, task creation and
 * workers all pass through the private TaskExceptionEvent delegate, whose first listener is
 * ReceiveTaskException. After the pool finishes, Run passes every recorded task to the optional
 * supplemental object's PostProcess, matching the PreProcess call made at startup.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Schema;
using Quatalia.Framework.ToolFramework.Exceptions;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
    /// Engine is charged with setting up the threads to execute tasks 
    /// and managing the state of those threads. Finally, the engine runs
    /// the tasks against a collection of Visitors. The engine is responsible
    /// for building all the objects defined in the Toolbox.config.
	/// </summary>
	[Serializable]
	public class Engine
	{
        /// <summary>
        /// Keys looked up in ToolConfiguration.Settings by PrimeEngine. When a key is absent, the
        /// DEFAULT_ value set by the constructor stays in force.
        /// </summary>
        public const string CONFIG_POOL_SIZE = "WorkerPoolSize";
        public const string CONFIG_SLEEP_TIME = "WorkerPoolSleepTime";

		/// <summary>
		/// Message of the FatalTaskException that UnitOfWorkRequest wraps around any non-fatal
		/// error raised while getting a task.
		/// </summary>
		public const string MSG_EXCEPTION_SRC_DATA_RDR = "SourceDataReader null or Closed";

        //Message Strings
        public const string MSG_BUILDING_TOOLBOX = "{0} - Building Tool Box...";
        public const string MSG_VISITOR_COUNT = "{0} - {1} Vistors loaded.";
        public const string MSG_ENGINE_RUNNING = "{0} - Engine Running...";
        /// <summary>
        /// Format arguments are a label, a sequence number and the task, in that order.
        /// </summary>
        public const string MSG_TASK_PROCESSING = "{0} - {1}) Task: {2} being processed.";
        public const string MSG_STATISTICS_SUMMARY = "{0} Processed. {1} failed. Success Rate:{2}";

		//Constants
        public const int DEFAULT_POOL_SIZE = 25;
        /// <summary>
        /// Both defaults end up in WorkerPool: the pool size caps how many worker threads are
        /// listed at once, and the sleep time goes to Thread.Sleep, so it is in milliseconds. With
        /// the defaults, dispatch waits once 25 workers are listed and checks every 50 ms for a
        /// finished one.
        /// </summary>
        public const int DEFAULT_SLEEP_TIME = 50;

		//Instance Data
        private ArrayList i_Tasks;
        private string i_ToolboxConfigFileName;
		private ToolBox	i_ToolBox;
		private IDataReader	i_SourceDataReader;
		private ITaskFactory i_TaskFactory;
		/// <summary>
		/// Replaced by a new pool on each Run. ReceiveTaskException uses it to abort the workers.
		/// </summary>
		private WorkerPool i_PrimWorkerPool;
        private int i_PoolSize;
        private int i_SleepTime;

		//Metrics
		private static int s_TasksRead;

        /// <summary>
        /// The TaskExceptionHandler is called when an exception is encountered during processing.
        /// </summary>
        private TaskExceptionHandler i_TaskExceptionEvent;
        /// <summary>
        /// Listeners added here join the delegate that the constructor seeds with
        /// ReceiveTaskException, so they run after it. Each UnitOfWork keeps the delegate as it
        /// stood when the unit was made, so a listener added mid-run misses units already created.
        /// </summary>
        public event TaskExceptionHandler ThreadExceptionListeners
        {
            add
            {
                TaskExceptionEvent = (TaskExceptionHandler)System.Delegate.Combine(TaskExceptionEvent, value);
            }
            remove
            {
                TaskExceptionEvent = (TaskExceptionHandler)System.Delegate.Remove(TaskExceptionEvent, value);
            }
        }

        /// <summary>
        /// The ValidationEventHandler will listen for all XSD validation errors that occur during the validation of the task source data.
        /// </summary>
        private ValidationEventHandler i_ValidationEvent;
        /// <summary>
        /// CreateToolBox passes the combined handler to the ToolBox while the constructor is still
        /// running. Only the listener given to the constructor can be in it then, so listeners
        /// added later see no config validation errors.
        /// </summary>
        public event System.Xml.Schema.ValidationEventHandler ValidationEventListeners
        {
            add
            {
                ValidationEvent = (System.Xml.Schema.ValidationEventHandler)System.Delegate.Combine(ValidationEvent, value);
            }
            remove
            {
                ValidationEvent = (System.Xml.Schema.ValidationEventHandler)System.Delegate.Remove(ValidationEvent, value);
            }
        }

        /// <summary>
        /// The calback will providing the worker pool with unit 0f work to execute.
        /// </summary>
        /// <returns></returns>
        public IUnitOfWork UnitOfWorkRequest()
        {
            // The WorkerPool calls this on its dispatch thread each time it has room for another
            // worker. A null return means the factory reported no more tasks, and the pool then
            // stops asking.
            IUnitOfWork unitOfWork = null;
            ITask task = null;

            while (TaskFactory.HasMoreTasks())
            {
                try
                {
                    task = TaskFactory.NextTask();
                    // The counter is static, so it totals tasks read by every Engine instance
                    // since the last Run reset it.
                    PrimTasksRead += 1;

                    RaiseTaskCreatedEvent(task);
                    // The task is recorded before its unit is built, so the Tasks copy and
                    // PostProcess include it even if its visitors later fail.
                    primTasks.Add(task);

                    // The exception delegate is passed by value, so the unit keeps the listeners
                    // that are present now.
                    unitOfWork = new UnitOfWork(task, this.ToolBox.Visitors, TaskExceptionEvent);
                    return unitOfWork;

                }
                catch (FatalApplicationException error)
                {
                    // A FatalApplicationException first goes to the listeners, where
                    // ReceiveTaskException aborts the pool. It is then rethrown into
                    // WorkerPool.BeginWork, which stores it so that WorkerPool.Run rethrows it to
                    // Engine.Run.
                    RaiseException(error);
                    throw;
                }
                catch (Exception error)
                {
                    // Any other error is wrapped, reported, and the loop asks the factory again,
                    // so one bad task does not end the run.
                    FatalTaskException fatalError = new FatalTaskException(MSG_EXCEPTION_SRC_DATA_RDR, error);
                    RaiseException(fatalError);
                    continue;
                }
            }
            // Reached only once HasMoreTasks is false, so this returns null.
            return unitOfWork;
        }

        //This is the chokepoint for unhandled exceptions from thses threads.
        private TaskExceptionHandler TaskExceptionEvent
        {
            get
            {
                return i_TaskExceptionEvent;
            }
            set
            {
                i_TaskExceptionEvent = value;
            }
        }

        private TaskStatusChange TaskCreatedEvent
        {
            get
            {
                return i_TaskCreatedEvent;
            }
            set
            {
                i_TaskCreatedEvent = value;
            }
        }
        /// <summary>
        /// Calls the listeners added through TaskCreatedListeners and does nothing when there are
        /// none.
        /// </summary>
        private void RaiseTaskCreatedEvent(ITask task)
        {
            if (TaskCreatedEvent != null)
            {
                TaskCreatedEvent(task);
            }
        }
        private void RaiseException(Exception error)
        {
            if (TaskExceptionEvent != null)
            {
                TaskExceptionEvent(error);
            }
        }

        #region Events TaskCreated

        private TaskStatusChange i_TaskCreatedEvent;
        public event TaskStatusChange TaskCreatedListeners
        {
            add
            {
                TaskCreatedEvent = (TaskStatusChange)System.Delegate.Combine(TaskCreatedEvent, value);
            }
            remove
            {
                TaskCreatedEvent = (TaskStatusChange)System.Delegate.Remove(TaskCreatedEvent, value);
            }
        }
        #endregion

        #region Events TaskStarted

        private TaskStatusChange i_TaskStartedEvent;
        public event TaskStatusChange TaskStartedListeners
        {
            add
            {
                i_TaskStartedEvent += value;
            }
            remove
            {
                i_TaskStartedEvent -= value;
            }
        }
        #endregion

        #region Events TaskCompleted

        private TaskStatusChange i_TaskCompletedEvent;
        public event TaskStatusChange TaskCompletedListeners
        {
            add
            {
                i_TaskCompletedEvent += value;
            }
            remove
            {
                i_TaskCompletedEvent -= value;
            }
        }
        #endregion

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }
        #region Methods public Run(), GetObject()

        /// <summary>
        /// Run the engine.
        /// </summary>
        public void Run()
        {
			// Blocks until the pool's dispatch thread and every worker have finished, then runs
			// post-processing. If the pool rethrows a stored error, PostProcess does not run.
			if (ToolBox == null)
			{
				// PrimeEngine only reports startup errors and does not rethrow them, so a failed
				// ToolBox build first surfaces here.
				throw new InvalidOperationException("ToolBox was not built; check the toolbox configuration.");
			}
			TaskFactory = ToolBox.TaskFactory;
			// Resetting the static counter limits it to this run. primTasks is not cleared, so a
			// second Run adds its tasks to those of the first.
			PrimTasksRead = 0;

            // The pool calls UnitOfWorkRequest from its own dispatch thread, so tasks are created
            // off the caller's thread.
            PrimWorkerPool = new WorkerPool(new GetUnitOfWork(UnitOfWorkRequest), PoolSize, SleepTime);
			PrimWorkerPool.Run();

            if (ToolBox.Supplemental != null)
            {
                ToolBox.Supplemental.PostProcess(primTasks);
            }
        }

        public string FactoryName
        {
            get
            {
                if (ToolBox != null && ToolBox.TaskFactory != null)
                {
                    return ToolBox.TaskFactory.GetType().FullName;
                }
                else
                {
                    // Empty when there is no toolbox or no factory, so callers need not check for
                    // null.
                    return string.Empty;
                }
            }
        }

        public string SupplementalName
        {
            get
            {
                string supplemental = string.Empty;
                if (ToolBox != null && ToolBox.Supplemental != null)
                {
                    supplemental = ToolBox.Supplemental.GetType().FullName;
                }
                return supplemental;
            }
        }

        public string[] VisitorNames
        {
            get
            {
                string[] visitors;
                if (ToolBox != null)
                {
                    visitors = new string[ToolBox.Visitors.Count];
                    int index = 0;
                    foreach (IVisitor visitor in ToolBox.Visitors)
                    {
                        visitors[index] = visitor.GetType().FullName;
                        index++;
                    }
                }
                else
                {
                    // With no ToolBox the result holds one empty string rather than no elements. A
                    // toolbox with no visitors still gives an empty array.
                    visitors = new string[]{""};
                }
                return visitors;
            }
        }

        public ArrayList Tasks
        {
            get
            {
                // Clone makes a shallow copy: callers can't change the engine's list but share its
                // task objects. The setter, by contrast, keeps the given list itself.
                return (ArrayList)primTasks.Clone();
            }
            set
            {
                primTasks = value;
            }
        }

        #endregion

		#region Methods virtual CreateToolBox()

		/// <summary>
		/// Create the ToolBox instance.
		/// Note: This method is constructed to be able to easily override
		/// the method when creating a UnitTest for the Engine class.
		/// </summary>
		/// <returns></returns>
		protected virtual ToolBox CreateToolBox()
		{
            // This is called from PrimeEngine inside the constructor. An override therefore sees
            // only what the constructor set before that call: the file name, the defaults and
            // ValidationEvent.
            return new ToolBox(ToolboxConfigFileName, ValidationEvent);
		}

		#endregion

        /// <summary>
        /// As the first exception listener, this aborts the pool on a FatalApplicationException.
        /// Other exceptions are left to any later listeners, and the pool keeps running.
        /// </summary>
        private void ReceiveTaskException(System.Exception e)
        {
            if (e is FatalApplicationException)
            {
                PrimWorkerPool.Abort();
            }
        }

        #region Methods private PrimeEngine()

        /// <summary>
        /// Startup code.
        /// </summary>
        private void PrimeEngine()
        {
            // Any error here, including one from CreateToolBox or PreProcess, is only passed to
            // RaiseException, so the constructor still completes. The ToolBox may then be null, or
            // PreProcess may not have run.
            try
            {
                ToolBox = CreateToolBox();
                SourceDataReader = ToolBox.DataSource;

                // Configure the task thread pool
                if (ToolConfiguration.Settings.ContainsKey(CONFIG_POOL_SIZE))
                {
                    // This overrides the default the constructor set before calling PrimeEngine.
                    PoolSize = ToolConfiguration.IntValueFromConfig(CONFIG_POOL_SIZE);
                }
                if (ToolConfiguration.Settings.ContainsKey(CONFIG_SLEEP_TIME))
                {
                    SleepTime = ToolConfiguration.IntValueFromConfig(CONFIG_SLEEP_TIME);
                }

                // Pre-engine Configuration
                if (ToolBox.Supplemental != null)
                {
                    ToolBox.Supplemental.PreProcess();
                }
            }
            catch (Exception error)
            {
                RaiseException(error);
            }
        }

        #endregion

        #region Properites private and protected

        private WorkerPool PrimWorkerPool
        {
            get
            {
                return i_PrimWorkerPool;
            }
            set
            {
                i_PrimWorkerPool = value;
            }
        }

        private IDataReader SourceDataReader
        {
            get
            {
                return i_SourceDataReader;
            }
            set
            {
                i_SourceDataReader = value;
            }
        }

        private ITaskFactory TaskFactory
        {
            get
            {
                return i_TaskFactory;
            }
            set
            {
                i_TaskFactory = value;
            }
        }

        private ArrayList primTasks
        {
            get
            {
                return i_Tasks;
            }
            set
            {
                i_Tasks = value;
            }
        }
        
        private ToolBox ToolBox
        {
            get
            {
                return i_ToolBox;
            }
            set
            {
                i_ToolBox = value;
            }
        }

        protected string ToolboxConfigFileName
        {
            get
            {
                return i_ToolboxConfigFileName;
            }
            set
            {
                i_ToolboxConfigFileName = value;
            }
        }
        private int PoolSize
        {
            get
            {
                return i_PoolSize;
            }
            set
            {
                i_PoolSize = value;
            }
        }
        private int SleepTime
        {
            get
            {
                return i_SleepTime;
            }
            set
            {
                i_SleepTime = value;
            }
        }
        /// <summary>
        /// Static, so every Engine instance shares one counter.
        /// </summary>
        private static int PrimTasksRead
        {
            get
            {
                return s_TasksRead;
            }
            set
            {
                s_TasksRead = value;
            }
        }

        protected ValidationEventHandler ValidationEvent
        {
            get
            {
                return i_ValidationEvent;
            }
            set
            {
                i_ValidationEvent = value;
            }
        }
		#endregion

        /// <summary>
        /// The order matters: the defaults, the validation listener and the exception handler are
        /// all set before PrimeEngine builds the ToolBox and reads the settings that may override
        /// them.
        /// </summary>
        public Engine(string toolboxConfigFileName, ValidationEventHandler validationEvent)
        {
            ToolboxConfigFileName = toolboxConfigFileName;
            Tasks = new ArrayList();
            PoolSize = DEFAULT_POOL_SIZE;
            SleepTime = DEFAULT_SLEEP_TIME;
            ValidationEventListeners += validationEvent;
            // Assigned rather than combined, so ReceiveTaskException is the first exception
            // listener.
            TaskExceptionEvent = new TaskExceptionHandler(ReceiveTaskException);
			PrimeEngine();
		}
    }
}
