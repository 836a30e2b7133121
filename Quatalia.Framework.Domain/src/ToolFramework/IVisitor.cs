namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// A Visitor to a Task instance.
	/// </summary>
	public interface IVisitor
	{
		/// <summary>
		/// Allows the visitor to rollback based upon the state of the task.
		/// </summary>
		void Rollback( ITask task );

		/// <summary>
		/// Allows the visitor to visit the task.  A Visitor is providing
		/// after processing work for a submitted task.
		/// </summary>
		void Visit( ITask task );
	}
}
