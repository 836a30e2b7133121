using System;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Delegate for receiving errors raised by a Task.
	/// </summary>
	public delegate void TaskExceptionHandler( Exception error );
}
