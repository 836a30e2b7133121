using System;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Provides task statistics collection to a Task instance.
	/// </summary>
	public interface ITaskStatistics
	{
		/// <summary>
		/// Gets or sets the message text provided by exception handling routines.
		/// </summary>
		string ErrorMessage{get;set;}

		/// <summary>
		/// Records the completion of the task.
		/// </summary>
		void TaskCompleted( Exception e );

		/// <summary>
		/// Records the start of a task.
		/// </summary>
		void TaskStarted();

		/// <summary>
		/// Records the completion of a visitor process.
		/// </summary>
		void VisitCompleted( Exception e );

		/// <summary>
		/// Records the start of a visiting process.
		/// </summary>
		void VisitStarted();

		/// <summary>
		/// Gets a diagnostic string available as 
		/// base class state.
		/// </summary>
		string DisplayString();
	}
}
