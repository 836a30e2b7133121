/*
 * Pairs one task with the visitor collection and runs it as the body of a worker thread. Start
 * hands the visitors to the task and passes any exception to the exception delegate instead of
 * letting it escape the thread. The delegate comes from the constructor and can be extended
 * through ThreadExceptionListeners.
 */
using System;
using System.Collections;

namespace Quatalia.Framework.ToolFramework.Domain
{
    /// <summary>
    /// The UnitOfWork is a single unit of Work that will be run by a thread.
    /// The unit of work is given a collection of vistors that will framework
    /// over the task.
    /// </summary>
	[Serializable]
    public class UnitOfWork : IUnitOfWork
    {
        private ITask i_Task;
        private ICollection i_Visitors;

        private TaskExceptionHandler i_TaskExceptionEvent;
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
        /// Runs on a worker thread started by WorkerPool. When the pool aborts this thread, the
        /// ThreadAbortException is caught here too, so listeners hear of it before the runtime
        /// rethrows it at the end of the catch.
        /// </summary>
        public void Start()
        {
            try
            {
                Task.Start(Visitors);
            }
            catch (Exception error)
            {
                RaiseTaskException(error);
            }
        }

        /// <summary>
        /// Public, so other code can report errors to the same listeners. It does nothing when no
        /// delegate is set.
        /// </summary>
        public void RaiseTaskException(System.Exception error)
        {
            if (TaskExceptionEvent != null)
            {
                TaskExceptionEvent(error);
            }
        }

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

        private ICollection Visitors
        {
            get { return i_Visitors; }
            set { i_Visitors = value; }
        }

        private ITask Task
        {
            get { return i_Task; }
            set { i_Task = value; }
        }

        public UnitOfWork(ITask task, ICollection visitors, TaskExceptionHandler exceptionHandler)
        {
            // The handler is stored as given. A null handler makes task errors silent.
            TaskExceptionEvent = exceptionHandler;
            Task = task;
            Visitors = visitors;
        }
    }
}
