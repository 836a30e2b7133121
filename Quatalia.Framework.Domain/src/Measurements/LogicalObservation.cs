using System;
using System.Xml.Serialization;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// An observation with a value of boolean.
	/// </summary>
	[Serializable]
	public class LogicalObservation : AbstractObservation
	{
		private bool i_Value;

		public bool Value
		{
			get{return this.i_Value;}
			set{this.i_Value = value;}
		}

		public LogicalObservation() : base()
		{

		}	

		/// <summary>
		/// Delegates using NEW_OID and NEW_VERSION; no Period is set here.
		/// </summary>
		public LogicalObservation( Phenomenon phenomenon, bool value ) : this( NEW_OID, NEW_VERSION, phenomenon, value ) {}
		public LogicalObservation( long oid, byte[] timestamp, Phenomenon phenomenon, bool value ) : base( oid, timestamp, phenomenon )
		{
			this.Value = value;
		}

		#region Equality contract
		/// <summary>
		/// Returns true if both instances have the same type and match on every attribute.
		/// </summary>
		public override bool Equals( object obj )
		{
			// The 'is' test also admits subclasses, so a subclass instance can compare equal to a
			// LogicalObservation.
			if (obj is LogicalObservation)
			{
				return Equals( (LogicalObservation) obj );
			} 
			else 
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return this.Oid.GetHashCode();
		}
		
		/// <summary>
		/// Returns true if both instances match on every attribute.
		/// </summary>
		public bool Equals( LogicalObservation other )
		{
			if( other == null)
			{
				return false;
			}
			else if( this.Value != other.Value )
			{
				return false;
			}
			else if((Phenomenon != null && !Phenomenon.Equals(other.Phenomenon)) || (Phenomenon == null && other.Phenomenon != null))
			{
				return false;
			}
			else if((Period != null && !Period.Equals(other.Period)) || (Period == null && other.Period != null))
			{
				return false;
			}
			else
				return true;
		}
		#endregion
	}
}
