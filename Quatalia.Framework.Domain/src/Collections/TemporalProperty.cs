/*
 * Pairs a value with the DateRange in which it holds. Equality and hashing both work on the
 * ToString text, which prints the value and the range's start and end to the millisecond. JoinWith
 * merges two properties with equal values into a new one whose range is DateRange.JoinWith of both
 * ranges. For unequal values it throws TemporalPropertyValueNotEqualException instead.
 */
using System;

using Quatalia.Framework.Domain.Time;
using Quatalia.Framework.Domain.Time.Exceptions;

namespace Quatalia.Framework.Domain.Collections
{
    [Serializable]
    public class TemporalProperty
    {
        #region Constants
        private const string EFFECTIVITY_FORMAT = "Start {0} --- End {1}";
        /// <summary>
        /// HH is the 24-hour clock and fff is milliseconds, so a start of 9:37:15.123 prints as
        /// "09.37.15:123". A 9 o'clock and a 21 o'clock time therefore never print the same.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH.mm.ss:fff";
        private const string PROPERTY_FORMAT = "Value {0}, Effectivity {1}";
        #endregion

        #region Instance Variables
        private object i_Value;
        private DateRange i_Effectivity;
        #endregion
        
        #region Constructors
        public TemporalProperty(object value, DateRange effectivity) 
        {
            Value = value;
            Effectivity = effectivity;
        }
        #endregion

        #region Public Properties
        public object Value
        {
            get { return i_Value; }
            set { i_Value = value; }
        }

        public DateRange Effectivity
        {
            get { return i_Effectivity; }
            set { i_Effectivity = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Two properties are equal when their texts match, so a string "123" and an int 123 with
        /// the same range compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            TemporalProperty prop = obj as TemporalProperty;
            if (prop == null)
            {
                return false;
            }

            string myString = ToString();
            string theirString = prop.ToString();
            return myString.Equals(theirString);
        }

        /// <summary>
        /// Hashing the same text that Equals compares keeps equal properties at equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public TemporalProperty JoinWith(TemporalProperty property)
        {
            TemporalProperty joinedProperty = null;
            
            // Value must be non-null here. The values are compared with their own Equals, not by
            // their text.
            if (Value.Equals(property.Value))
            {                
                // Returns a new instance and leaves both originals as they were.
                joinedProperty = new TemporalProperty(Value, Effectivity.JoinWith(property.Effectivity));
            }
            else
            {
                throw new TemporalPropertyValueNotEqualException(Value, property.Value);
            }

            return joinedProperty;
        }

        public override string ToString()
        {
            string valueString = string.Empty;
            string effectivityString = string.Empty;

            // A null value prints as an empty string, so it matches a property whose value is ""
            // with the same range.
            if (Value != null)
            {
                valueString = Value.ToString();
            }

            // A null range leaves the effectivity part empty, giving text such as "Value 123,
            // Effectivity ".
            if (Effectivity != null)
            {
                effectivityString = 
                    string.Format(
                        EFFECTIVITY_FORMAT, 
                        Effectivity.StartDate.ToString(DATE_FORMAT), 
                        Effectivity.EndDate.ToString(DATE_FORMAT));
            }

            string formattedString = string.Format(PROPERTY_FORMAT, valueString, effectivityString);
            return formattedString;
        }
        #endregion
    }
}
