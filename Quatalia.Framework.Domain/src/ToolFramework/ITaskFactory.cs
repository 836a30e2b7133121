using System.Data.SqlClient;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// A factory which is resposible for "building" a Task list.
	/// Task list assembly typically includes database polling
	/// operations to query for relevant records, and then creates
	/// the Tasks to be executed by the Migrator.
	/// </summary>
	public interface ITaskFactory
	{
		/// <summary>
		/// Retrieves the next available migration task.
		/// </summary>
		ITask NextTask();

		/// <summary>
		/// Does the task list have more tasks to process.
		/// </summary>
		bool HasMoreTasks();
	}
}
