/*
 * NUnit tests for ObservationsContainer. SetUp gives every test a new, empty container. Each test
 * then adds two DescriptiveObservations whose phenomena have ids 23 and 10, checks that the count
 * is two, and then checks either the lookups or removal.
 */
using System;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Measurements
{
	[TestFixture]
	public class ObservationsContainerTests
	{
		#region [ Class Members ]
		/// <summary>
		/// Replaced before every test by SetUp, so no test sees observations left over from another
		/// test.
		/// </summary>
		private ObservationsContainer i_Container;
		#endregion

		#region [ Constructors/Destructors ]
		#endregion

		#region [ Methods ]
		[TestFixtureSetUp]
		public void SetUpFixtureObservationsContainerTests()
		{
		}

		[SetUp]
		public void SetUpObservationsContainerTests()
		{
			// A new instance per test is what lets each test assert an exact count of two right
			// after adding.
			this.Container = new ObservationsContainer();
		}

		[TearDown]
		public void TearDownObservationsContainerTests()
		{
		}

		[Test]
		public void TestObservationForPhenomenon()
		{
			long[] phenomenonIds = new long[] { 23, 10 };
			string[] obsValues = new string[] { "First", "Second" };

			AbstractObservation observation = null;
			for( int x = 0; x < obsValues.Length; x++ )
			{
				// Only the id changes between the two phenomena; the remaining constructor
				// arguments are null or empty.
				observation = new DescriptiveObservation( 
					new Phenomenon(phenomenonIds[x], null, String.Empty, String.Empty ), obsValues[x] );
				this.Container.AddObservation( observation );
			}

			// Two adds of distinct phenomena must give exactly two observations, so neither add
			// may overwrite the other.
			Assert.AreEqual( obsValues.Length, this.Container.Observations.Count, "Wrong number of observations" );
			for( int x = 0; x < obsValues.Length; x++ )
			{
				// The lookup uses a newly built Phenomenon with the same id, not the instance that
				// was added, so this passes only if the container matches phenomena by something
				// other than object identity.
				observation = this.Container.ObservationFor( 
					new Phenomenon(phenomenonIds[x], null, String.Empty, String.Empty ) );
				Assert.IsNotNull( observation, "No observation returned for phenomenon id " + phenomenonIds[x] );
				// The cast is needed because Value is defined on DescriptiveObservation, while
				// ObservationFor returns the abstract type.
				Assert.AreEqual( obsValues[x], ((DescriptiveObservation)observation).Value, 
					"Wrong observation value returned for phenomenon id " + phenomenonIds[x] );
			}
		}

		[Test]
		public void TestObservationForPhenomenonOid()
		{
			long[] phenomenonIds = new long[] { 23, 10 };
			string[] obsValues = new string[] { "First", "Second" };

			AbstractObservation observation = null;
			for( int x = 0; x < obsValues.Length; x++ )
			{
				observation = new DescriptiveObservation( 
					new Phenomenon(phenomenonIds[x], null, String.Empty, String.Empty ), obsValues[x] );
				this.Container.AddObservation( observation );
			}

			Assert.AreEqual( obsValues.Length, this.Container.Observations.Count, "Wrong number of observations" );
			for( int x = 0; x < obsValues.Length; x++ )
			{
				// As in the previous test, the lookup key is a new Phenomenon instance that
				// carries the same id.
				observation = this.Container.ObservationFor( 
					new Phenomenon(phenomenonIds[x], null, String.Empty, String.Empty ) );
				Assert.IsNotNull( observation, "No observation returned for phenomenon id " + phenomenonIds[x] );
				Assert.AreEqual( obsValues[x], ((DescriptiveObservation)observation).Value, 
					"Wrong observation value returned for phenomenon id " + phenomenonIds[x] );
			}
		}

		[Test]	
		public void TestObservationForPhenomenonName()
		{
			long[] phenomenonIds = new long[] { 23, 10 };
			string[] phenomenonNames = new String[] { "A", "B" };
			string[] obsValues = new string[] { "First", "Second" };

			AbstractObservation observation = null;
			for( int x = 0; x < obsValues.Length; x++ )
			{
				// Here the third constructor argument is set to "A" or "B", and the string lookup
				// below depends on those values.
				observation = new DescriptiveObservation( 
					new Phenomenon(phenomenonIds[x], null, phenomenonNames[x], String.Empty ), obsValues[x] );
				this.Container.AddObservation( observation );
			}

			Assert.AreEqual( obsValues.Length, this.Container.Observations.Count, "Wrong number of observations" );
			for( int x = 0; x < obsValues.Length; x++ )
			{
				// The string overload is looked up with "A" and then "B", and each must return the
				// observation added with that name.
				observation = this.Container.ObservationFor( phenomenonNames[x] );
				Assert.IsNotNull( observation, "No observation returned for phenomenon id " + phenomenonNames[x] );
				Assert.AreEqual( obsValues[x], ((DescriptiveObservation)observation).Value, 
					"Wrong observation value returned for phenomenon id " + phenomenonNames[x] );
			}
		}

		[Test]
		public void TestRemoveObservation()
		{
			long[] phenomenonIds = new long[] { 23, 10 };
			string[] obsValues = new string[] { "First", "Second" };

			AbstractObservation observation = null;
			for( int x = 0; x < obsValues.Length; x++ )
			{
				observation = new DescriptiveObservation( 
					new Phenomenon(phenomenonIds[x], null, String.Empty, String.Empty), obsValues[x] );
				this.Container.AddObservation( observation );
			}

			Assert.AreEqual( obsValues.Length, this.Container.Observations.Count, "Wrong number of observations" );

			// After the loop, observation holds the last one added, the "Second" value with id 10,
			// so that is the one removed.
			AbstractObservation removedObservation = this.Container.RemoveObservation( observation );
			// Two minus one leaves exactly one observation.
			Assert.AreEqual( obsValues.Length - 1, this.Container.Observations.Count, 
				"Wrong number of observations after removal" );
			// RemoveObservation must return the observation it removed, which here is the same
			// instance that was passed in.
			Assert.AreEqual( observation, removedObservation, "Wrong observation removed" );

			// Looking up the removed observation's own phenomenon must give null, which shows that
			// ObservationFor returns null when nothing matches.
			observation = this.Container.ObservationFor( observation.Phenomenon );
			Assert.IsNull( observation, "Wrong result on removed observation lookup" );
		}
		#endregion

		#region [ Properties ]
		private ObservationsContainer Container
		{
			get { return this.i_Container; }
			set { this.i_Container = value; }
		}
		#endregion
	}
}
