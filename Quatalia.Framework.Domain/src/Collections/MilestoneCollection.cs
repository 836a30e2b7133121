/*
 * Keeps Milestone objects in a SortedList ordered by the comparer given at construction,
 * MilestoneComparer by default. The neighbour lookups work from the list's index of a key, and
 * MilestoneAt, Merge and RemoveAt build on them, so all of them follow that order. Compact and
 * Merge remove entries while walking the list: Compact walks a clone, and Merge reads the
 * successor again after every change.
 */
namespace Quatalia.Framework.Domain.Collections
{
    using System;
    using System.Collections;

    [Serializable]
    public class MilestoneCollection : ICloneable, ICollection
    {
        #region Fields

        /// <summary>
        /// Each entry uses the same Milestone as key and value, so a lookup by key returns the
        /// stored instance.
        /// </summary>
        private SortedList i_Milestones;

        #endregion

        #region Methods

        public virtual Milestone Add(object value, DateTime occurredAt)
        {
            Milestone milestone = new Milestone(value, occurredAt);
            
            Add(milestone);

            return milestone;
        }

        public virtual Milestone Add(Milestone milestone)
        {
            // SortedList.Add throws ArgumentException when the comparer finds an equal key already
            // present, so two milestones it ranks equal cannot coexist.
            Milestones.Add(milestone, milestone);

            return milestone;
        }

        public void Clear()
        {
            Milestones.Clear();
        }

        public virtual object Clone()
        {
            // This is a shallow copy: the new list holds the same Milestone objects and keeps the
            // same comparer.
            return new MilestoneCollection((SortedList) Milestones.Clone());
        }

        public void Compact()
        {
            // Walking a clone lets Remove change the real list without breaking the enumerator.
            MilestoneCollection clonedCollection = Clone() as MilestoneCollection;
            Milestone last = null;

            foreach (Milestone milestone in clonedCollection)
            {
                // Keeps the first milestone of each run of equal Values and drops the rest; for
                // Values A, A, B, A only the second A goes, because the last A follows a B.
                if (last==null || !last.Value.Equals(milestone.Value))
                {
                    last = milestone;
                }
                else
                {
                    Remove(milestone);
                }
            }
        }

        public void CopyTo(Array array, int index)
        {
            Milestones.Values.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return Milestones.Values.GetEnumerator();
        }

        public virtual void Merge()
        {
            if (Milestones.Count > 0)
            {
                Milestone first = (Milestone) Milestones.GetByIndex(0), second = MilestoneAfter(first);
                while (first != null)
                {
                    // A null result means the pair is not combined. Otherwise both are removed,
                    // and the merged milestone is added back and becomes first, so one milestone
                    // can absorb several successors in turn.
                    Milestone merged = first.MergeWith(second);
                    if (merged != null)
                    {
                        Remove(first); Remove(second);
                        first = Add(merged);
                    }
                    else
                    {
                        first = second;
                    }
                    // The loop ends once first is null, after it has stepped past the last
                    // milestone.
                    second = MilestoneAfter(first);
                }
            }
        }

        public virtual Milestone MilestoneAfter(Milestone milestone)
        {
            Milestone result = null;
            if (milestone != null)
            {
                // IndexOfKey gives -1 for an absent milestone, which makes next 0; the next > 0
                // check then rejects it instead of returning the first entry.
                int next = Milestones.IndexOfKey(milestone) + 1;
                if (next > 0 && next < Milestones.Count)
                {
                    result = (Milestone) Milestones.GetByIndex(next);
                }
            }
            return result;
        }

        public virtual Milestone MilestoneAt(DateTime time)
        {
            Milestone milestone = null;
            foreach (Milestone current in Milestones.Keys)
            {
                Milestone next = MilestoneAfter(current);
                // Finds the first milestone in list order that occurred at or before time and
                // whose successor occurred after it or does not exist. For milestones ordered
                // 9:00, 12:00, a time of 10:00 gives the 9:00 one, 13:00 gives 12:00 and 8:00
                // gives null.
                if (current.OccurredAt <= time && (next == null || next.OccurredAt > time))
                {
                    return (Milestone) Milestones[current];
                }
            }
            return milestone;
        }

        public virtual Milestone MilestoneBefore(Milestone milestone)
        {
            Milestone result = null;
            if (milestone != null)
            {
                // An absent milestone gives -2 and the first one gives -1, and both yield null.
                int previous = Milestones.IndexOfKey(milestone) - 1;
                if (previous >= 0)
                {
                    result = (Milestone) Milestones.GetByIndex(previous);
                }
            }
            return result;
        }

        public Milestone Remove(Milestone milestone)
        {
            if (milestone != null)
            {
                // SortedList.Remove ignores keys it does not hold.
                Milestones.Remove(milestone);
            }
            return milestone;
        }

        public virtual void RemoveAt(DateTime time)
        {
            Milestone milestone = MilestoneAt(time);
            if (milestone != null)
            {
                Remove(milestone);
            }
        }

        #endregion

        #region CTors

        public MilestoneCollection() : this(new MilestoneComparer())
        {
        }

        public MilestoneCollection(IComparer comparer) : this(new SortedList(comparer))
        {
        }

        protected MilestoneCollection(SortedList milestones)
        {
            Milestones = milestones;
        }

        #endregion

        #region Properties

        public int Count
        {
            get
            {
                return Milestones.Count;
            }
        }

        public Milestone CurrentMilestone
        {
            get
            {
                Milestone milestone = null;

                if (Count > 0)
                {
                    // This is the last entry in sort order, or null when the collection is empty.
                    milestone = (Milestone) Milestones.GetByIndex(Count - 1);
                }
                return milestone;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return Milestones.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return Milestones.SyncRoot;
            }
        }

        protected SortedList Milestones
        {
            get
            {
                return i_Milestones;
            }
            set
            {
                i_Milestones = value;
            }
        }
        #endregion
    }
}
