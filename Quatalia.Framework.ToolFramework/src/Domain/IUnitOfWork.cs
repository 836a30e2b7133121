namespace Quatalia.Framework.ToolFramework.Domain
{
	/// Summary description for IUnitOfWork.
	public delegate IUnitOfWork GetUnitOfWork();

	public interface IUnitOfWork
	{
		/// <summary>
		/// Runs one unit of work.
		/// </summary>
		void Start();
	}
}
