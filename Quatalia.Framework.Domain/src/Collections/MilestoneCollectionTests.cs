/*
 * NUnit tests for MilestoneCollection, a time-ordered set of Milestone value/time pairs. Each test
 * builds its own collection, often adding milestones out of time order, then checks Count,
 * CurrentMilestone (the latest one) and lookups by time. The expected rules are: no two milestones
 * may share a time; MilestoneAt returns the latest milestone at or before a time; MilestoneBefore
 * and MilestoneAfter step between neighbours; Merge and Compact fold neighbouring milestones with
 * equal values into the earliest one.
 */
using System;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// Summary description for MilestoneCollectionTests.
	/// </summary>
	[TestFixture()]
	public class MilestoneCollectionTests
	{
		/// <summary>
		/// Both fixture hooks are empty, so no state is carried from one test to the next.
		/// </summary>
		[SetUp()]
		public void SetUpMilestoneCollectionTests()
		{
		}

		[TearDown()]
		public void TearDownMilestoneCollectionTests()
		{
		}

		#region Test Methods

		[Test()]
		public void TestAdd() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			milestoneCollection.Add("value1", currentDateTime);
			Assert.AreEqual(1, milestoneCollection.Count);
			Assert.AreEqual("value1", milestoneCollection.CurrentMilestone.Value.ToString());
			Assert.AreEqual(currentDateTime, milestoneCollection.CurrentMilestone.OccurredAt);

			// Same value an hour later is still a second milestone, so Add does not fold equal
			// values. Being later, it becomes CurrentMilestone.
			milestoneCollection.Add("value1", currentDateTime.AddHours(1));
			Assert.AreEqual(2, milestoneCollection.Count);
			Assert.AreEqual("value1", milestoneCollection.CurrentMilestone.Value.ToString());
			Assert.AreEqual(currentDateTime.AddHours(1), milestoneCollection.CurrentMilestone.OccurredAt);
		}

		[Test()]
		[ExpectedException(typeof(System.ArgumentException))]
		public void TestAddDuplicateMilestones() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			milestoneCollection.Add("value1", currentDateTime);
			// Only the time is the same and the value differs, yet an ArgumentException is
			// expected. Time alone decides a duplicate.
			milestoneCollection.Add("value2", currentDateTime);
		}

		[Test()]
		public void TestClone() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection origMilestoneCollection = new MilestoneCollection();
			
			// ADD
			origMilestoneCollection.Add("value1", currentDateTime);
			// The clone must be independent: adding to it leaves the original at one milestone
			// while the clone has two.
			MilestoneCollection cloneMilestoneCollection = origMilestoneCollection.Clone() as MilestoneCollection;
			cloneMilestoneCollection.Add("value2", currentDateTime.AddHours(1));
			Assert.AreEqual(1, origMilestoneCollection.Count);
			Assert.AreEqual(2, cloneMilestoneCollection.Count);
		}

		[Test()]
		public void TestClear() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			milestoneCollection.Add("value1", currentDateTime);
			milestoneCollection.Clear();
			Assert.AreEqual(0, milestoneCollection.Count);
		}

		[Test()]
		public void TestCopyTo() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection myMilestoneCollection = new MilestoneCollection();

			Milestone milestone1 = new Milestone("value1", currentDateTime);
			myMilestoneCollection.Add(milestone1);

			Milestone[] targetArray = new Milestone[1];
			myMilestoneCollection.CopyTo(targetArray, 0);
			// AreEqual on the copied slot checks that CopyTo places the collection's milestone at
			// the given array index.
			Assert.AreEqual(targetArray[0], milestone1);
		}

		[Test()]
		public void TestMerge()
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection myMilestoneCollection = new MilestoneCollection();

			Milestone morningMilestone    = new Milestone("value1", new DateTime(2006, 4, 1, 10, 0, 0));
			Milestone aftertestMilestone1 = new Milestone("value1", new DateTime(2006, 4, 1, 14, 0, 0));
			Milestone eveningMilestone    = new Milestone("value3", new DateTime(2006, 4, 1, 18, 0, 0));
			Milestone aftertestMilestone2 = new Milestone("value1", new DateTime(2006, 4, 1, 15, 0, 0));

			// Added out of order. Sorted by time they are value1 at 10:00, 14:00 and 15:00, then
			// value3 at 18:00.
			myMilestoneCollection.Add(aftertestMilestone1);
			myMilestoneCollection.Add(eveningMilestone);
			myMilestoneCollection.Add(morningMilestone);
			myMilestoneCollection.Add(aftertestMilestone2);

			// The three neighbouring value1 milestones fold into the 10:00 one, leaving two
			// milestones. The next assert checks that the 10:00 instance survives.
			myMilestoneCollection.Merge();

			Assert.AreEqual(2, myMilestoneCollection.Count);
			Assert.AreEqual(morningMilestone, myMilestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 10, 0, 0)));

			Milestone midnightMilestone = new Milestone("value1", new DateTime(2006, 4, 1, 22, 0, 0));
			// value1 at 22:00 follows value3 at 18:00 rather than another value1, so Merge keeps
			// it and the count becomes three.
			myMilestoneCollection.Add(midnightMilestone);
			myMilestoneCollection.Merge();
			Assert.AreEqual(3, myMilestoneCollection.Count);
		}

		[Test()]
		public void TestMilestoneAfter() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			Milestone milestone1 = new Milestone("value1", currentDateTime);
			Milestone milestone2 = new Milestone("value2", currentDateTime.AddHours(2));
			milestoneCollection.Add(milestone1);
			milestoneCollection.Add(milestone2);

			// Returns the next later milestone held in the collection.
			Milestone receivedMilestone = milestoneCollection.MilestoneAfter(milestone1);
			Assert.AreEqual("value2", receivedMilestone.Value);
			Assert.AreEqual( currentDateTime.AddHours(2), receivedMilestone.OccurredAt);

			// The last milestone has no successor, so null is expected.
			receivedMilestone = milestoneCollection.MilestoneAfter(milestone2);
			Assert.IsNull(receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneAfter(null);
			Assert.IsNull(receivedMilestone);

			// A milestone that is not in the collection gives null, even though its time is later
			// than every member.
			receivedMilestone = milestoneCollection.MilestoneAfter(new Milestone("value3", currentDateTime.AddHours(4)));
			Assert.IsNull(receivedMilestone);
		}

		[Test()]
		public void TestMilestoneAt() 
		{
			DateTime currentDateTime = DateTime.Now; 

			MilestoneCollection milestoneCollection = new MilestoneCollection();
			Milestone morningMilestone1 = new Milestone("value1", new DateTime(2006, 4, 1, 10, 0, 0));
			Milestone aftertestMilestone1 = new Milestone("value2", new DateTime(2006, 4, 1, 14, 0, 0));
			Milestone eveningMilestone1 = new Milestone("value3", new DateTime(2006, 4, 1, 18, 0, 0));
			milestoneCollection.Add(aftertestMilestone1);
			milestoneCollection.Add(eveningMilestone1);
			milestoneCollection.Add(morningMilestone1);

			// An exact match on a milestone's time returns that milestone.
			Milestone receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 10, 0, 0));
			Assert.AreEqual(morningMilestone1, receivedMilestone);

			// 12:00 falls between 10:00 and 14:00, so the 10:00 milestone is the one in effect.
			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 12, 0, 0));
			Assert.AreEqual(morningMilestone1, receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 14, 0, 0));
			Assert.AreEqual(aftertestMilestone1, receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 17, 0, 0));
			Assert.AreEqual(aftertestMilestone1, receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 1, 18, 0, 0));
			Assert.AreEqual(eveningMilestone1, receivedMilestone);

			// A time past the last milestone, here a later day, still resolves to the last
			// milestone, 18:00.
			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 4, 2, 20, 0, 0));
			Assert.AreEqual(eveningMilestone1, receivedMilestone);

			// A time before the first milestone has nothing in effect and gives null.
			receivedMilestone = milestoneCollection.MilestoneAt(new DateTime(2006, 3, 19, 7, 0, 0));
			Assert.IsNull(receivedMilestone);
		}

		[Test()]
		public void TestMilestoneBefore() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			Milestone milestone1 = new Milestone("value1", currentDateTime);
			Milestone milestone2 = new Milestone("value2", currentDateTime.AddHours(2));
			milestoneCollection.Add(milestone1);
			milestoneCollection.Add(milestone2);

			// Mirrors MilestoneAfter: the previous milestone, or null for the first, for null, or
			// for a non-member.
			Milestone receivedMilestone = milestoneCollection.MilestoneBefore(milestone2);
			Assert.AreEqual(milestone1, receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneBefore(milestone1);
			Assert.IsNull(receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneBefore(null);
			Assert.IsNull(receivedMilestone);

			receivedMilestone = milestoneCollection.MilestoneBefore(new Milestone("value3", currentDateTime.AddHours(4)));
			Assert.IsNull(receivedMilestone);
		}

		[Test()]
		public void TestRemove() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			Milestone milestone1 = new Milestone("value1", currentDateTime);
			Milestone milestone2 = new Milestone("value2", currentDateTime.AddHours(2));
			milestoneCollection.Add(milestone1);
			milestoneCollection.Add(milestone2);

			// Removing the earlier milestone leaves the later one as both the only and the current
			// milestone.
			milestoneCollection.Remove(milestone1);
			Assert.AreEqual(1, milestoneCollection.Count);
			Assert.AreEqual(milestone2, milestoneCollection.CurrentMilestone);

			// Null and a non-member are expected to be ignored, leaving the count unchanged.
			milestoneCollection.Remove(null);
			Assert.AreEqual(1, milestoneCollection.Count);

			milestoneCollection.Remove(new Milestone("value3", currentDateTime.AddHours(4)));
			Assert.AreEqual(1, milestoneCollection.Count);
		}

		[Test()]
		public void TestRemoveAt() 
		{
			DateTime currentDateTime = DateTime.Now; 
			MilestoneCollection milestoneCollection;

			// ADD
			Milestone milestone1 = new Milestone("value1", currentDateTime);
			Milestone milestone2 = new Milestone("value2", currentDateTime.AddHours(2));
			Milestone milestone3 = new Milestone("value2", currentDateTime.AddHours(4));

			milestoneCollection = new MilestoneCollection();
			milestoneCollection.Add(milestone1);
			milestoneCollection.Add(milestone2);
			milestoneCollection.Add(milestone3);

			// Matches milestone2 exactly and removes it, leaving the milestones at hour 0 and hour
			// 4.
			milestoneCollection.RemoveAt(currentDateTime.AddHours(2));
			Assert.AreEqual(2, milestoneCollection.Count);

			// No milestone sits at hour 2 now, so the one in effect there, milestone1 at hour 0,
			// is removed. milestone3 is left as current.
			milestoneCollection.RemoveAt(currentDateTime.AddHours(2));
			Assert.AreEqual(1, milestoneCollection.Count);
			Assert.AreEqual(milestone3, milestoneCollection.CurrentMilestone);

			// Nothing is in effect two hours before the first milestone, so nothing is removed.
			milestoneCollection.RemoveAt(currentDateTime.AddHours(-2));
			Assert.AreEqual(1, milestoneCollection.Count);

			// Hour 10 lies past milestone3, which is in effect there and is removed, emptying the
			// collection.
			milestoneCollection.RemoveAt(currentDateTime.AddHours(10));
			Assert.AreEqual(0, milestoneCollection.Count);
		}
		
		[Test()]
		public void TestCompacting() 
		{
			DateTime currentDateTime = DateTime.Today; 
			MilestoneCollection milestoneCollection = new MilestoneCollection();

			// ADD
			Milestone milestone1 = new Milestone("value1", currentDateTime);
			Milestone milestone2 = new Milestone("value1", currentDateTime.AddHours(2));
			Milestone milestone3 = new Milestone("value1", currentDateTime.AddHours(3));
			Milestone milestone4 = new Milestone("value2", currentDateTime.AddHours(5));
			// Added out of time order: sorted, this is value1 at hours 0, 2, 3 and 4, then value2
			// at hours 5 and 6.
			Milestone milestone5 = new Milestone("value1", currentDateTime.AddHours(4));
			Milestone milestone6 = new Milestone("value2", currentDateTime.AddHours(6));
			milestoneCollection.Add(milestone1);
			milestoneCollection.Add(milestone2);
			milestoneCollection.Add(milestone3);
			milestoneCollection.Add(milestone4);
			milestoneCollection.Add(milestone5);
			milestoneCollection.Add(milestone6);

			// Each run of equal values collapses into its earliest milestone: the value1 run into
			// milestone1 and the value2 run into milestone4, so two remain.
			milestoneCollection.Compact();

			Assert.AreEqual(2, milestoneCollection.Count);
			// AreSame checks reference identity: each survivor must be the original earliest
			// instance, not a copy, and it must answer every time its run once covered.
			Assert.AreSame(milestone1, milestoneCollection.MilestoneAt(currentDateTime.AddHours(2)));
			Assert.AreSame(milestone1, milestoneCollection.MilestoneAt(currentDateTime.AddHours(3)));
			Assert.AreSame(milestone1, milestoneCollection.MilestoneAt(currentDateTime.AddHours(4)));
			Assert.AreSame(milestone4, milestoneCollection.MilestoneAt(currentDateTime.AddHours(5)));
			Assert.AreSame(milestone4, milestoneCollection.MilestoneAt(currentDateTime.AddHours(6)));
		}
		#endregion Test Methods
	}
}
