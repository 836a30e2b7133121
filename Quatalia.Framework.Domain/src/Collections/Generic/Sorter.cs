using System;
using System.Collections.Generic;

namespace Quatalia.Framework.Domain.Collections.Generic
{
	/// <summary>
	/// Compares instances of T by a list of sort descriptions, the first deciding unless it
	/// ties; for List&lt;T&gt;.Sort and the like.
	/// </summary>
	[Serializable]
	public class Sorter<T> : IComparer<T>
	{
		#region Fields
		private List<SortDescription> i_SortDescriptions = new List<SortDescription>();
		#endregion

		#region Properties
		public List<SortDescription> SortDescriptions
		{
			get { return i_SortDescriptions; }
		}
		#endregion

		#region Methods
		public void AddSortCriteria(SortDescription sortDescription)
		{
			SortDescriptions.Add(sortDescription);
		}

		public int Compare(T x, T y)
		{
			foreach (SortDescription sortDescription in SortDescriptions)
			{
				int result = sortDescription.Compare(x, y);
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}
		#endregion

		#region Constructors
		public Sorter()
		{
		}

		/// <summary>
		/// Sorts by each of the property paths in turn, all in the given order.
		/// </summary>
		public Sorter(SortOrder sortOrder, params string[] properties)
		{
			foreach (string property in properties)
			{
				AddSortCriteria(new SortDescription(property, sortOrder));
			}
		}

		public Sorter(SortDescription sortDescription)
		{
			AddSortCriteria(sortDescription);
		}
		#endregion
	}
}
