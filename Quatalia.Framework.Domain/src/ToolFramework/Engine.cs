/*
 * Drives a batch of tasks. Construction builds a toolbox from a configuration file, reads an
 * optional pool size and sleep time from configuration, and runs the supplemental pre-processing
 * step. Run takes the task factory from the toolbox and starts a worker pool. The pool pulls work
 * through UnitOfWorkRequest, which reads one task, records it, raises the created event and pairs
 * the task with the toolbox visitors. After the pool's Run returns, the supplemental
 * post-processing receives the recorded tasks. Errors go through a handler chain that aborts the
 * pool on a fatal application exception.
 */
namespace Quatalia.Framework.Domain.ToolFramework {
    using System;
    using System.Collections;
    using System.Data;
    using System.Xml.Schema;

    using Quatalia.Framework.Domain.Parties.Exceptions;
    using Quatalia.Framework.Domain.Threading;
    using Quatalia.Framework.Domain.Exceptions;
    using Quatalia.Framework.Domain.ToolFramework.Exceptions;

    // Namespace globalized aliasing
    using SysDiag    = System.Diagnostics;

    [Serializable]
    public class Engine {
        #region Constants

        public const string CONFIG_POOL_SIZE = "WorkerPoolSize";
        public const string CONFIG_SLEEP_TIME = "WorkerPoolSleepTime";
        public const string MSG_EXCEPTION_SRC_DATA_RDR = "SourceDataReader null or Closed";
        public const string MSG_BUILDING_TOOLBOX       = "{0} - Building Tool Box...";
    	public const string MSG_VISITOR_COUNT          = "{0} - {1} Vistors loaded.";
		public const string MSG_ENGINE_RUNNING         = "{0} - Engine Running...";
    	public const string MSG_TASK_PROCESSING        = "{0} - {1}) Task: {2} being processed.";
    	public const string MSG_STATISTICS_SUMMARY     = "{0} Processed. {1} failed. Success Rate:{2}";

        /// <summary>
        /// Set in the constructor before PrimeEngine, which replaces them when configuration
        /// supplies WorkerPoolSize or WorkerPoolSleepTime.
        /// </summary>
        public const int DEFAULT_POOL_SIZE  = 25;
        public const int DEFAULT_SLEEP_TIME = 50;

        #endregion Constants

        #region Events
        /// <summary>
        /// Listeners receive each task right after the factory produces it, on whichever thread
        /// calls UnitOfWorkRequest.
        /// </summary>
        public event TaskStatusChange TaskCreatedListeners {
            add{TaskCreatedEvent += value;}
            remove{TaskCreatedEvent -= value;}
        }

        public event TaskStatusChange TaskStartedListeners {
            add{i_TaskStartedEvent += value;}
            remove{i_TaskStartedEvent -= value;}
        }

        public event TaskStatusChange TaskCompletedListeners {
            add{i_TaskCompletedEvent += value;}
            remove{i_TaskCompletedEvent -= value;}
        }
                               
        public event ValidationEventHandler ValidationEventListeners {
            add{ValidationEvent += value;}
            remove{ValidationEvent -= value;}
        }

        /// <summary>
        /// Combines with the handler the constructor installs. Delegates are immutable, so each
        /// UnitOfWork gets the combination current when it is created, and listeners added later
        /// miss units already handed out.
        /// </summary>
        public event TaskExceptionHandler ThreadExceptionListeners {
            add{TaskExceptionEvent += value;}
            remove{TaskExceptionEvent -= value;}
        }
        #endregion Events

        #region Helper Methods
        /// <summary>
        /// Simple callback handler for the GetUnitOfWork event handler. This method
        /// fufills the role of prime mover for the Tool Framework application. Acts
        /// as the factory for pulling out new units of work (task and visitors).
        /// </summary>
        /// <returns>IUnitOfWork or null if no more units of work exist)</returns>
        public IUnitOfWork UnitOfWorkRequest() {
        	IUnitOfWork uow = null;
			ITask task = null;
        	
			// The loop only serves to skip tasks that fail to be read. The first successful read
			// breaks out with one unit of work, and null comes back once the factory reports no
			// more tasks.
			while (this.TaskFactory.HasMoreTasks()) {
				try {
					task = this.TaskFactory.NextTask();
					// PrimTasksRead is static, so every Engine in the process shares this count,
					// and each Run resets it to zero.
					PrimTasksRead ++;
					this.RaiseTaskCreatedEvent(task);
					this.primTasks.Add(task);
					// The task is already in the list at this point, so post-processing sees every
					// task handed out. Each unit carries the toolbox's visitors and the current
					// exception delegate.
					uow = new UnitOfWork(task, this.ToolBox.Visitors, TaskExceptionEvent);
					break;
				} catch (FatalApplicationException fae) {
					// Reporting reaches ReceiveTaskException, which aborts the pool; the error is
					// then rethrown to whoever requested the unit of work.
					this.RaiseException(fae);
					throw;
				} catch (Exception e) {
					// Any other failure is wrapped as a task-level error with the source-reader
					// message and reported. The loop then tries the next task.
					FatalTaskException fte = new FatalTaskException(MSG_EXCEPTION_SRC_DATA_RDR, e);
					this.RaiseException(fte);
					continue;
				}
			}

			return uow;
        }

		/// <summary>
		/// Callback handler that allows individual worker threads (processing a single <code>
		/// Task</code>) to report an error to the <code>Engine</code>.
		/// </summary>
        private TaskExceptionHandler TaskExceptionEvent {
			get {return i_TaskExceptionEvent;}
			set {i_TaskExceptionEvent = value;}
        }

        private void RaiseTaskCreatedEvent(ITask task) {
			if (TaskCreatedEvent != null) {
                TaskCreatedEvent(task);
            }
        }
        
		/// <summary>
		/// Handles any raised exceptions.
		/// </summary>
		/// <param name="error">The Exception being reported.</param>
		private void RaiseException(Exception error) {
			// Normally non-null, since the constructor installs ReceiveTaskException before
			// anything else can raise an error.
			if (TaskExceptionEvent != null) {
				TaskExceptionEvent(error);
			}
		}
        #endregion Helper Methods

        #region Construction
        /// <summary>
        /// Order matters here. The task list, defaults and internal handler are set before
        /// PrimeEngine, so configuration overrides the defaults and a toolbox failure is reported
        /// before being rethrown.
        /// </summary>
        public Engine(string toolboxConfigFileName, ValidationEventHandler validationEvent) {
            this.ToolboxConfigFileName = toolboxConfigFileName;
            this.Tasks = new ArrayList();
            this.PoolSize = DEFAULT_POOL_SIZE;
            this.SleepTime = DEFAULT_SLEEP_TIME;
            // Stored before PrimeEngine so CreateToolBox can hand it to the ToolBox.
            this.ValidationEventListeners += validationEvent;
            TaskExceptionEvent = new TaskExceptionHandler(ReceiveTaskException);
            PrimeEngine();
        }
        #endregion Construction

        #region Thread Control
        public void Stop()   {}
        public void Pause()  {}
        public void Resume() {}

        /// <summary>
        /// Instantiates a thread which will oversee the lifetime of task
        /// processing. Conducts buildout of pplicable thread pool (if running in
        ///  multi-threaded mode) or runs synchonously.
        /// </summary>
        public void Run() {
            // The factory is taken from the toolbox on each Run, and the shared read counter is
            // reset, before the pool starts pulling work.
            TaskFactory = ToolBox.TaskFactory;
            PrimTasksRead = 0;
            // The pool receives PoolSize and SleepTime as already resolved from defaults or
            // configuration.
            PrimWorkerPool = new WorkerPool(new GetUnitOfWork(this.UnitOfWorkRequest), PoolSize, SleepTime);
            PrimWorkerPool.Run();
            // Runs after the pool's Run returns and hands the supplemental step the engine's own
            // task list, not the copy that Tasks returns.
            if (this.ToolBox.Supplemental != null) {
                this.ToolBox.Supplemental.PostProcess(this.primTasks);
            }
        }
        #endregion Thread Control

        #region Accessors
        public string FactoryName {
            get {
                if (this.ToolBox != null && this.ToolBox.TaskFactory != null) {
                    return this.ToolBox.TaskFactory.GetType().FullName;
                }
                else {
                    return string.Empty;
                }
            }
        }

        public string SupplementalName {
            get {
                string supplemental = string.Empty;
                if (this.ToolBox != null && this.ToolBox.Supplemental != null) {
                    supplemental = this.ToolBox.Supplemental.GetType().FullName;
                }
                return supplemental;
            }
        }

        public string[] VisitorNames {
            get {
                string[] visitors;
                if (this.ToolBox != null) {
                    // Sized from the visitor count so each visitor type name lands at its
                    // enumeration index.
                    visitors = new string[this.ToolBox.Visitors.Count];
                    int i = 0;
                    foreach (IVisitor visitor in this.ToolBox.Visitors) {
                        visitors[i] = visitor.GetType().FullName;
                        i++;
                    }
                }
                else {
                    // Without a toolbox, the result is a one-element array holding an empty
                    // string, not an empty array.
                    visitors = new string[]{""};
                }

                return visitors;
            }
        }

        public ArrayList Tasks {
            // Returns a shallow copy, so callers cannot change the engine's list, though the task
            // objects themselves are shared.
            get {return (ArrayList)this.primTasks.Clone();}
            set {this.primTasks = value;}
        }

        #region Getting and Setting
        /// <summary>
        /// Virtual so a subclass can supply its own ToolBox. It is called from the base constructor
        /// through PrimeEngine, before any subclass constructor body has run.
        /// </summary>
        protected virtual ToolBox CreateToolBox() {
            return new ToolBox(this.ToolboxConfigFileName, ValidationEvent);
        }

        /// <summary>
        /// Receives the TaskException event from a worker thread. When the exception
        /// is a FatalApplicationException this call will abort all other worker 
        /// threads as well as itself.
        /// </summary>
        /// <param name="e">An exception of any type.</param>
        private void ReceiveTaskException(Exception e) {
            // Other exception types leave the pool running; external listeners on the same
            // delegate still receive them.
            if (e is FatalApplicationException) {
                PrimWorkerPool.Abort();
            }
        }

        /// <summary>
        /// Constructs the ToolBox object from the previously supplied
        /// parameter files.
        /// </summary>
        private void PrimeEngine() {
            try {
                // Any failure in building the toolbox or reading configuration is reported and
                // then rethrown, so the engine is never left with a null ToolBox.
                this.ToolBox = this.CreateToolBox();

                // Each setting overrides its default only when its key is present; a failure
                // inside IntValueFromConfig falls into the catch below.
                if (ToolConfiguration.Settings.ContainsKey(CONFIG_POOL_SIZE)) {
                    PoolSize = ToolConfiguration.IntValueFromConfig(CONFIG_POOL_SIZE);
                }

                if (ToolConfiguration.Settings.ContainsKey(CONFIG_SLEEP_TIME)) {
                    SleepTime = ToolConfiguration.IntValueFromConfig(CONFIG_SLEEP_TIME);
                }

                // Pre-processing happens once per engine, at construction, while post-processing
                // happens at the end of each Run.
                if (this.ToolBox.Supplemental != null) {
                    this.ToolBox.Supplemental.PreProcess();
                }
            } catch (Exception e) {
                // Reported first so listeners, including ReceiveTaskException, see the error, then
                // rethrown so construction fails.
                this.RaiseException(e);
                throw;
            }
        }

        #endregion Getting and Setting

        #endregion Accessors

        #region Properties
        private WorkerPool PrimWorkerPool {
            get{return this.i_PrimWorkerPool;}
            set{this.i_PrimWorkerPool = value;}
        }

        private IDataReader SourceDataReader {
            get {return this.i_SourceDataReader;}
            set {this.i_SourceDataReader = value;}
        }

        private ITaskFactory TaskFactory {
            get{return this.i_TaskFactory;}
            set{this.i_TaskFactory = value;}
        }

        private ArrayList primTasks {
            get{return this.i_Tasks;}
            set{this.i_Tasks = value;}
        }

        private ToolBox ToolBox {
            get{return this.i_ToolBox;}
            set{this.i_ToolBox = value;}
        }

        protected string ToolboxConfigFileName {
            get{return this.i_ToolboxConfigFileName;}
            set{this.i_ToolboxConfigFileName = value;}
        }
        
        private int PoolSize {
            get{return this.i_PoolSize;}
            set{this.i_PoolSize = value;}
        }

        private int SleepTime {
            get {return this.i_SleepTime;}
            set {this.i_SleepTime = value;}
        }

        private static int PrimTasksRead {
	        get{return s_TasksRead;}
	        set{s_TasksRead = value;}
        }

        protected ValidationEventHandler ValidationEvent {
            get{return this.i_ValidationEvent;}
            set{this.i_ValidationEvent = value;}
        }

        private TaskStatusChange TaskCreatedEvent {
			get{return this.i_TaskCreatedEvent;}
			set{this.i_TaskCreatedEvent = value;}
        }
        #endregion Properties

        #region Fields
        private ArrayList              i_Tasks;
        private string                 i_ToolboxConfigFileName;
        private ToolBox                i_ToolBox;
        private IDataReader            i_SourceDataReader;
        private ITaskFactory           i_TaskFactory;
        private WorkerPool             i_PrimWorkerPool;
        private int                    i_PoolSize;
        private int                    i_SleepTime;
    	private static int			   s_TasksRead; 
    	private TaskExceptionHandler   i_TaskExceptionEvent;
        private ValidationEventHandler i_ValidationEvent;
        private TaskStatusChange       i_TaskCreatedEvent;
        private TaskStatusChange       i_TaskStartedEvent;
        private TaskStatusChange       i_TaskCompletedEvent;
        #endregion Fields
    }
}
