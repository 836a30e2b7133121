using System.Collections;
using System.Data;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Represents a Unit of Work domain type.  This is the core
	/// building block of this framework.
	/// </summary>
	public interface ITask
	{
		/// <summary>
		/// Gets or sets whether the task succeeded or not.
		/// </summary>
		bool Succeeded{get;set;}

		/// <summary>
		/// Gets the IDbTransaction threaded of this task instance.
		/// </summary>
		IDbTransaction Transaction{get;set;}

		/// <summary>
		/// Returns this task's statistics instance.
		/// </summary>
		ITaskStatistics Statistics{get;}

		/// <summary>
		/// Begins the Task's execution logic.
		/// </summary>
		void Start( ICollection visitorList );

		/// <summary>
		/// Commits the transaction.
		/// </summary>
		void CommitTransaction();

		/// <summary>
		/// Provides a display string of the object.  Used for logging statements.
		/// </summary>
		/// <returns></returns>
		string DisplayString();
	}

    /// <summary>
    /// TaskStatusChange delegate.
    /// </summary>
    public delegate void TaskStatusChange( ITask task );
}
