using System;

namespace Quatalia.Framework.Domain.Caching
{
	/// <summary>
	/// Cache policy that expires an element once it has not been found for longer than its
	/// life span; each Find slides the window on.
	/// </summary>
	[Serializable]
	public class SlidingWindowPolicy : AbstractCachingPolicy
	{
		private const int DEFAULT_LIFESPAN_MINUTES	=	30;

		private TimeSpan	i_LifeSpan;

		/// <summary>
		/// True when the element was last accessed more than LifeSpan ago.
		/// </summary>
		internal override bool Execute(CacheElement ce)
		{
			return ((DateTime.Now - ce.TimeLastAccessed).Ticks > LifeSpan.Ticks);
		}

		public override string ToString()
		{
			return GetType().FullName;
		}

		public TimeSpan LifeSpan
		{
			get { return i_LifeSpan; }
		}

		/// <summary>
		/// Default constructor, default life span is thirty minutes.
		/// </summary>
		public SlidingWindowPolicy() : this (new TimeSpan(0, DEFAULT_LIFESPAN_MINUTES, 0))
		{}

		public SlidingWindowPolicy(TimeSpan lifeSpan)
		{
			i_LifeSpan = lifeSpan;
		}
	}
}
