using System.Collections;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// Summary description for ISupplemental.
	/// </summary>
	public interface ISupplemental
	{
		/// <summary>
		/// Called before any task is processed.
		/// </summary>
		void PreProcess();

		/// <summary>
		/// Receives the processed tasks once all have run.
		/// </summary>
		void PostProcess(ICollection taskList);
	}
}
