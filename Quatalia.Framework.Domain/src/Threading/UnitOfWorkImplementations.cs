using System;
using System.Threading;

namespace Quatalia.Framework.Domain.Threading
{
    /// <summary>
    /// An internal, serializable <see cref="IUnitOfWork"/> implementation
    /// that simply sleeps for a set number of milliseconds, defaulting to
    /// one hundred milliseconds.
    /// </summary>
    [Serializable]
    internal class TestWorker : IUnitOfWork
    {
        private int i_MillisecondsToSleep;

        public virtual void Start()
        {
            Thread.Sleep( MillisecondsToSleep );           
        }

        public int MillisecondsToSleep
        {
            get
            {
                return i_MillisecondsToSleep;
            }
            set
            {
                i_MillisecondsToSleep = value;
            }
        }

        public TestWorker()
            : this(100)
        {
        }

        public TestWorker( int milliSecondsToSleep )
        {
            // Negative durations are clamped to zero because Thread.Sleep rejects most negative
            // values, and -1 would block forever. The MillisecondsToSleep setter does not clamp.
            MillisecondsToSleep = milliSecondsToSleep > 0 ? milliSecondsToSleep : 0;
        }
    }

    /// <summary>
    /// An internal, serializable <see cref="TestWorker"/>-derived class that
    /// throws an exception after sleeping for a set number of milliseconds,
    /// deferring to the single-argument constructor, defaulting to one hundred
    /// milliseconds.
    /// </summary>
    [Serializable]
    internal class ExceptionThrowingWorker : TestWorker
    {
        public override void Start()
        {
            base.Start();

            // Throws only after the base sleep, so callers see the full delay before the failure.
            // The message is the runtime type name.
            throw new Exception( GetType().Name );
        }

        public ExceptionThrowingWorker() : base(100) {}
    }
}
