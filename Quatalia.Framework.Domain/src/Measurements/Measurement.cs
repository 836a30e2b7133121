namespace Quatalia.Framework.Domain.Measurements {
	using System;
	using Quatalia.Framework.Domain.Time;

	/// <summary>
	/// <p>Represents a <code>Measurement</code> of a particular <code>Phenomenon</code>
	/// that is qualified using a <code>DateRange</code> and a
	/// <code>AbstractQuantity</code>.</p>
	/// </summary>
	/// <remarks>
	/// <p>This class represents a completed scientific measurement. A measurement
	/// consists of the a <code>Phenomenon</code>, a <code>AbstractQuantity</code>
	/// (or value) and zero or more dates.</p>
	/// </remarks>
	[Serializable]
	public class Measurement : AbstractObservation {
		private const string ERR_NOT_IMPLEMENTED = "The operator has not been implemented for this object type";


        #region Fields
        private AbstractQuantity i_Quantity;

		#endregion Fields

		#region Operators
		/// <summary>
		/// Adds one <code>Measurement</code> to another <code>Measurement</code> 
		/// in order to obtain an "aggregate" <code>Measurement</code>.
		/// </summary>
		public static Measurement operator+(Measurement lhOperhand, Measurement rhOperhand) {
			// Measurements are combined only when their phenomena share a name; otherwise the left
			// operand is returned unchanged.
			if (lhOperhand.Phenomenon.Name == rhOperhand.Phenomenon.Name) {
				if (lhOperhand.Quantity == null) {
					// The left side takes a copy of the right side's quantity, so later additions
					// into the left side leave the right side as it was.
					lhOperhand.Quantity = rhOperhand.Quantity == null ? null : new Quantity(((Quantity)rhOperhand.Quantity).Value, ((Quantity)rhOperhand.Quantity).Unit);
				}
				else {
					((Quantity)lhOperhand.Quantity).Value += ((Quantity)rhOperhand.Quantity).Value;
					((Quantity)lhOperhand.Quantity).Unit = ((Quantity)rhOperhand.Quantity).Unit;
				}
			}
			
			// The left operand is changed in place and returned, not copied, so "a + b" also
			// alters a.
			return lhOperhand;
		}

		public static Measurement operator -(Measurement lhOperhand, Measurement rhOperhand) {
			throw new NotImplementedException(ERR_NOT_IMPLEMENTED);
		}

		public static Measurement operator *(Measurement lhOperhand, Measurement rhOperhand) {
			throw new NotImplementedException(ERR_NOT_IMPLEMENTED);
		}
        #endregion Operators

        #region Properties
        /// <summary>
        /// The quantity associated with this measurement.
        /// </summary>
        public AbstractQuantity Quantity {
			get{return this.i_Quantity;}
			set{this.i_Quantity = value;}
		}
		#endregion Properties

		#region Constructors

		/// <summary>
		/// Instantiates a new <code>Measurement</code> without a <code>Phenomenon</code>
		/// or a <code>Quantity</code>.
		/// </summary>
		public Measurement() : this(null) {}

		/// <summary>
		/// Instantiates a new <code>Measurement</code> without a <code>Quantity</code>.
		/// </summary>
		/// <param name="phenomenon">The <code>Phenomenon</code> to be measured</param>
		public Measurement(Phenomenon phenomenon) : this(phenomenon, null, null) {}

		/// <summary>
		/// Instantiates a new <code>Measurement</code> without a <code>AbstractQuantity</code>.
		/// </summary>
		/// <param name="Phenomenon">The <code>Phenomenon</code> to be measured</param>
		/// <param name="period">The <code>DateRange</code> under which the measurement was
		/// conducted</param>		
		public Measurement(Phenomenon phenomenon, DateRange dateRange) : this(phenomenon, dateRange, null) {}

        /// <summary>
        /// Instantiates a new <code>Measurement without a <code>DateRange</code>.
        /// </summary>
        /// <param name="phenomenon">The <code>Phenomenon</code> to be measured</param>
        /// <param name="quantity">The <code>AbstractQuantity</code> of the observation</param>
        public Measurement(Phenomenon phenomenon, Quantity quantity) : this(phenomenon, null, quantity) {}

        /// <summary>
		/// Instantiates a new <code>Measurement</code>.
		/// </summary>
		/// <param name="Phenomenon">The <code>Phenomenon</code> to be measured</param>
		/// <param name="quantity">The <code>AbstractQuantity</code> of the measurement</param>
		/// <param name="period">The <code>DateRange</code> under which the measurement was
		/// conducted</param>		
		public Measurement(Phenomenon phenomenon, DateRange dateRange, Quantity quantity) : base(phenomenon, dateRange) {
			// The quantity may be null, and operator+ treats a null quantity as empty.
			this.Quantity = quantity;
		}

		#endregion Constructors
	}
}
