/*
 * Callbacks a worker pool monitor receives, one for each pool event, with the same names and
 * signatures as the worker pool delegates. They carry the unit of work, the queue size and the
 * elapsed or timeout span where these apply.
 */
using System;

namespace Quatalia.Framework.Domain.Threading
{
	/// <summary>
	/// Summary description for IWorkerPoolMonitor.
	/// </summary>
	public interface IWorkerPoolMonitor
	{
		void Aborted( IUnitOfWork work, long queueSize );
		void AllCompleted();
		void Completed( IUnitOfWork work, long queueSize, TimeSpan elapsedTime );
		void ErrorOccurred( Exception error, IUnitOfWork work, TimeSpan elapsedTime );
		void QueueLimitReached( int limit );
		void NoMoreWorkDetected();
		void PoolStarted();
		void Started( IUnitOfWork work, long queueSize );
		void Timeout( IUnitOfWork work, long queueSize, TimeSpan timeout );
		void Queued( IUnitOfWork work, long queueSize );
		void Requested( IUnitOfWork work );

	}
}
