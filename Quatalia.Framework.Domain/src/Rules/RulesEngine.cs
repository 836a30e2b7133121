/*
 * Declares a serializable type with no state, only an empty parameterless constructor.
 */
using System;

namespace Quatalia.Framework.Domain.Rules
{
    [Serializable]
    public class RulesEngine
    {
        #region Constructors
        public RulesEngine()
        {
        }
        #endregion
    }
}
