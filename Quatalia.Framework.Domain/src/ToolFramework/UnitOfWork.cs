namespace Quatalia.Framework.Domain.ToolFramework
{

    #region Using Directives

    using System;
    using System.Collections;
    using Quatalia.Framework.Domain.Threading;

    #endregion


    /// <summary>
    /// A concrete implementation of the IUnitOfWork interface, that implements
    /// a task as the workload for the unit of work.
    /// </summary>
    [Serializable()]
    public class UnitOfWork : IUnitOfWork
    {
        #region Fields

        /// <summary>
        /// The task, visitors and exception handler are set once by the constructor and never
        /// changed afterwards except through the event accessors.
        /// </summary>
        private ITask i_Task;
        private ICollection i_Visitors;
        private TaskExceptionHandler i_TaskExceptionEvent;

        #endregion Fields

        #region Construction And Finalization

        /// <summary>
        /// Creates and initializes a new UnitOfWork.
        /// </summary>
        /// <param name="task"> An ITask, this unit of work with execute. </param>
        /// <param name="visitors">
        /// The ICollection of IVisitors that are passed to the task when it starts.
        /// </param>
        /// <param name="exceptionHandler"> Notified when the task throws an exception. </param>
        public UnitOfWork(ITask task, ICollection visitors, TaskExceptionHandler exceptionHandler)
        {
            TaskExceptionEvent = exceptionHandler;
            Task = task;
            Visitors = visitors;
        }

        #endregion Construction And Finalization

        #region Properties

        /// <summary>
        /// Raised when a thread thows an exception.
        /// </summary>
        public event TaskExceptionHandler ThreadExceptionListeners
        {
            add
            {
                // Combining onto the handler passed to the constructor keeps that handler
                // alongside any added listener.
                TaskExceptionEvent = (TaskExceptionHandler) Delegate.Combine(TaskExceptionEvent, value);
            }
            remove
            {
                // Removing the last listener leaves the field null, which RaiseTaskException
                // checks for.
                TaskExceptionEvent = (TaskExceptionHandler) Delegate.Remove(TaskExceptionEvent, value);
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

        /// <summary>
        /// Gets an ICollection containing IVisitors that this UnitOfWork will
        /// execute.
        /// </summary>
        /// <value> The visitors to execute. </value>
        private ICollection Visitors
        {
            get
            {
                return i_Visitors;
            }
            set
            {
                i_Visitors = value;
            }
        }

        /// <summary>
        /// Gets the ITask this unit of work will exectue.
        /// </summary>
        /// <value> An ITask. </value>
        private ITask Task
        {
            get
            {
                return i_Task;
            }
            set
            {
                i_Task = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Starts execution of this UnitOfWork.
        /// </summary>
        /// <remarks>
        /// Any exception thrown by the task is passed to the exception listeners.
        /// </remarks>
        public void Start()
        {
            try
            {
                // Every exception from the task is caught and reported rather than rethrown, so
                // callers of Start never see task failures directly.
                Task.Start(Visitors);
            }
            catch (Exception error)
            {
                RaiseTaskException(error);
            }
        }

        /// <summary>
        /// Notifies the exception listeners of an error.
        /// </summary>
        /// <param name="error"> The exception to report. </param>
        public void RaiseTaskException(Exception error)
        {
            // With no listeners the error is silently dropped.
            if (TaskExceptionEvent != null)
            {
                // A listener that throws propagates out of here, and out of Start as well.
                TaskExceptionEvent(error);
            }
        }

        #endregion

    }
}
