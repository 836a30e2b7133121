/*
 * NUnit tests that pin down how TemporalCollection behaves as a collection of TemporalProperty
 * values, each tied to a DateRange. Each test fills a collection with values on ranges built
 * relative to DateTime.Now, then checks one kind of behaviour. These cover lookup by instant
 * (PropertyAt, PropertyValueAt), moving to the following range (PropertyAfter) and the latest
 * value (CurrentTemporalProperty, PropertyValue). They also cover the editing operations Remove,
 * Split, Join, Clone, Assign and Clear. SetUp gives every test a fresh Collection and TearDown
 * drops it, so no state carries from one test to the next, while some tests build their own local
 * collection instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using Quatalia.Framework.Domain.Time;

namespace Quatalia.Framework.Domain.Collections
{
	[TestFixture]
	public class TemporalCollectionTests
	{
		private TemporalCollection i_Collection;

		private TemporalCollection Collection
		{
			get { return i_Collection; }
			set { i_Collection = value; }
		}

		/// <summary>
		/// Runs before each test, so every test that uses Collection starts with an empty one.
		/// </summary>
		[SetUp]
		public void SetUp()
		{
			Collection = new TemporalCollection();
		}

		[TearDown]
		public void TearDown()
		{
			Collection = null;
		}

		/// <summary>
		/// Checks that enumerating the collection yields its TemporalProperty items: every item the
		/// foreach returns is re-added to a second collection, and all three must arrive.
		/// </summary>
		[Test]
		public void TestIterateTemporalCollection()
		{
			TemporalCollection sourceCollection = new TemporalCollection();
			DateRange firstRange = new DateRange(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-3));
			DateRange secondRange = new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1));
			DateRange thirdRange = new DateRange(DateTime.Now.AddHours(-12), DateTime.Now);
			TemporalProperty firstProperty = new TemporalProperty("FirstObject", firstRange);
			TemporalProperty secondProperty = new TemporalProperty("SecondObject", secondRange);
			TemporalProperty thirdProperty = new TemporalProperty("ThirdObject", thirdRange);
			sourceCollection.Add(firstProperty);
			sourceCollection.Add(secondProperty);
			sourceCollection.Add(thirdProperty);
			TemporalCollection examinedCollection = new TemporalCollection();

			// The foreach casts each enumerated item to TemporalProperty, so an item of any other
			// type would throw InvalidCastException here.
			foreach (TemporalProperty temporalProperty in sourceCollection)
			{
				examinedCollection.Add(temporalProperty);
			}

			Assert.AreEqual(3, examinedCollection.Count);
		}

		/// <summary>
		/// Adds values with Add(value, range), then expects each one to be found again at the start
		/// of its range with its value and effectivity unchanged.
		/// </summary>
		[Test]
		public void TestAddObjects()
		{
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)), new DateRange(DateTime.Now.AddDays(-1), DateTime.Now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			Assert.AreEqual(items.Length, Collection.Count, "Wrong values count in the temporal collection");
			TemporalProperty property = null;
			for (int i = 0; i < items.Length; i++)
			{
				property = Collection.PropertyAt(ranges[i].StartDate);
				Assert.IsNotNull(property, "Added property not found for range " + ranges[i].ToString());
				Assert.AreEqual(items[i], property.Value, "Added property value incorrect for range " + ranges[i].ToString());
				Assert.AreEqual(ranges[i], property.Effectivity, "Added property effectivity incorrect for range " + ranges[i].ToString());
			}
		}

		[Test]
		public void TestPropertyAt()
		{
			DateTime now = DateTime.Now;
			object[] items = new object[] { "FirstObject", "SecondObject" };
			// The first range starts one millisecond after now minus two days, so the probe at
			// exactly now minus two days falls before every range.
			DateRange[] ranges = new DateRange[] { new DateRange(now.AddDays(-2).AddMilliseconds(1), now.AddDays(-1)), new DateRange(now.AddDays(-1), now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			TemporalProperty retrievedProperty = null;
			// Traced expectations: now-2d is before the first range, giving null; now-2d+1ms is
			// the first start, giving FirstObject; now-1d is both the first end and the second
			// start and must give SecondObject, so a range's end does not belong to it; now-1d+1ms
			// lies inside the second; now is the second end and gives null.
			DateTime[] times = new DateTime[] { now.AddDays(-2), now.AddDays(-2).AddMilliseconds(1), now.AddDays(-1), now.AddDays(-1).AddMilliseconds(1), now };
			object[] expectedValues = new object[] { null, items[0], items[1], items[1], null };
			for (int i = 0; i < times.Length; i++)
			{
				retrievedProperty = Collection.PropertyAt(times[i]);
				if (expectedValues[i] == null)
					Assert.IsNull(retrievedProperty, "No value should be retrieved for time " + times[i] + " index# " + i);
				else
				{
					Assert.IsNotNull(retrievedProperty, "Value should be retrieved for time " + times[i] + " index# " + i);
					Assert.AreEqual(expectedValues[i], retrievedProperty.Value, "Wrong value retrieved for time " + times[i] + " index# " + i);
				}
			}
		}

		[Test]
		public void TestPropertyValueAt()
		{
			DateTime now = DateTime.Now;
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(now.AddDays(-2), now.AddDays(-1)), new DateRange(now.AddDays(-1), now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			// Probes for PropertyValueAt: one millisecond before the first start gives null, each
			// start gives its own value, a point just inside the second range gives SecondObject,
			// and the second range's end is expected to give SecondObject as well.
			DateTime[] times = new DateTime[] { ranges[0].StartDate.AddMilliseconds(-1), ranges[0].StartDate, ranges[1].StartDate, ranges[1].StartDate.AddMilliseconds(1), ranges[1].EndDate };
			object[] expectedValues = new object[] { null, items[0], items[1], items[1], items[1] };
			
			for (int i = 0; i < times.Length; i++)
			{
				Assert.AreEqual(expectedValues[i], Collection.PropertyValueAt(times[i]), "Wrong value retrieved for time " + times[i] + " index# " + i);
			}
		}

		/// <summary>
		/// PropertyAfter takes a range and must return the same TemporalProperty instance whose
		/// range comes next, even across gaps (between -3 and -2 days, between -1 day and -12
		/// hours), and null after the last range.
		/// </summary>
		[Test]
		public void TestPropertyAfter()
		{
			TemporalProperty firstProperty = new TemporalProperty("FirstObject", new DateRange(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-3)));
			TemporalProperty secondProperty = new TemporalProperty("SecondObject", new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));
			TemporalProperty thirdProperty = new TemporalProperty("ThirdObject", new DateRange(DateTime.Now.AddHours(-12), DateTime.Now));

			Collection.Add(firstProperty);
			Collection.Add(secondProperty);
			Collection.Add(thirdProperty);

			TemporalProperty retrievedProperty = Collection.PropertyAfter(firstProperty.Effectivity);
			Assert.AreSame(secondProperty, retrievedProperty);

			TemporalProperty nextProperty = Collection.PropertyAfter(secondProperty.Effectivity);
			Assert.AreSame(thirdProperty, nextProperty);

			TemporalProperty lastProperty = Collection.PropertyAfter(thirdProperty.Effectivity);
			Assert.IsNull(lastProperty);
		}

		/// <summary>
		/// Uses the same three properties as the previous test, but checks the string form of each
		/// returned property's Value rather than the reference.
		/// </summary>
		[Test]
		public void TestPropertyValueAfter()
		{
			TemporalProperty firstProperty = new TemporalProperty("FirstObject", new DateRange(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-3)));
			TemporalProperty secondProperty = new TemporalProperty("SecondObject", new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));
			TemporalProperty thirdProperty = new TemporalProperty("ThirdObject", new DateRange(DateTime.Now.AddHours(-12), DateTime.Now));

			Collection.Add(firstProperty);
			Collection.Add(secondProperty);
			Collection.Add(thirdProperty);

			TemporalProperty retrievedProperty = Collection.PropertyAfter(firstProperty.Effectivity);
			Assert.AreEqual("SecondObject", retrievedProperty.Value.ToString());

			TemporalProperty nextProperty = Collection.PropertyAfter(secondProperty.Effectivity);
			Assert.AreEqual("ThirdObject", nextProperty.Value.ToString());

			TemporalProperty lastProperty = Collection.PropertyAfter(thirdProperty.Effectivity);
			Assert.IsNull(lastProperty);
		}

		/// <summary>
		/// Removal is keyed by the DateRange alone: afterwards a lookup at the removed range's
		/// start gives null while the other entry stays.
		/// </summary>
		[Test]
		public void TestRemove()
		{
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)), new DateRange(DateTime.Now.AddDays(-1), DateTime.Now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);
			TemporalProperty property = null;
			for (int i = 0; i < items.Length; i++)
			{
				property = Collection.PropertyAt(ranges[i].StartDate);
				Assert.IsNotNull(property, "Added property not found for range " + ranges[i].ToString());
				Assert.AreEqual(items[i], property.Value, "Added property value incorrect for range " + ranges[i].ToString());
				Assert.AreEqual(ranges[i], property.Effectivity, "Added property effectivity incorrect for range " + ranges[i].ToString());
			}

			Collection.Remove(ranges[1]);
			Assert.IsNull(Collection.PropertyAt(ranges[1].StartDate), "Property has not been removed");
			property = Collection.PropertyAt(ranges[0].StartDate);
			Assert.IsNotNull(property, "Remaining property can not be located");
			Assert.AreEqual(items[0], property.Value, "Wrong property has been removed");

			// Removing a range that is no longer present must not throw and must leave the
			// remaining entry in place.
			Collection.Remove(ranges[1]);
			Assert.IsNotNull(Collection.PropertyAt(ranges[0].StartDate), "Wrong property has been removed on the repeat removal");
		}

		[Test]
		public void TestClone()
		{
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)), new DateRange(DateTime.Now.AddDays(-1), DateTime.Now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			// Clone returns object, so the result is cast with as; every value and range must then
			// be found in the copy.
			TemporalCollection clonedCollection = Collection.Clone() as TemporalCollection;
			TemporalProperty property = null;
			for (int i = 0; i < items.Length; i++)
			{
				property = clonedCollection.PropertyAt(ranges[i].StartDate);
				Assert.IsNotNull(property, "Cloned collection: Added property not found for range " + ranges[i].ToString());
				Assert.AreEqual(items[i], property.Value, "Cloned collection: Added property value incorrect for range " + ranges[i].ToString());
				Assert.AreEqual(ranges[i], property.Effectivity, "Cloned collection: Added property effectivity incorrect for range " + ranges[i].ToString());
			}
		}

		[Test]
		public void TestAssign()
		{
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)), new DateRange(DateTime.Now.AddDays(-1), DateTime.Now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			TemporalCollection assignedCollection = new TemporalCollection();
			// Assign fills an existing empty collection from another one; the same lookups as for
			// Clone must succeed on the target.
			assignedCollection.Assign(Collection);
			TemporalProperty property = null;
			for (int i = 0; i < items.Length; i++)
			{
				property = assignedCollection.PropertyAt(ranges[i].StartDate);
				Assert.IsNotNull(property, "Cloned collection: Added property not found for range " + ranges[i].ToString());
				Assert.AreEqual(items[i], property.Value, "Cloned collection: Added property value incorrect for range " + ranges[i].ToString());
				Assert.AreEqual(ranges[i], property.Effectivity, "Cloned collection: Added property effectivity incorrect for range " + ranges[i].ToString());
			}
		}

		[Test]
		public void TestCurrentProperty()
		{
			// On an empty collection both the current property and its value are null.
			Assert.IsNull(Collection.CurrentTemporalProperty, "Wrong CurrentTemporalProperty returned for empty collection");
			Assert.IsNull(Collection.PropertyValue, "Wrong PropertyValue returned for empty collection");
			
			object[] items = new object[] { "FirstObject", "SecondObject" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)), new DateRange(DateTime.Now.AddDays(-1), DateTime.Now) };
			
			for (int i = 0; i < items.Length; i++)
				Collection.Add(items[i], ranges[i]);

			// Both ranges end no later than the moment of this query, yet the latest one,
			// SecondObject, must still be the current property, and PropertyValue must equal its
			// Value.
			TemporalProperty currentProperty = Collection.CurrentTemporalProperty;
			object currentValue = Collection.PropertyValue;
			Assert.AreEqual(items[1], currentProperty.Value, "Wrong CurrentTemporalProperty returned");
			Assert.AreEqual(currentProperty.Value, currentValue, "CurrentTemporalProperty.Value differs from PropertyValue");
		}

		[Test]
		public void TestSortingObjects()
		{
			// Values are added out of time order, and latestValues lists what PropertyValue must
			// report after each add, the value on the latest range so far: "1" (-5 to -4 days),
			// still "1" after the older "0", then "3" (-3 to -2), still "3" after the older "2",
			// then "4".
			object[] items = new object[] { "1", "0", "3", "2", "4" };
			object[] latestValues = new object[] { "1", "1", "3", "3", "4" };
			DateRange[] ranges = new DateRange[] { new DateRange(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-4)), new DateRange(DateTime.Now.AddDays(-6), DateTime.Now.AddDays(-5)), new DateRange(DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2)), new DateRange(DateTime.Now.AddDays(-4), DateTime.Now.AddDays(-3)), new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)) };
			
			for (int i = 0; i < items.Length; i++)
			{
				Collection.Add(items[i], ranges[i]);
				Assert.AreEqual(latestValues[i], Collection.PropertyValue, "Wrong latest value in index# " + i);
			}
		}

		[Test]
		public void TestSplit()
		{
			TemporalProperty firstProperty = new TemporalProperty("FirstObject", new DateRange(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-3)));
			TemporalProperty secondProperty = new TemporalProperty("SecondObject", new DateRange(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));
			TemporalProperty thirdProperty = new TemporalProperty("ThirdObject", new DateRange(DateTime.Now.AddHours(-12), DateTime.Now));

			Collection.Add(firstProperty);
			Collection.Add(secondProperty);
			Collection.Add(thirdProperty);
			// The split point at -4 days falls inside FirstObject's range of -5 to -3 days. Split
			// must return true, raise the count from 3 to 4 and make the new value the one found
			// at that point.
			bool wasSplit = Collection.Split(DateTime.Now.AddDays(-4), "FirstAndAHalfObject");
			Assert.IsTrue(wasSplit);
			Assert.AreEqual(4, Collection.Count);
			Assert.AreEqual("FirstAndAHalfObject", Collection.PropertyValueAt(DateTime.Now.AddDays(-4)));
		}

		[Test]
		public void TestJoin()
		{
			DateTime now = DateTime.Now;
			TemporalProperty firstProperty = new TemporalProperty("Observation", new DateRange(now.AddDays(-5), now.AddDays(-3)));
			TemporalProperty secondProperty = new TemporalProperty("Inpatient", new DateRange(now.AddDays(-3), now.AddDays(-1)));
			TemporalProperty thirdProperty = new TemporalProperty("Inpatient", new DateRange(now.AddDays(-1), now));
			// The second and third properties carry the same value on ranges that meet at now
			// minus one day. Joining them must leave one Inpatient property from -3 days to now,
			// so the count drops from 3 to 2 and that property becomes the current one.
			ArrayList otherCollection = new ArrayList();
			otherCollection.Add(secondProperty);
			otherCollection.Add(thirdProperty);

			TemporalCollection collection = new TemporalCollection();
			collection.Add(firstProperty);
			collection.Add(secondProperty);
			collection.Add(thirdProperty);

			collection.Join(otherCollection);

			TemporalProperty theProperty = collection.CurrentTemporalProperty;
			Assert.AreEqual(2, collection.Count);
			Assert.AreEqual("Inpatient", theProperty.Value.ToString());
			Assert.AreEqual(now.AddDays(-3), theProperty.Effectivity.StartDate);
			Assert.AreEqual(now, theProperty.Effectivity.EndDate);
		}

		[Test]
		public void TestClearing()
		{
			TemporalCollection collection = new TemporalCollection();
			// A range from today to DateTime.MaxValue is open-ended; Clear must still empty the
			// collection.
			collection.Add(new object(), new DateRange(DateTime.Today, DateTime.MaxValue));
			
			Assert.AreEqual(1, collection.Count);
			collection.Clear();

			Assert.AreEqual(0, collection.Count);
		}
	}
}
