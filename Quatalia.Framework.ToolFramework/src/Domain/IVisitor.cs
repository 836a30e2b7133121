namespace Quatalia.Framework.ToolFramework.Domain
{
	/// Summary description for IVisitor.
	public interface IVisitor
	{
		/// <summary>
		/// Takes the same task that Visit received.
		/// </summary>
		void Rollback(ITask task);
		void Visit(ITask task);
	}
}
