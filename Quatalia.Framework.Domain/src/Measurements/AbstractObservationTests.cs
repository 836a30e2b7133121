/*
 * Exercises the constructors of the abstract observation base class through a small concrete
 * subclass. Set-up rebuilds three instances before every test: one with no arguments, one with a
 * phenomenon, and one with a phenomenon and a date range spanning 2004. The tests read those
 * instances back through private properties. They check that each new instance carries the
 * new-object identifier and version, and that it returns the phenomenon it was given.
 */
namespace Quatalia.Framework.Domain.Measurements {
    using System;

    using Quatalia.Framework.Domain.Time;
    using Quatalia.Framework.Persistence;

    using NUnit.Framework;

    [TestFixture()]
    public class AbstractObservationTests {
    	#region Constants
    	private const int    TIMESTAMP_LENGTH = 8;
    	private const string TEST_DESCRIPTION = "Unit of Measure";
    	private const long   TEST_OID = 0;

    	private byte[]     TIMESTAMP = new byte[]{1, 2, 3, 4, 5, 6, 7, 8};
        /// <summary>
        /// One Phenomenon instance is handed to the constructors and later compared with the
        /// Phenomenon property, so the equality assertions hold when that same object comes back.
        /// </summary>
        private Phenomenon TEST_PHENOMENON = new Phenomenon();
        #endregion Constants

        #region Fields
        private TestAbstractObservation i_EmptyAbstractObservation;
        private TestAbstractObservation i_AbstractObservationWithPhenom;
        private TestAbstractObservation i_FullAbstractObservation;
    
        #endregion Fields

        #region Setup/Teardown
        /// <summary>
        /// Used to setup the essential pieces for testing.
        /// </summary>
        [SetUp()]
        public void SetupAbstractObservationTests() {
        	DateTime time1 = new DateTime(2004, 1, 1);
        	DateTime time2 = new DateTime(2004, 12, 31);
        	// Covers the whole of 2004; only the full-constructor instance receives this range.
        	DateRange range = new DateRange(time1, time2);
            this.EmptyAbstractObservation = new TestAbstractObservation();
            this.AbstractObservationWithPhenom = new TestAbstractObservation(TEST_PHENOMENON);
            this.FullAbstractObservation = new TestAbstractObservation(TEST_PHENOMENON,  range);
        }

        /// <summary>
        /// Used to clean-up for the next test.
        /// </summary>
		[TearDown()]
		public void TearDownAbstractObservationTests() {
		}
		#endregion Setup/Teardown

        #region Tests
		/// <summary>
		/// Tests whether the empty constructor
		/// works as desired.
		/// </summary>
		[Test()]
		public void TestEmptyConstructor() {
			AbstractObservation emptyIdentifer = this.EmptyAbstractObservation;
			// Casting both sides to decimal makes the comparison numeric regardless of the
			// integral types of the constant and the Oid property.
			Assert.AreEqual((decimal)PersistentModel.NEW_OID, (decimal)emptyIdentifer.Oid);
			Assert.IsTrue(emptyIdentifer.HasVersion(PersistentModel.NEW_VERSION));
		}
		
		/// <summary>
		/// Tests default construction.
		/// </summary>
		[Test()]
		public void TestConstructorWithPhenomenon() {
			AbstractObservation identifer = this.AbstractObservationWithPhenom;
			Assert.AreEqual((decimal)PersistentModel.NEW_OID, (decimal)identifer.Oid);
			Assert.IsTrue(identifer.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(TEST_PHENOMENON, identifer.Phenomenon);
		}

		/// <summary>
		/// Tests default construction.
		/// </summary>
		public void TestFullConstructor() {
			AbstractObservation identifer = this.FullAbstractObservation;
			Assert.AreEqual(new decimal(0), (decimal)identifer.Oid);
			Assert.IsTrue(identifer.HasVersion(PersistentModel.NEW_VERSION));
			Assert.AreEqual(TEST_PHENOMENON, identifer.Phenomenon);
		}

		#endregion Tests

        #region Properties

        private TestAbstractObservation AbstractObservationWithPhenom {
            get {return this.i_AbstractObservationWithPhenom;}
            set {this.i_AbstractObservationWithPhenom = value;}
        }

		private TestAbstractObservation EmptyAbstractObservation {
			get {return this.i_EmptyAbstractObservation;}
			set {this.i_EmptyAbstractObservation = value;}
		}

		private TestAbstractObservation FullAbstractObservation {
			get {return this.i_FullAbstractObservation;}
			set {this.i_FullAbstractObservation = value;}
		}

        #endregion Properties
    }

    #region Helper Classes
    /// <summary>
    /// Forwards each constructor straight to the base so the abstract class can be instantiated and
    /// its constructor chaining exercised.
    /// </summary>
    internal class TestAbstractObservation : AbstractObservation {

        #region Constructors
		public TestAbstractObservation(Phenomenon phenomenon, DateRange period) : base(phenomenon, period) {}
        public TestAbstractObservation(Phenomenon phenomenon) : base(phenomenon) {}
        public TestAbstractObservation() : base() {}
        #endregion Constructors
    }
    #endregion Helper Classes
}
