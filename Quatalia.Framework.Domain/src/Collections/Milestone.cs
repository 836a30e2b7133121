using System;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// An object value and the date on which it occurred.
	/// </summary>
	[Serializable]
	public class Milestone
	{
		private const string MILESTONE_STRING_FORMAT = "Value:{0}, OccurredAt:{1}";

		#region Fields
		private object i_Value;
		private DateTime i_OccurredAt;
		#endregion

		#region Properties
		/// <summary>
		/// This property is read only to the outside world.
		/// </summary>
		public	object Value
		{
			get{ return this.primValue;}
			// This setter always throws. Both values are fixed by the constructor.
			set{ throw new NotSupportedException();}
		}
		/// <summary>
		/// This property is read only to the outside world.
		/// </summary>
		public	DateTime OccurredAt
		{
			get{ return this.primOccurredAt;}
			set{ throw new NotSupportedException();}
		}
		#region Private properties
		private object primValue
		{
			get{ return this.i_Value;}
			set{ this.i_Value = value;}
		}
		private DateTime primOccurredAt
		{
			get{ return this.i_OccurredAt;}
			set{ this.i_OccurredAt = value;}
		}
		#endregion
		#endregion

		#region Equality contract
		public override bool Equals( object obj )
		{
			bool isEqual = false;
			Milestone toCompare = obj as Milestone;
			if( toCompare != null )
			{
				// Value may be null, because the default constructor stores null, so it is
				// compared with the static object.Equals here and not dereferenced.
				isEqual = object.Equals( this.Value, toCompare.Value ) && this.OccurredAt.Equals( toCompare.OccurredAt );
			}

			return isEqual;
		}
		
		public override int GetHashCode()
		{
			// Equal milestones give equal hashes, because both the XOR here and Equals use the
			// same two fields.
			return ( this.Value == null ? 0 : this.Value.GetHashCode() ) ^ this.OccurredAt.GetHashCode();
		}
		#endregion

		#region Merging Milestones

		/// <summary>
		/// Merges this instance with another that has the same value and
		/// returns the one with the earlier date.
		/// </summary>
		/// <remarks>
		/// If the parameter value is null or its value is not equal to this
		/// instance's value, this method returns null.
		/// </remarks>
		public Milestone MergeWith( Milestone milestoneToMerge )
		{
			Milestone merged = null;

			if( milestoneToMerge != null && this.Value.Equals( milestoneToMerge.Value ) )
			{
				// When the dates are equal, the argument is returned, not this instance.
				if( this.OccurredAt < milestoneToMerge.OccurredAt )
				{
					merged = this;
				}
				else
				{
					merged = milestoneToMerge;
				}
			}

			return merged;
		}

		public override String ToString()
		{
			string value = string.Empty;
			// A null value prints as empty, as in "Value:, OccurredAt:...".
			if( this.Value != null )
			{
				value = this.Value.ToString();
			}

			return String.Format( MILESTONE_STRING_FORMAT, value, this.OccurredAt.ToString() );
		}
		#endregion

		#region Constructors and Initialization
		/// <summary>
		/// Stamps the current local time.
		/// </summary>
		public Milestone() : this( null, DateTime.Now ) {}
		public Milestone( object value, DateTime occurredAt )
		{
			this.primValue = value;
			this.primOccurredAt = occurredAt;
		}
		#endregion
	}
}
