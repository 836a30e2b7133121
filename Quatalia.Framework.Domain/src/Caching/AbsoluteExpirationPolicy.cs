using System;

namespace Quatalia.Framework.Domain.Caching
{
	/// <summary>
	/// CachePolicies determine how long a CacheElement will remain
	/// in scope before being evicted from Cache.
	/// </summary>
	[Serializable]
	public class AbsoluteExpirationPolicy : AbstractCachingPolicy
	{
		#region [ Fields ]
		private DateTime i_ExpirationTime;
		#endregion

		#region [ Methods ]

		/// <summary>
		/// Reports the element as expired once the current local time is strictly past
		/// ExpirationTime. At exactly the expiration moment the element is kept.
		/// </summary>
		internal override bool Execute(CacheElement ce)
		{
			// DateTime comparison ignores Kind, so ExpirationTime is expected to be a local time
			// to match DateTime.Now.
			return this.ExpirationTime < DateTime.Now;
		}

		public override string ToString()
		{
			return this.GetType().FullName;
		}
		#endregion

		#region [ Properties ]
		public DateTime ExpirationTime
		{
			get { return this.i_ExpirationTime; }
		}
		#endregion
		
		#region [ Constructors/Destructors ]
		public AbsoluteExpirationPolicy(DateTime expirationTime)
		{
			this.i_ExpirationTime = expirationTime;
		}
		#endregion
	}
}
