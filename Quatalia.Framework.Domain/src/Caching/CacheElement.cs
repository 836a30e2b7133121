using System;

namespace Quatalia.Framework.Domain.Caching
{
	/// <summary>
	/// A value held by the Cache with the policy that decides when it expires, and the times
	/// it was added and last found.
	/// </summary>
	[Serializable]
	public class CacheElement
	{
		#region Fields
		private object i_Value;
		private AbstractCachingPolicy i_Policy;
		private DateTime i_TimeAdded;
		private DateTime i_TimeLastAccessed;
		#endregion

		#region Properties
		public object Value
		{
			get { return i_Value; }
		}

		public AbstractCachingPolicy Policy
		{
			get { return i_Policy; }
		}

		public DateTime TimeAdded
		{
			get { return i_TimeAdded; }
			set { i_TimeAdded = value; }
		}

		public DateTime TimeLastAccessed
		{
			get { return i_TimeLastAccessed; }
			set { i_TimeLastAccessed = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// True when the element's policy says it has expired.
		/// </summary>
		public bool IsExpired()
		{
			return Policy.Execute(this);
		}
		#endregion

		#region Constructors
		public CacheElement(object value, AbstractCachingPolicy policy)
		{
			i_Value = value;
			i_Policy = policy;
		}
		#endregion
	}
}
