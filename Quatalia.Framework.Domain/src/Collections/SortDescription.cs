using System;
using System.Collections;
using Quatalia.Framework.Domain.Reflection;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// One sort criterion: a property path such as "Parent.Name" and the order to sort it in.
	/// </summary>
	[Serializable]
	public class SortDescription
	{
		#region Fields
		private string i_Property;
		private SortOrder i_SortOrder;
		private PropertyParser i_Parser = new PropertyParser();
		#endregion

		#region Properties
		/// <summary>
		/// The property path. Setting the same path again toggles the sort order; setting
		/// another path starts it ascending.
		/// </summary>
		public string Property
		{
			get { return i_Property; }
			set
			{
				if (value == i_Property)
				{
					SortOrder = (SortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
				}
				else
				{
					i_Property = value;
					SortOrder = SortOrder.Ascending;
				}
			}
		}

		public SortOrder SortOrder
		{
			get { return i_SortOrder; }
			set { i_SortOrder = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads the property path from the instance; a null instance or a null object on the
		/// path gives null.
		/// </summary>
		public object PropertyValueFrom(object instance)
		{
			return i_Parser.ValueOfProperty(Property, instance);
		}

		/// <summary>
		/// Compares the property values of two instances in this description's order; null
		/// values (and null instances) come first when ascending, last when descending.
		/// </summary>
		internal int Compare(object x, object y)
		{
			return Comparer.Default.Compare(PropertyValueFrom(x), PropertyValueFrom(y)) * (int)SortOrder;
		}
		#endregion

		#region Constructors
		public SortDescription(string property) : this(property, SortOrder.Ascending)
		{
		}

		public SortDescription(string property, SortOrder sortOrder)
		{
			i_Property = property;
			i_SortOrder = sortOrder;
		}
		#endregion
	}
}
