using System;
using System.Collections;

using Quatalia.Framework.Domain.Time;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// A collection of TemporalProperty objects, which are associations
	/// between objects and date time ranges.
	/// </summary>
	[Serializable]
	public class TemporalCollection : ICloneable, ICollection
	{
		#region [ Fields ]
		/// <summary>
		/// Keyed by effectivity and ordered by DateRangeComparer, so index order is the comparer's
		/// date order.
		/// </summary>
		private SortedList i_Items;
		#endregion

		#region [ Methods ]

		/// <summary>
		/// Adds a value, along with its associated effectivity, to the collection.
		/// </summary>
		public void Add(object value, DateRange effectivity)
		{
			TemporalProperty property = new TemporalProperty(value, effectivity);
			this.Add( property );
		}
		
		/// <summary>
		/// Adds a value, along with its associated effectivity, to the collection.
		/// </summary>
		public void Add(TemporalProperty property)
		{
			// SortedList.Add throws ArgumentException when the comparer finds an equal key already
			// present, so overlapping or duplicate effectivities can be rejected here.
			this.Items.Add(property.Effectivity, property);
		}

		/// <summary>
		/// Makes this instance a copy of the source TemporalCollection.
		/// </summary>
		public void Assign( TemporalCollection source )
		{
			// SortedList.Clone is shallow: the copy shares the same TemporalProperty instances
			// with the source.
			this.Items = source.Items.Clone() as SortedList;
		}

		/// <summary>
		/// Clears the collection over its effective terms.
		/// </summary>
		public void Clear()
		{
			this.Items.Clear();
		}

		/// <summary>
		/// Returns a copy of the collection.
		/// </summary>
		public virtual object Clone()
		{
			SortedList temporalPropertiesClone = (SortedList)this.Items.Clone();
			TemporalCollection clone = new TemporalCollection(temporalPropertiesClone);
			return clone;
		}

		/// <summary>
		/// Copies the collection to the array beginning at the index.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			this.Items.Values.CopyTo(array, index);
		}

		/// <summary>
		/// Returns an enumerator of the items saved in the collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.Items.Values.GetEnumerator();
		}

		/// <summary>
		/// Joins adjacent TemporalProperty instances that have the same value for the ValueObject.
		/// </summary>
		public bool Join( ArrayList TemporalProperties )
		{
			bool result = false;
			// The list must hold at least one element; an empty list throws here. After each join
			// the joined property becomes the anchor, so a run of adjacent equal values collapses
			// into a single property.
			TemporalProperty anchor = (TemporalProperty)TemporalProperties[0];
			for( int x = 1; x < TemporalProperties.Count; x++ )
			{
				TemporalProperty tp = (TemporalProperty) TemporalProperties[x];
				TemporalProperty joined = anchor.JoinWith( tp );

				if( joined != null )
				{
					//	join them
					this.Remove( tp.Effectivity );
					// Both old keys are removed before the joined property is added, so its wider
					// range does not meet an existing key on Add.
					this.Remove( anchor.Effectivity );
					this.Add( joined );
					anchor = joined;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the associated property instance for the date.
		/// </summary>
		public TemporalProperty PropertyAt(DateTime when)
		{
			TemporalProperty temporalProperty = null;
			// Every key is scanned. The start is inclusive and the end is exclusive, and if ranges
			// overlap, the last match in sort order wins.
			foreach( DateRange effectivity in this.Items.Keys )
			{
				if ( (when >= effectivity.StartDate )
					&& (when < effectivity.EndDate ) )
				{
					temporalProperty = this.Items[ effectivity ] as TemporalProperty;
				}
			}
			return temporalProperty;
		}

		/// <summary>
		/// Returns the associated value for the date.
		/// </summary>
		public object PropertyValueAt(DateTime when)
		{
			object value = null;
			TemporalProperty property = this.PropertyAt(when);
			// The end of the last range, which PropertyAt leaves out, still gives that range's value.
			if ( property == null && this.Count > 0 && this.CurrentTemporalProperty.Effectivity.EndDate == when )
				property = this.CurrentTemporalProperty;
			if ( property != null) 
			{
				value = property.Value;
			}
			return value;
		}

		/// <summary>
		/// Returns the associated property instance for the next effectivity.
		/// </summary>
		public TemporalProperty PropertyAfter( DateRange effectivity )
		{
			TemporalProperty property = null;
			// IndexOfKey returns -1 for a missing key, so the index becomes 0 and the first
			// property is returned in that case.
			int currentIndex = this.Items.IndexOfKey( effectivity ) +1;
			// For the last effectivity the next index equals Count, so the result is null.
			if ( currentIndex <= this.Items.Count -1 )
			{
				property = (TemporalProperty)this.Items.GetByIndex( currentIndex );
			}
			return property;
		}

		/// <summary>
		/// Returns the associated value for the next effectivity.
		/// </summary>
		public object PropertyValueAfter( DateRange effectivity )
		{
			object value = null;
			TemporalProperty property = this.PropertyAfter(effectivity);
			if ( property != null ) 
			{
				value = property.Value;
			}

			return value;
		}

		/// <summary>
		/// Removes the associated value within the effectivity.
		/// </summary>
		public void Remove(DateRange effectivity)
		{
			this.Items.Remove(effectivity);
		}

		/// <summary>
		/// Inserts a new property effective starting at the date, while 
		/// splitting the existing property value into two terms, with the 
		/// first property retaining its original value, and the new property
		/// assigned the value specified.  If the existing property does not
		/// extend to the infinite point in time, then the collection will 
		/// have three elements when done:  one before the new property, 
		/// one for the new property, and one after the properyt for the
		/// remaining portion of the original property.
		/// 
		/// <p/>
		/// Assumption:  The new value and the existing value are not equatable.
		/// </summary>
		public bool Split(DateTime time, object newValue)
		{
			bool result = false;
			TemporalProperty property = this.PropertyAt(time);
			if ( (property != null) 
				&& (property.Effectivity.Contains(time)) )
			{
				DateRange sourceEffectivity = property.Effectivity;
				// The range is cut at time. Element 0 keeps the old value and element 1 takes
				// newValue. For [Jan 1, Mar 1) split at Feb 1, the left part is [Jan 1, Feb 1) and
				// the right part is [Feb 1, Mar 1).
				DateRange[] splitEffectivities = sourceEffectivity.Split(time);
				TemporalProperty leftProperty = new TemporalProperty(property.Value, splitEffectivities[0]);
				TemporalProperty rightProperty = new TemporalProperty(newValue, splitEffectivities[1]);

				// The source key is removed first so the two halves can be added without a
				// duplicate-key exception.
				this.Remove(sourceEffectivity);
				this.Add(leftProperty);
				this.Add(rightProperty);

				result = true;
			}

			return result;
		}
		#endregion

		#region [ Properties ]

		/// <summary>
		/// Get - Returns the current term instance.
		/// </summary> 
		public TemporalProperty CurrentTemporalProperty
		{
			get
			{
				TemporalProperty result = null;

				// "Current" means the last entry in sort order, not the property in effect at the
				// present date. An empty collection gives null.
				int index = this.Items.Count;
				if ( index > 0 )
				{
					result = (TemporalProperty)this.Items.GetByIndex(index-1);
				}

				return result;
			}
		}

		/// <summary>
		/// Get - Returns the current value instance.
		/// </summary> 
		public object PropertyValue
		{
			get
			{
				TemporalProperty tempProperty = this.CurrentTemporalProperty;
				object  result = null;
				if ( tempProperty != null)
				{
					result = tempProperty.Value;
				}
				return result;
			}
		}

		/// <summary>
		/// Get - Returns the number of properties in the collection.
		/// </summary> 
		public int Count
		{
			get { return this.Items.Count; }
		}

		/// <summary>
		/// Get - Returns the synchronized flag status of the underlying list.
		/// </summary>
		public bool IsSynchronized
		{
			get { return this.Items.IsSynchronized; }
		}
	
		/// <summary>
		/// Get - Returns the sync root object of the underlying list.
		/// </summary>
		public object SyncRoot
		{
			get { return this.Items.SyncRoot; }
		}

		protected SortedList Items
		{
			get { return this.i_Items; }
			set { this.i_Items = value; }
		}
		#endregion

		#region [ Constructors/Destructors ]

		/// <summary>
		/// The default constructor orders entries by DateRangeComparer. Subclasses may supply their
		/// own list.
		/// </summary>
		public TemporalCollection() : this(new SortedList( new DateRangeComparer() ) ) {}

		protected TemporalCollection(SortedList items)
		{
			this.Items = items;
		}
		#endregion
	}
}
