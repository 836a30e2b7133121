using System;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// An enumeration type specifying input for the
	/// sort order argument in certain collection
	/// operations.
	/// </summary>
	[Serializable]
	public enum SortOrder 
	{
		/// <summary>
		/// The values are +1 and -1, so they can serve as a multiplier on a comparison result to
		/// reverse it.
		/// </summary>
		Ascending = 1,
		Descending = -1
	}
}
