namespace Quatalia.Framework.ToolFramework.Domain
{
	/// Summary description for ITaskFactory.
	public interface ITaskFactory
	{
		/// <summary>
		/// Callers check HasMoreTasks before each NextTask.
		/// </summary>
		ITask NextTask();
		bool HasMoreTasks();
	}
}
