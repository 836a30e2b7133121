namespace Quatalia.Framework.Domain.Threading
{
	/// <summary>
	/// Supplies the next unit of work to run.
	/// </summary>
	public delegate IUnitOfWork GetUnitOfWork();

	/// <summary>
	/// Summary description for IUnitOfWork.
	/// </summary>
	public interface IUnitOfWork 
	{
		/// <summary>
		/// Runs the unit's work.
		/// </summary>
		void Start();
	}
}
