/*
 * Collects worker pool statistics by implementing the IWorkerPoolMonitor callbacks. Each callback
 * increments one counter. Callbacks that carry a queue size also update the current, minimum and
 * maximum queue size; Completed also updates the execution time figures, and ErrorOccurred adds to
 * a separate exception time total. Times are stored as tick counts in long fields and exposed as
 * TimeSpan values. Locks are taken on the instance itself in both the callbacks and the setters;
 * C# locks are re-entrant, so these nested locks on one thread do not block.
 */
using System;
using System.Threading;

namespace Quatalia.Framework.Domain.Threading
{
	/// <summary>
	/// Summary description for WorkerPoolMonitor.
	/// </summary>
	[Serializable]
	public class WorkerPoolMonitor : IWorkerPoolMonitor
	{
		#region [ Fields ]
		private long i_NumberOfAbortedUnits;
		private long i_NumberOfPoolCompletions;
		private long i_NumberOfCompletedUnits;
		private long i_NumberOfExceptionEvents;
		private long i_NumberOfNoMoreWorkDetectedEvents;
		private long i_NumberOfPoolStarts;
		private long i_NumberOfQueuedUnits;
		private long i_NumberOfRequestedUnits;
		private long i_NumberOfStartedUnits;
		private long i_QueueSize;
		private long i_MinQueueSize;
		private long i_MaxQueueSize;
		private long i_AverageUnitExecutionTime;
		private long i_MinUnitExecutionTime;
		private long i_MaxUnitExecutionTime;
		private long i_TotalUnitExecutionTime;
		private long i_TotalExceptionTime;
		private long i_NumberOfQueueSizeLimitViolations;
		private long i_NumberOfTimedOutUnits;
		#endregion

		#region [ Methods ]

		/// <summary>
		/// Sets every counter and total back to zero, but sets both minimums to long.MaxValue so
		/// that the first value reported afterwards replaces them. The maximums start at zero for
		/// the mirror reason.
		/// </summary>
		public virtual void Reset()
		{
			// Held across all the assignments, so callbacks that lock this instance cannot
			// interleave with a partly finished reset.
			lock( this )
			{
				this.NumberOfAbortedUnits = 0;
				this.NumberOfPoolCompletions = 0;
				this.NumberOfCompletedUnits = 0;
				this.NumberOfExceptionEvents = 0;
				this.NumberOfNoMoreWorkDetectedEvents = 0;
				this.NumberOfPoolStarts = 0;
				this.NumberOfQueuedUnits = 0;
				this.NumberOfRequestedUnits = 0;
				this.NumberOfStartedUnits = 0;
				this.NumberOfTimedOutUnits = 0;
				this.QueueSize = 0;
				this.NumberOfQueueSizeLimitViolations = 0;
				// For example, after a reset, the first Queued call with size 3 sets both
				// MinQueueSize and MaxQueueSize to 3.
				this.MinQueueSize = long.MaxValue;
				this.MaxQueueSize = 0;
				this.primAverageUnitExecutionTime = 0;
				this.primMinUnitExecutionTime = long.MaxValue;
				this.primMaxUnitExecutionTime = 0;
				this.primTotalUnitExecutionTime = 0;
				this.primTotalExceptionTime = 0;
			}
		}

		/// <summary>
		/// An abort updates the count and the queue size only; no execution time is recorded.
		/// </summary>
		public virtual void Aborted( IUnitOfWork work, long queueSize )
		{
			lock( this )
			{
				NumberOfAbortedUnits++;
				UpdateQueueMetrics( queueSize );
			}
		}

		public virtual void AllCompleted()
		{
			NumberOfPoolCompletions++;
		}

		public virtual void Completed( IUnitOfWork work, long queueSize, TimeSpan elapsedTime )
		{
			lock( this )
			{
				// The count has to be incremented before UpdateTimeMeasurements, because the
				// average divides the tick total by this count. For units of 10 and 30 ticks, the
				// second call gives 40 / 2 = 20; in the other order it would divide by the old
				// count of 1.
				NumberOfCompletedUnits++;				
				UpdateQueueMetrics( queueSize );
				UpdateTimeMeasurements( elapsedTime );
			}	
		}

		public virtual void ErrorOccurred( Exception error, IUnitOfWork work, TimeSpan elapsedTime )
		{
			lock( this )
			{
				NumberOfExceptionEvents++;
				// Exception time only builds a running total; it has no minimum, maximum or
				// average, and it leaves the completed count unchanged.
				UpdateExceptionTimeMeasurememts( elapsedTime );
			}
		}

		public virtual void NoMoreWorkDetected()
		{
			NumberOfNoMoreWorkDetectedEvents++;
		}

		public virtual void PoolStarted()
		{
			NumberOfPoolStarts++;
		}

		public virtual void Queued( IUnitOfWork work, long queueSize )
		{
			lock( this )
			{
				NumberOfQueuedUnits++;
				UpdateQueueMetrics( queueSize );
			}
		}

		public virtual void QueueLimitReached( int limit )
		{
			NumberOfQueueSizeLimitViolations++;
		}

		public virtual void Requested( IUnitOfWork work )
		{
			NumberOfRequestedUnits++;
		}

		public virtual void Started( IUnitOfWork work, long queueSize )
		{
			lock( this )
			{
				NumberOfStartedUnits++;
				UpdateQueueMetrics( queueSize );
			}
		}

		public virtual void Timeout( IUnitOfWork work, long queueSize, TimeSpan timeout )
		{
			lock( this )
			{
				// The timeout span argument is not stored; only the queue size and the count are
				// recorded.
				UpdateQueueMetrics( queueSize );
				this.NumberOfTimedOutUnits++;
			}
		}
		#endregion

		#region [ Properties ]

		public virtual long NumberOfPoolStarts
		{
			get { return i_NumberOfPoolStarts; }
			protected set 
			{ 
				lock(this) { i_NumberOfPoolStarts = value; } 
			}
		}

		public virtual long NumberOfPoolCompletions
		{
			get { return i_NumberOfPoolCompletions; }
			protected set 
			{ 
				lock(this) { i_NumberOfPoolCompletions = value; } 
			}
		}

		public virtual long NumberOfQueuedUnits
		{
			get { return i_NumberOfQueuedUnits; }
			protected set 
			{ 
				lock(this) { i_NumberOfQueuedUnits = value; } 
			}
		}

		public virtual long NumberOfRequestedUnits
		{
			get { return i_NumberOfRequestedUnits; }
			protected set 
			{ 
				lock(this) { i_NumberOfRequestedUnits = value; } 
			}
		}

		public virtual long NumberOfStartedUnits
		{
			get { return i_NumberOfStartedUnits; }
			protected set 
			{ 
				lock(this) { i_NumberOfStartedUnits = value; } 
			}
		}

		public virtual long NumberOfCompletedUnits
		{
			get { return i_NumberOfCompletedUnits; }
			protected set 
			{ 
				lock(this) { i_NumberOfCompletedUnits = value; } 
			}
		}

		public virtual long NumberOfExceptionEvents
		{
			get { return i_NumberOfExceptionEvents; }
			protected set 
			{ 
				lock(this) { i_NumberOfExceptionEvents = value; } 
			}
		}

		public virtual long NumberOfAbortedUnits
		{
			get { return i_NumberOfAbortedUnits; }
			protected set 
			{ 
				lock(this) { i_NumberOfAbortedUnits = value; } 
			}
		}

		public virtual long NumberOfNoMoreWorkDetectedEvents
		{
			get { return i_NumberOfNoMoreWorkDetectedEvents; }
			protected set 
			{ 
				lock(this) { i_NumberOfNoMoreWorkDetectedEvents = value; } 
			}
		}

		public virtual long NumberOfTimedOutUnits
		{
			get { return i_NumberOfTimedOutUnits; }
			// Unlike most of the counter setters, this one is private, so subclasses can read the
			// value but cannot assign it.
			private set 
			{ 
				lock(this) { i_NumberOfTimedOutUnits = value; } 
			}
		}

		public virtual long QueueSize
		{
			get { return i_QueueSize; }
			protected set 
			{ 
				lock(this) { i_QueueSize = value; } 
			}
		}

		public virtual long MinQueueSize
		{
			get { return i_MinQueueSize; }
			protected set 
			{ 
				lock(this) { i_MinQueueSize = value; } 
			}
		}

		public virtual long MaxQueueSize
		{
			get { return i_MaxQueueSize; }
			protected set 
			{ 
				lock(this) { i_MaxQueueSize = value; } 
			}
		}

		public virtual TimeSpan AverageUnitExecutionTime
		{
			// TimeSpan(long) treats the stored value as ticks of 100 nanoseconds.
			get { return new TimeSpan(primAverageUnitExecutionTime); }
		}
		public virtual TimeSpan TotalUnitExecutionTime
		{
			get { return new TimeSpan(primTotalUnitExecutionTime); }
		}
		public virtual TimeSpan MinUnitExecutionTime
		{
			get { return new TimeSpan(primMinUnitExecutionTime); }
		}
		public virtual TimeSpan MaxUnitExecutionTime
		{
			get { return new TimeSpan(primMaxUnitExecutionTime); }
		}
		public virtual TimeSpan TotalExceptionTime
		{
			get { return new TimeSpan(primTotalExceptionTime); }
		}

		public long NumberOfQueueSizeLimitViolations
		{
			get { return i_NumberOfQueueSizeLimitViolations; }
			private set 
			{ 
				lock(this) { i_NumberOfQueueSizeLimitViolations = value; } 
			}
		}
		
		#endregion

		#region [ Methods ]
		/// <summary>
		/// Runs inside the lock its callers hold. The two checks are independent, so the first
		/// value after a reset sets both the minimum and the maximum. For sizes 5, 2 and 7:
		/// QueueSize ends at 7, MinQueueSize at 2 and MaxQueueSize at 7.
		/// </summary>
		private void UpdateQueueMetrics( long queueSize )
		{
			QueueSize = queueSize;

			if( queueSize > MaxQueueSize )
			{
				MaxQueueSize = queueSize;
			}

			if( queueSize < MinQueueSize )
			{
				MinQueueSize = queueSize;
			}
		}

		private void UpdateTimeMeasurements( TimeSpan elapsedTime )
		{
			long elapsedTimeTicks = elapsedTime.Ticks;

			if( elapsedTimeTicks > primMaxUnitExecutionTime )
			{
				primMaxUnitExecutionTime = elapsedTimeTicks;
			}

			if( elapsedTimeTicks < primMinUnitExecutionTime )
			{
				primMinUnitExecutionTime = elapsedTimeTicks;
			}

			primTotalUnitExecutionTime+= elapsedTimeTicks;

			// Dividing as decimal keeps the fraction, and Convert.ToInt64 then rounds to the
			// nearest value, with ties going to the even one. A total of 5 ticks over 2 units
			// gives 2.5, which becomes 2. The guard leaves the average at 0 if no unit has
			// completed.
			decimal avg = new decimal(0);
			if( NumberOfCompletedUnits > 0 )
			{
				avg = (decimal)primTotalUnitExecutionTime / (decimal)NumberOfCompletedUnits;
			}

			primAverageUnitExecutionTime = Convert.ToInt64( avg );
		}

		private void UpdateExceptionTimeMeasurememts( TimeSpan elapsedTime )
		{
			// A plain running sum; ErrorOccurred calls it under its lock.
			primTotalExceptionTime+= elapsedTime.Ticks;
		}
		#endregion

		#region [ Properties ]

		/// <summary>
		/// Raw tick storage behind the public TimeSpan getters. It is protected and virtual so a
		/// subclass can replace it, and its setter locks like the counter setters.
		/// </summary>
		protected virtual long primAverageUnitExecutionTime
		{
			get { return i_AverageUnitExecutionTime; }
			set 
			{ 
				lock(this) { i_AverageUnitExecutionTime = value; } 
			}
		}

		protected virtual long primMinUnitExecutionTime
		{
			get { return i_MinUnitExecutionTime; }
			set 
			{ 
				lock(this) { i_MinUnitExecutionTime = value; } 
			}
		}

		protected virtual long primMaxUnitExecutionTime
		{
			get { return i_MaxUnitExecutionTime; }
			set 
			{ 
				lock(this) { i_MaxUnitExecutionTime = value; } 
			}
		}

		protected virtual long primTotalUnitExecutionTime
		{
			get { return i_TotalUnitExecutionTime; }
			set 
			{ 
				lock(this) { i_TotalUnitExecutionTime = value; } 
			}
		}

		protected virtual long primTotalExceptionTime
		{
			get { return i_TotalExceptionTime; }
			set 
			{ 
				lock(this) { i_TotalExceptionTime = value; } 
			}
		}
		#endregion

		#region [ Constructors/Destructors ]

		public WorkerPoolMonitor()
		{
			// Without Reset the minimums would keep the default of 0, and a non-negative queue
			// size or duration could never lower them.
			this.Reset();
		}
		#endregion
	}
}
