using System;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// Creates a quantity with the provided value and unit.
	/// </summary>
	[Serializable]
	public class Quantity : AbstractQuantity
	{
		#region Class State
		
		/// <summary>
		/// Stays 0, with a null unit, when the parameterless constructor is used.
		/// </summary>
		private decimal i_Value;
		/// <summary>
		/// This field is serialized along with the quantity, so a non-null unit must be of a
		/// serializable type.
		/// </summary>
		private Unit i_Unit;

		#endregion

		#region Class Properties

		/// <summary>
		/// Gets or sets the quantity units.
		/// </summary>
		public Unit Unit
		{
			get 
			{
				return i_Unit;
			}
			set 
			{
				i_Unit = value;
			}
		}

		/// <summary>
		/// Gets or sets the quantity value.
		/// </summary>
		public decimal Value
		{
			get 
			{
				return i_Value;
			}
			set 
			{
				i_Value = value;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a quantity with no units or value.
		/// </summary>
		public Quantity()
		{
			
		}
		
		/// <summary>
		/// Constructs a quantity with the provided value and unit.
		/// </summary>
		/// <param name="quantity">The quantity value.</param>
		/// <param name="unit">The quantity units.</param>
		public Quantity(decimal quantity, Unit unit)
		{
			Value = quantity;
			this.Unit = unit;
		}

		#endregion
	}
}
