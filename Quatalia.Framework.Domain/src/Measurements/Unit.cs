using System;

namespace Quatalia.Framework.Domain.Measurements
{
    /// <summary>
    /// Unit of measure held as a reference value; it adds only constructors to ReferenceValue.
    /// </summary>
    [Serializable]
    public class Unit : Quatalia.Framework.Persistence.ReferenceValue
    {
        #region Construction / Finalization

        /// <summary>
        /// Obsolete makes direct calls to this constructor raise a compiler warning.
        /// </summary>
        [Obsolete("Required for serialization but should not be directly used by consumers.")]
        public Unit()
            : base()
        {   // Nothing to do.
        }
        public Unit(string unit)
            : base(unit)
        {   // Nothing to do.  Provided for consistency.
        }
        public Unit(long oid, string unit, byte[] version)
            : base(oid, unit, version)
        {   // Nothing to do.  Provided for consistency.
        }
        #endregion
    }
}
