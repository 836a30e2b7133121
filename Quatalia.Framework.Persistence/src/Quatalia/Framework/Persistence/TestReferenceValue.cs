/*
 * Concrete subclass of ReferenceValue whose constructors only pass their arguments to the base, so
 * the tests can create instances of it.
 */
using System;
using NUnit.Framework;

namespace Quatalia.Framework.Persistence {
	/// <summary>A concrete implementation of the abstract ReferenceValue class for testing purposes.</summary>
	internal class TestReferenceValue : ReferenceValue {

		#region Constructors

		public TestReferenceValue(long oid, string description, byte[] version) : base(oid, description, version) {
		}

		public TestReferenceValue(long oid, string description) : base(oid, description) {
		}

		public TestReferenceValue(string description) : base(description) {
		}

		public TestReferenceValue(long oid) : base(oid) {
		}

		/// <summary>
		/// Marked Obsolete, so each use raises a compiler warning; SetUp still calls it to test the
		/// empty constructor.
		/// </summary>
		[Obsolete("Required for serialization but should not be directly used by consumers.")]
		public TestReferenceValue() : base() {
		}

		#endregion
	}

}
