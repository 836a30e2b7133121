/*
 * Exception for joining temporal properties whose values differ. Every constructor chains to the
 * four-argument one. That constructor formats both values into the message and records their text
 * as context items under fixed keys. Without explicit arguments the inner exception is null and
 * the severity is Severity.Low.
 */
using System;

using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Time.Exceptions
{
    [Serializable]
    public class TemporalPropertyValueNotEqualException : EnterpriseException
    {
        #region Constants
        /// <summary>
        /// Filled by string.Format, so "Inpatient" and "Outpatient" give "...but were Inpatient and
        /// Outpatient.".
        /// </summary>
        private const string DEFAULT_MESSAGE = "Expecting TemporalProperty values to be equal but were {0} and {1}.";
        private const string CONTEXT_VALUE_ONE = "TemporalProperty1.Value";
        private const string CONTEXT_VALUE_TWO = "TemporalProperty2.Value";
        #endregion

        #region Constructors
        public TemporalPropertyValueNotEqualException(object value1, object value2)
            : this(value1, value2, null)
        {
        }

        public TemporalPropertyValueNotEqualException(object value1, object value2, Exception innerException)
            : this(value1, value2, innerException, Severity.Low)
        {
        }

        public TemporalPropertyValueNotEqualException(object value1, object value2, Severity severity)
            : this(value1, value2, null, severity)
        {
        }

        public TemporalPropertyValueNotEqualException(object value1, object value2, Exception innerException,
                                                      Severity severity)
            : base(string.Format(DEFAULT_MESSAGE, value1, value2), innerException, severity)
        {
            // ToString is called directly here, so both values must be non-null.
            AddContextItem(CONTEXT_VALUE_ONE, value1.ToString());
            AddContextItem(CONTEXT_VALUE_TWO, value2.ToString());
        }
        #endregion
    }
}
