using System;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Represents the Task Completed delegate. A completed Task
	/// needed to know when it completed, either with errors or not.
	/// </summary>
	public delegate void TaskEndedDelegate(Exception ex);
}
