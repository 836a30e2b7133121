/*
 * Declares an internal non-generic collection type that offers enumeration through IEnumerable but
 * exposes no count.
 */
using System;
using System.Collections;

namespace Quatalia.Framework.Domain.Collections.Generic {

	internal class NonCountableCollection : IEnumerable {

        #region IEnumerable Members

        public IEnumerator GetEnumerator() {
            throw new NotImplementedException();
        }

        #endregion
	}
}
