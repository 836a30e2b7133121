using System;

namespace Quatalia.Framework.Domain.Threading
{
	#region Worker Pool-specific Delegates
	
	/// <summary>
	/// These delegate signatures match the IWorkerPoolMonitor methods one for one, so a monitor's
	/// methods can be bound directly as pool callbacks.
	/// </summary>
	public delegate void Requested( IUnitOfWork work );

	public delegate void Queued( IUnitOfWork work, long queueSize );

	public delegate void Started( IUnitOfWork work, long queueSize );

	/// <summary>
	/// The CompletedDeleagte represents the callback mechanism to be
	/// used by clients of the Pool to receive notice when a unit of 
	/// work has completed.
	/// </summary>
	public delegate void Completed( IUnitOfWork work, long queueSize, TimeSpan elapsedTime );

	/// <summary>
	/// The QueueLimitReachedDelegate represents the callback mechanism in use if the WorkerPool has been configured
	/// with a finite limit on the number of items allowed to be placed on the work queue.
	/// </summary>
	public delegate void QueueLimitReached( int limit );

	/// <summary>
	/// elapsedTime is the time spent on the unit before the error.
	/// </summary>
	public delegate void ErrorOccurred( Exception error, IUnitOfWork work, TimeSpan elapsedTime );

	public delegate void Aborted( IUnitOfWork work, long queueSize );

	/// <summary>
	/// The NoMoreWorkDetectedDelegate represents the callback mechanism in use if the WorkerPool has been configured specifically so that it does not terminate when no more units of work exist.
	/// </summary>
	public delegate void NoMoreWorkDetected();

	public delegate void PoolStarted();

	public delegate void AllCompleted();

	/// <summary>
	/// timeout is the allowed duration that the unit exceeded.
	/// </summary>
	public delegate void Timeout( IUnitOfWork work, long queueSize, TimeSpan timeout );

	#endregion
}
