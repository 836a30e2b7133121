using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// Compares objects by a list of sort descriptions, the first deciding unless it ties; for
	/// ArrayList.Sort and the like.
	/// </summary>
	[Serializable]
	public class Sorter : IComparer
	{
		#region Fields
		private ArrayList i_SortDescriptions = new ArrayList();
		#endregion

		#region Properties
		public ArrayList SortDescriptions
		{
			get { return i_SortDescriptions; }
		}
		#endregion

		#region Methods
		public void AddSortCriteria(SortDescription sortDescription)
		{
			SortDescriptions.Add(sortDescription);
		}

		public int Compare(object x, object y)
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
