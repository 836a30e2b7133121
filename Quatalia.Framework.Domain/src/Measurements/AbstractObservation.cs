/*
 * Holds the phenomenon observed and an optional period for concrete observation types, and both
 * can be replaced at any time through the properties.
 */
using System;

using Quatalia.Framework.Domain.Time;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// Base class for observations of a phenomenon, optionally over a period.
	/// </summary>
	[Serializable]
	public abstract class AbstractObservation : PersistentModel
	{
		#region Fields
		private Phenomenon i_Phenomenon;
		private DateRange i_Period;
		#endregion

		#region Properties
		public DateRange Period
		{
			get{ return this.i_Period; }
			set{ this.i_Period = value; }
		}

		public Phenomenon Phenomenon
		{
			get{ return this.i_Phenomenon; }
			set{ this.i_Phenomenon = value; }
		}
		#endregion

		#region Constructors and Initialization
		/// <summary>
		/// Leaves Phenomenon and Period null.
		/// </summary>
		public AbstractObservation()
		{
		}

		public AbstractObservation( Phenomenon phenomenon )
		{
			this.Phenomenon = phenomenon;
		}

		public AbstractObservation( Phenomenon phenomenon, DateRange dateRange )
		{
			this.Phenomenon = phenomenon;
			this.Period = dateRange;
		}

		/// <summary>
		/// The oid and timestamp overloads pass both to PersistentModel, and the other overloads
		/// use its parameterless constructor; every overload that takes no DateRange leaves Period
		/// null.
		/// </summary>
		public AbstractObservation( long oid, byte[] timestamp, Phenomenon phenomenon ) : base( oid, timestamp )
		{
			this.Phenomenon = phenomenon;
		}

		public AbstractObservation( long oid, byte[] timestamp, Phenomenon phenomenon, DateRange dateRange ) : base( oid, timestamp )
		{
			this.Phenomenon = phenomenon;
			this.Period = dateRange;
		}
		#endregion
	}
}
