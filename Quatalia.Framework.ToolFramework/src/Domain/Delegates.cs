/*
 * Callback signatures for task and visit lifecycle notifications; the Ended variants receive the
 * exception, or null when none.
 */
using System;

namespace Quatalia.Framework.ToolFramework.Domain {

	public delegate void TaskStatusChange(ITask task);
	public delegate void TaskExceptionHandler(Exception error);
	public delegate void VisitStartedDelegate();
	public delegate void VisitEndedDelegate(Exception ex);
	public delegate void TaskStartedDelegate();
	public delegate void TaskEndedDelegate(Exception ex);

}
