using System;

namespace Quatalia.Framework.Domain.Caching
{
	/// <summary>
	/// Cache policy based on an element's life span.
	/// </summary>
	/// <pattern>CachePolicy</pattern>
	[Serializable]
	public class LifeSpanPolicy : AbstractCachingPolicy
	{
		private const int DEFAULT_LIFESPAN_MINUTES	=	30;

		private TimeSpan	i_LifeSpan;

		/// <summary>
		/// Defines the logic describing whether or not an element responds to an
		/// execution sweep. If yes, TRUE is returned.
		/// </summary>
		/// <param name="ce">Cached element the policy tests.</param>
		/// <returns>Element response state to execution policy.</returns>
		internal override bool Execute(CacheElement ce)
		{
			// The comparison is strictly greater, so an element at exactly its life span survives
			// the sweep. With the 30-minute default, an element added 30:00 ago stays and one
			// added 30:01 ago responds. The age is measured against local DateTime.Now.
			return ((DateTime.Now - ce.TimeAdded).Ticks > LifeSpan.Ticks);
		}

		/// <summary>
		/// Gets the string representation of this cache policy.
		/// </summary>
		/// <returns>String representation of policy.</returns>
		public override string ToString()
		{
			return GetType().FullName;
		}

		/// <summary>
		/// Gets the life span.
		/// </summary>
		/// <value>Life Span.</value>
		public TimeSpan LifeSpan
		{
			get { return i_LifeSpan; }
		}

		/// <summary>
		/// Default constructor, default life span is thirty minutes.
		/// </summary>
		public LifeSpanPolicy() : this (new TimeSpan(0, DEFAULT_LIFESPAN_MINUTES, 0))
		{}

		/// <summary>
		/// Sets up the execution environment.
		/// </summary>
		/// <param name="lifeSpan">Life span.</param>
		public LifeSpanPolicy(TimeSpan lifeSpan)
		{
			// The span is not checked. A zero span makes any element with a positive age respond,
			// and a negative span makes all of them respond.
			i_LifeSpan = new TimeSpan(lifeSpan.Ticks);
		}
	}
}
