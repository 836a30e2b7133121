namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Provides a callback delegate for starting a Task.
	/// </summary>
	public delegate void TaskStartedDelegate();
}
