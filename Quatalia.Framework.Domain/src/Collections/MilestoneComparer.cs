using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// A comparer of Milestone instances.
	/// </summary>
	[Serializable]
	public class MilestoneComparer : IComparer
	{
		#region [ Methods ]

		/// <summary>
		/// See Remarks on this method in the base class.
		/// </summary>
		public int Compare(object x, object y)
		{
			// Orders milestones by OccurredAt. A null sorts before any milestone, and two nulls
			// compare equal.
			int result = 0;
			// Casting an argument that is not a Milestone throws InvalidCastException.
			Milestone m1 = (Milestone)x;
			Milestone m2 = (Milestone)y;

			if ( (m1 == null) && (m2 == null) )
			{
				result = 0;
			}
			else if( (m1 == null) && (m2 != null) )
			{
				result = -1;
			}
			else if( (m1 != null) && (m2 == null) )
			{
				result = 1;
			}
			else if ( m1.OccurredAt > m2.OccurredAt )
			{
				result = 1;
			}
			else if( m2.OccurredAt > m1.OccurredAt )
			{
				result = -1;
			}
			else if( m1.OccurredAt == m2.OccurredAt )
			{
				result = 0;
			}

			return result;
		}
		#endregion
	}
}
