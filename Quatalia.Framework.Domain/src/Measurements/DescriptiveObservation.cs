/*
 * Models an observation whose result is free text, on top of AbstractObservation's oid, timestamp
 * and phenomenon. Equality compares the text, the phenomenon and, when present, the period, while
 * the hash code is taken from the oid.
 */
using System;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Measurements {
	
	[Serializable]
	public class DescriptiveObservation : AbstractObservation {

		private string i_Value;
		
		public override bool Equals (object obj) {
			if (obj is DescriptiveObservation) {
				return Equals ((DescriptiveObservation)obj);
			} else {
				return false;
			}
		}
		
		public override int GetHashCode() {
			return Oid.GetHashCode ();
		}
		
		public bool Equals (DescriptiveObservation other) {
			if (other == null) {
				return false;
			} else if (this.Value != other.Value) {
                return false;
            } else if (! this.Phenomenon.Equals (other.Phenomenon)) {
                return false;
            } else if (Period != null && ! Period.Equals (other.Period)) {
                return false;
            } else {
                return true;
            }
        }

		public string Value {
			get { return i_Value; }
			set { i_Value = value; }
		}
		
        public DescriptiveObservation () {
        }
        
        public DescriptiveObservation (Phenomenon phenomenon, string value) 
         : this (NEW_OID, NEW_VERSION, phenomenon, value) {
        }
        
        public DescriptiveObservation (long oid, byte[] timestamp, 
                                       Phenomenon phenomenon, string value) 
         : base (oid, timestamp, phenomenon) {
            Value = value;
        }
	}
}
