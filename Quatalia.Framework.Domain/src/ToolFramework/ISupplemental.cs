using System.Collections;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// A special interface to implement that allows a toolset 
	/// to conduct work before and after the migration tasks are executed.
	/// </summary>
	public interface ISupplemental
	{
		/// <summary>
		/// The before processing method.  Implementations can provide
		/// any additional work to be done before the Task list is executed.
		/// </summary>
		void PreProcess();

		/// <summary>
		/// The after processing method.  Implementations can provide
		/// any additional work to be done after the Task list is executed.
		/// </summary>
		void PostProcess( ICollection taskList );
	}
}
