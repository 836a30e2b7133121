namespace Quatalia.Framework.Domain.Caching
{
	#region References
	using System;
	#endregion

	/// <summary>
	/// Base class for CachingPolicy classes. 
	/// </summary>
	[Serializable()]
	public abstract class AbstractCachingPolicy
	{
		#region Public Methods

		/// <summary>
		/// Evaluates the CachingPolicy. 
		/// </summary>
		/// <param name="ce"></param>
		/// <returns></returns>
		abstract internal bool Execute( CacheElement ce );

		#endregion
	}
}
