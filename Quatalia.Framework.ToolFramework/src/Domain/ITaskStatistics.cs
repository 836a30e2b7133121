/*
 * Contract for gathering a task's error text and start and completion callbacks for the task and
 * each visit.
 */
using System;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// Summary description for ITaskStatistics.
	public interface ITaskStatistics
	{
		string ErrorMessage{get; set;}

		void TaskCompleted(Exception e);
		void TaskStarted();
		void VisitCompleted(Exception e);
		void VisitStarted();
		string DisplayString();
	}
}
