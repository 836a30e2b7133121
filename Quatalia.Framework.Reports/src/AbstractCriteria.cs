/*
 * Empty serializable class that AbstractReport holds as its Criteria.
 */
using System;

namespace Quatalia.Framework.Reports {
    [Serializable()]
    public class AbstractCriteria {
        public AbstractCriteria() {
        }
    }
}
