/*
 * Exercises WorkerPool with NUnit tests that feed it units of work in one of two ways: by calling
 * Enqueue, or through a pull delegate that reads from a local list. The tests then start the pool
 * either with Run, after which the asserts expect every unit to be settled, or with RunAsService,
 * which returns while the work carries on. SetUp gives each test two fresh WorkerPoolMonitor
 * instances and an empty local list whose read index is zero. Service tests poll a monitor until a
 * completion count is reached, inside a ten-second limit, and then call StopService. Timings are
 * checked against a percentage tolerance rather than for exact equality.
 */
using NUnit.Framework;
using Quatalia.Framework.Domain.Threading.Exceptions;
using System;
using System.Threading;
using System.Collections.Generic;

namespace Quatalia.Framework.Domain.Threading
{
    /// <summary>
    /// NUnit calls SetUp before every test and TearDown after it. The monitors and the local work
    /// list are instance state, so they must be rebuilt per test, or counts and leftover units from
    /// one test would leak into the next.
    /// </summary>
    [TestFixture]
    public class WorkerPoolTests
    {
        #region Constants
        /// <summary>
        /// Format string used by AssertRoughRange. Placeholder 0 is the value name, 1 the expected
        /// value, 2 the percentage, 3 and 4 the computed low and high bounds, and 5 the measured
        /// value.
        /// </summary>
        private const string MSG_OUT_OUF_RANGE = "Expected {0} to be around {1} with {2}% error. Calculated boundaries: [{3}, {4}]. Actual Value: {5}";
        /// <summary>
        /// Tolerance in percent passed to every AssertRoughRange call. A value of 50 means an
        /// expected 200 ms accepts anything from 100 to 300 ms inclusive.
        /// </summary>
        private const double EXPECTED_PRECISION = 50;
        /// <summary>
        /// Wall-clock limit in seconds for the polling loops of the service tests. It is compared
        /// against TotalSeconds of the time elapsed since RunAsService was called, and passing it
        /// fails the test.
        /// </summary>
        private const double TEST_TIMEOUT = 10.0;
        private const double TEST_MAX_EXECUTION_TIME = 300.0;
        /// <summary>
        /// Number of units the ignored performance tests enqueue. It is a double, so the int loop
        /// counter is compared against it as a double, and the progress percentage is computed in
        /// floating point.
        /// </summary>
        private const double TEST_LARGE_NUMBER_OF_TASKS = 50000.0;
        #endregion

        #region Instance Data
        /// <summary>
        /// Monitor registered on the pool in most tests; every count and timing assertion reads
        /// from it. It is replaced with a new instance in SetUp, so its counters start from
        /// whatever a fresh WorkerPoolMonitor holds.
        /// </summary>
        private WorkerPoolMonitor i_FirstMonitor;
        /// <summary>
        /// Second monitor, used only by TestRegisteringMonitors and TestRegisteringListeners to
        /// show that notifications reach several subscribers independently.
        /// </summary>
        private WorkerPoolMonitor i_SecondMonitor;
        /// <summary>
        /// Backing list for the driver tests. Tests fill it before starting the pool, and
        /// GetMoreWorkFromLocalPool hands its items out in insertion order without removing them.
        /// </summary>
        private List<IUnitOfWork> i_LocalWorkPool;
        /// <summary>
        /// Position of the next item GetMoreWorkFromLocalPool will return. It only grows during a
        /// test and is set back to zero by ResetLocalWorkPool.
        /// </summary>
        private int i_LocalWorkPoolIndex;
        #endregion

        #region Setup and Teardown
        /// <summary>
        /// Runs before each test: creates both monitors and resets the local work list, so every
        /// test starts with zero counts and no pending driver work.
        /// </summary>
        [SetUp]
        public void SetUpThreadPoolTests()
        {
            FirstMonitor = new WorkerPoolMonitor();
            SecondMonitor = new WorkerPoolMonitor();
            ResetLocalWorkPool();
        }

        /// <summary>
        /// Drops the monitor references after each test. SetUp replaces them anyway; the local list
        /// is not cleared here but at the next SetUp.
        /// </summary>
        [TearDown]
        public void TearDownThreadPoolTests()
        {
            FirstMonitor = null;
            SecondMonitor = null;
        }
        #endregion

        #region Unit Tests
        [Test]
        public void TestAborting()
        {
            // Run is called before Abort here, and the other Run tests assert full completion
            // straight after Run. So by the time Abort is called, all three units are expected to
            // be finished already.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));

            workerPool.Run();
            workerPool.Abort();

            // Abort after a finished Run is still expected to leave IsAborted set. Because nothing
            // was in flight, the monitor is expected to record zero aborted units and the pool to
            // report no workers.
            Assert.IsTrue(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
        }

        [Test]
        public void TestAbortingBeforeRunning()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));

            // Abort is issued before anything runs. The asserts below expect the following Run to
            // clear that aborted state and process all three units, giving ProcessedCount 3 and
            // IsAborted false.
            workerPool.Abort();
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(3, workerPool.ProcessedCount, "ProcessedCount");
        }

        [Test]
        public void TestAbortingWhenRunningAsService()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(100));

            // RunAsService returns while units are still executing, which is why the test can call
            // Abort afterwards and expect at least one unit to be counted as aborted.
            workerPool.RunAsService();

            // Waits one SleepTime period so that some of the 100 ms units have started before
            // Abort. If Abort came first, no unit might be in flight and the assertion that some
            // units were aborted could fail.
            Thread.Sleep(workerPool.SleepTime);
            workerPool.Abort();

            Assert.IsTrue(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            // Uses greater than zero rather than an exact count because how many of the three
            // units are running at the moment of Abort depends on thread timing.
            Assert.IsTrue(FirstMonitor.NumberOfAbortedUnits > 0, "Aborted");
        }

        [Test]
        public void TestRegisteringMonitors()
        {
            // Shows how duplicate registration and unregistration behave, traced as counts of
            // first and second. Both registered gives 1 and 1; registering the first monitor again
            // gives 3 and 2, because it is notified twice; each UnRegister removes one
            // registration, giving 4 and 3, then 4 and 4. A third UnRegister with none left must
            // not throw, and gives 4 and 5.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Register(SecondMonitor);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(1, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(1, SecondMonitor.NumberOfQueuedUnits, "Queued");

            // Second registration of the same monitor. The asserts below expect it to add a second
            // subscription rather than be ignored, so one Enqueue raises FirstMonitor's queued
            // count by two.
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(3, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(2, SecondMonitor.NumberOfQueuedUnits, "Queued");

            workerPool.UnRegister(FirstMonitor);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(3, SecondMonitor.NumberOfQueuedUnits, "Queued");

            workerPool.UnRegister(FirstMonitor);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, SecondMonitor.NumberOfQueuedUnits, "Queued");

            // UnRegister of a monitor that is no longer registered. The test expects no exception,
            // and only SecondMonitor goes on counting.
            workerPool.UnRegister(FirstMonitor);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(5, SecondMonitor.NumberOfQueuedUnits, "Queued");
        }

        /// <summary>
        /// Has no asserts. The test passes as long as registering null and then enqueueing throw
        /// nothing.
        /// </summary>
        [Test]
        public void TestRegisteringNullMonitor()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(null);
            workerPool.Enqueue(new TestWorker());
        }

        /// <summary>
        /// Like the null-registration test: UnRegister(null) on a pool with no monitors, then
        /// Enqueue, must complete without an exception.
        /// </summary>
        [Test]
        public void TestUnRegisteringNullMonitor()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.UnRegister(null);
            workerPool.Enqueue(new TestWorker());
        }

        [Test]
        public void TestRegisteringListeners()
        {
            // Repeats the monitor-registration trace using the QueuedListeners event directly. C#
            // delegate removal takes off the last matching handler, so each -= removes one of the
            // two FirstMonitor.Queued subscriptions. Removing a handler that is not present leaves
            // the invocation list unchanged.
            WorkerPool workerPool = new WorkerPool();
            workerPool.QueuedListeners += new Queued(FirstMonitor.Queued);
            workerPool.QueuedListeners += new Queued(SecondMonitor.Queued);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(1, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(1, SecondMonitor.NumberOfQueuedUnits, "Queued");

            // A second subscription of the same method adds another entry to the invocation list,
            // so the next Enqueue calls FirstMonitor.Queued twice: from 1 to 3.
            workerPool.QueuedListeners += new Queued(FirstMonitor.Queued);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(3, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(2, SecondMonitor.NumberOfQueuedUnits, "Queued");

            workerPool.QueuedListeners -= new Queued(FirstMonitor.Queued);
            workerPool.Enqueue(new TestWorker());
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(3, SecondMonitor.NumberOfQueuedUnits, "Queued");

            workerPool.QueuedListeners -= new Queued(FirstMonitor.Queued);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, SecondMonitor.NumberOfQueuedUnits, "Queued");

            // Third removal when FirstMonitor has no handler left. Delegate subtraction of an
            // absent handler is a no-op, so only SecondMonitor advances, from 4 to 5.
            workerPool.QueuedListeners -= new Queued(FirstMonitor.Queued);
            workerPool.Enqueue(new TestWorker());

            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(5, SecondMonitor.NumberOfQueuedUnits, "Queued");
        }

        [Test]
        public void TestRegisteringNullListener()
        {
            // Adding a null handler to the event must not break Enqueue. The test passes if no
            // exception is thrown.
            WorkerPool workerPool = new WorkerPool();
            workerPool.QueuedListeners += null;
            workerPool.Enqueue(new TestWorker());
        }

        [Test]
        public void TestRunningWithQueueOfAllSuccessfulWorkers()
        {
            // Queue-fed baseline run with the default constructor. Four units are enqueued, so the
            // monitor should report 4 queued, 4 started and 4 completed. Requested stays 0 because
            // no pull delegate is supplied.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));    // AvgTime = 200, TotalTime = 800
            workerPool.Enqueue(new TestWorker(200));	// But expected result should be roughly
            workerPool.Enqueue(new TestWorker(300));    // + 50 ms time for initialization of
            workerPool.Enqueue(new TestWorker(200));    // each unit.
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(4, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            // The pool is expected to raise its no-more-work notification exactly once per run,
            // once the queue is drained.
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            Assert.AreEqual(0, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
            // Tolerance trace: the expected 200 ms average at 50% accepts 100 to 300 ms, and the
            // 800 ms total accepts 400 to 1200 ms.
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(800, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            // Exact zero ticks: with no failing units, no exception time may be accumulated at
            // all.
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningWithDriverOfAllSuccessfulWorkers()
        {
            // Driver-fed variant: the pool pulls units through the GetUnitOfWork delegate instead
            // of receiving them by Enqueue. The list is filled after construction but before Run,
            // which is early enough because pulling only happens once the pool runs.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new TestWorker(100));      // AvgTime = 200, TotalTime = 800
            LocalWorkPool.Add(new TestWorker(200));	    // But expected result should be roughly
            LocalWorkPool.Add(new TestWorker(300));      // + 50 ms time for initialization of
            LocalWorkPool.Add(new TestWorker(200));      // each unit.
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            // Unlike the queue-fed test, Requested equals 4: one successful pull per unit. The
            // monitor still counts each pulled unit as queued.
            Assert.AreEqual(4, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(4, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(800, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningWithQueueWhenExceptionWorkersPresent()
        {
            // One ExceptionThrowingWorker is mixed with three normal workers. The asserts expect
            // all four to start, only three to complete, one exception event, and the failed
            // unit's time to go into TotalExceptionTime rather than being counted as aborted.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new ExceptionThrowingWorker());   // TotalTime = 600, TotalExceptionTime = 100, AvgTime = 220
            workerPool.Enqueue(new TestWorker(100));            // But expected result should be
            workerPool.Enqueue(new TestWorker(200));            // roughly + 50 ms for every other
            workerPool.Enqueue(new TestWorker(300));            // unit. 
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(3, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(1, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            // The 220 ms expectation at 50% accepts 110 to 330 ms. The driver variant of this test
            // asserts 200 ms instead, which accepts 100 to 300 ms.
            AssertRoughRange(220, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            // Total covers only the three completed units: 100 + 200 + 300 = 600 ms, accepted
            // between 300 and 900 ms.
            AssertRoughRange(600, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            // The exception time is expected near 100 ms, accepted between 50 and 150 ms.
            AssertRoughRange(100, FirstMonitor.TotalExceptionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningWithDriverWhenExceptionWorkersPresent()
        {
            // Same failing-unit mix as the queue test, but supplied through the pull delegate.
            // GetMoreWorkFromLocalPool returns the failing unit first, then the three normal ones.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new ExceptionThrowingWorker());           // TotalTime = 600, TotalExceptionTime = 100, AvgTime = 220
            LocalWorkPool.Add(new TestWorker(100));                    // But expected result should be
            LocalWorkPool.Add(new TestWorker(200));                    // roughly + 50 ms for every other
            LocalWorkPool.Add(new TestWorker(300));                    // unit. 
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(4, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(3, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(1, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(600, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            AssertRoughRange(100, FirstMonitor.TotalExceptionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningWithQueueAboveCapacity()
        {
            // PoolSize + 10 units are enqueued, which the test assumes is more than the pool can
            // run at once. All of them must still complete, and the pool must report one start and
            // one completion.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);

            // The counter runs from 1 to PoolSize + 10 inclusive, so exactly PoolSize + 10 units
            // are added.
            for (int i = 1; i <= workerPool.PoolSize + 10; i++)
                workerPool.Enqueue(new TestWorker(100));

            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(100, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            // The expected total is derived from the measured completion count: N completed 100 ms
            // units give N * 100 ms, with an allowed band of plus or minus N * 50 ms.
            AssertRoughRange((FirstMonitor.NumberOfCompletedUnits * 100), FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks);
        }

        [Test]
        public void TestRunningWithDriverAboveCapacity()
        {
            // Driver version of the over-capacity test. The local list holds PoolSize + 10 units,
            // and the asserts expect the same number of requests, starts and completions.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.PoolSize + 10; i++)
                LocalWorkPool.Add(new TestWorker(100));

            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(100, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange((FirstMonitor.NumberOfCompletedUnits * 100), FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks);
        }

        [Test]
        public void TestRunningWithQueueAndSizeLimitViolations()
        {
            // The pool gets a null pull delegate and a fourth argument of 1. The test enqueues
            // exactly QueueSizeLimit units and expects one more Enqueue to fail.
            WorkerPool workerPool = new WorkerPool(null, 10, 100, 1);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.QueueSizeLimit; i++)
                workerPool.Enqueue(new TestWorker(100));

            // Assert.Fail is inside the try, so it throws NUnit's own assertion exception if
            // Enqueue did not throw. The catch then sees that exception, which is not a
            // QueueLimitReachedException, and the IsTrue check fails the test.
            try
            {
                workerPool.Enqueue(new TestWorker(100));
                Assert.Fail("Expecting QueueLimitReachedException");
            }
            catch (Exception ex)
            {
                Assert.IsTrue(ex is QueueLimitReachedException);
            }

            // The rejected unit is not part of the run: only QueueSizeLimit units complete, and
            // the monitor records exactly one limit violation from the failed Enqueue.
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(workerPool.QueueSizeLimit, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(1, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
        }

        [Test]
        public void TestRunningWithDriverAndSizeLimitViolations()
        {
            // With a pull delegate and the same limit argument, the local list holds
            // QueueSizeLimit + 1 units. The asserts expect a literal 2 completions and no limit
            // violation, so pulling past the limit is not treated as an error here.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100, 1);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.QueueSizeLimit; i++)
                LocalWorkPool.Add(new TestWorker(100));

            LocalWorkPool.Add(new TestWorker(100));
            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
        }

        [Test]
        public void TestRunningWithQueueAndTimeoutSpecified()
        {
            // The fifth argument, 300, is the timeout that TestTimeoutEventGivesTheTimeoutExceeded
            // expects to see reported as 300 ms. With units of 100, 300, 600, 700 and 800 ms, the
            // asserts expect the first two to complete and the last three to time out.
            WorkerPool workerPool = new WorkerPool(null, 10, 100, -1, 300);
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(300));
            workerPool.Enqueue(new TestWorker(600));
            workerPool.Enqueue(new TestWorker(700));
            workerPool.Enqueue(new TestWorker(800));

            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            // Each timed-out unit is expected to be counted as aborted as well, so both counters
            // equal 3.
            Assert.AreEqual(3, FirstMonitor.NumberOfTimedOutUnits, "Timeout");
            Assert.AreEqual(3, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            // Average over the two completed units: (100 + 300) / 2 = 200 ms, accepted from 100 to
            // 300 ms. Timed-out units must not enter this average.
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
        }

        [Test]
        public void TestTimeoutEventGivesTheTimeoutExceeded()
        {
            WorkerPool workerPool = new WorkerPool(null, 10, 100, -1, 300);
            // heard starts at TimeSpan.Zero, so if the timeout event never fires, the final
            // comparison with 300 ms fails instead of passing by accident.
            TimeSpan heard = TimeSpan.Zero;
            // An anonymous delegate matching the TimeoutListeners signature: the unit, a queue
            // size and the timeout. Only the timeout is captured.
            workerPool.TimeoutListeners += delegate(IUnitOfWork work, long queueSize, TimeSpan timeout) { heard = timeout; };
            // A single 800 ms unit against the 300 ms timeout, so at least one timeout event is
            // expected during Run.
            workerPool.Enqueue(new TestWorker(800));

            workerPool.Run();

            Assert.AreEqual(TimeSpan.FromMilliseconds(300), heard);
        }

        [Test]
        public void TestRunningWithDriverAndTimeoutSpecified()
        {
            // Driver variant of the timeout test, with the same five durations pulled from the
            // local list and the same expected split of 2 completed to 3 timed out.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100, -1, 300);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new TestWorker(100));
            LocalWorkPool.Add(new TestWorker(300));
            LocalWorkPool.Add(new TestWorker(600));
            LocalWorkPool.Add(new TestWorker(700));
            LocalWorkPool.Add(new TestWorker(800));

            workerPool.Run();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(3, FirstMonitor.NumberOfTimedOutUnits, "Timeout");
            Assert.AreEqual(3, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
        }

        [Test]
        public void TestRunningServiceWithQueueOfAllSuccessfulWorkers()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));    // AvgTime = 200, TotalTime = 800
            workerPool.Enqueue(new TestWorker(200));	// But expected result should be roughly
            workerPool.Enqueue(new TestWorker(300));    // + 50 ms time for initialization of
            workerPool.Enqueue(new TestWorker(200));    // each unit.

            // Start time for the TEST_TIMEOUT guard. DateTime.Now is read before RunAsService, so
            // the ten-second budget includes startup.
            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // The loop ends when the completed count reaches the monitor's MaxQueueSize, when the
            // pool reports an abort, or when it stops running as a service. The timeout check
            // inside the loop keeps a stalled pool from hanging the test.
            while (FirstMonitor.NumberOfCompletedUnits < FirstMonitor.MaxQueueSize && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            // One more SleepTime wait after the loop, before StopService. The asserts that follow
            // expect the pool-completion and no-more-work notifications to have been counted
            // exactly once by then.
            Thread.Sleep(workerPool.SleepTime);
            // StopService must leave IsRunningAsService false, no workers alive, and IsAborted
            // still false, since the pool was stopped rather than aborted.
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(4, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            Assert.AreEqual(0, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(800, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningServiceWithDriverOfAllSuccessfulWorkers()
        {
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new TestWorker(100));      // AvgTime = 200, TotalTime = 800
            LocalWorkPool.Add(new TestWorker(200));	    // But expected result should be roughly
            LocalWorkPool.Add(new TestWorker(300));      // + 50 ms time for initialization of
            LocalWorkPool.Add(new TestWorker(200));      // each unit.

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // Polls until 4 completions, the number of units placed in the local list, with the
            // same abort, service-state and timeout exits as the queue-fed service test.
            while (FirstMonitor.NumberOfCompletedUnits < 4 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(4, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(4, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(800, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningServiceWithQueueWhenExceptionWorkersPresent()
        {
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new ExceptionThrowingWorker());   // TotalTime = 600, TotalExceptionTime = 100, AvgTime = 220
            workerPool.Enqueue(new TestWorker(100));            // But expected result should be
            workerPool.Enqueue(new TestWorker(200));            // roughly + 50 ms for every other
            workerPool.Enqueue(new TestWorker(300));            // unit. 

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // Waits for 3 completions rather than 4, because the ExceptionThrowingWorker is
            // expected to end in an exception event and never counts as completed.
            while (FirstMonitor.NumberOfCompletedUnits < 3 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(3, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(1, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            // The service variant expects a 200 ms average, accepted from 100 to 300 ms, while the
            // total of the three completed units stays near 600 ms.
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(600, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            AssertRoughRange(100, FirstMonitor.TotalExceptionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningServiceWithDriverWhenExceptionWorkersPresent()
        {
            // Service run with a pull delegate and one failing unit. The asserts expect 4
            // requests, 4 starts, 3 completions and one exception event, with no aborts.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new ExceptionThrowingWorker());           // TotalTime = 600, TotalExceptionTime = 100, AvgTime = 220
            LocalWorkPool.Add(new TestWorker(100));                    // But expected result should be
            LocalWorkPool.Add(new TestWorker(200));                    // roughly + 50 ms for every other
            LocalWorkPool.Add(new TestWorker(300));                    // unit. 

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            while (FirstMonitor.NumberOfCompletedUnits < 3 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(4, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(4, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(4, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(3, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(1, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange(600, FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            AssertRoughRange(100, FirstMonitor.TotalExceptionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalExceptionTime");
        }

        [Test]
        public void TestRunningServiceWithQueueAboveCapacity()
        {
            // Service version of the over-capacity test. The poll target is PoolSize + 10
            // completions, read from the pool so it follows whatever size the default constructor
            // sets.
            WorkerPool workerPool = new WorkerPool();
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.PoolSize + 10; i++)
                workerPool.Enqueue(new TestWorker(100));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // PoolSize is read again on every pass of the loop; the target stays fixed only
            // because nothing in the test changes the pool size.
            while (FirstMonitor.NumberOfCompletedUnits < (workerPool.PoolSize + 10) && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(0, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(100, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange((FirstMonitor.NumberOfCompletedUnits * 100), FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks);
        }

        [Test]
        public void TestRunningServiceWithDriverAboveCapacity()
        {
            // Pulls PoolSize + 10 units from the local list while running as a service, and
            // expects that many requests and completions, one start, and one completion of the
            // pool.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.PoolSize + 10; i++)
                LocalWorkPool.Add(new TestWorker(100));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            while (FirstMonitor.NumberOfCompletedUnits < (workerPool.PoolSize + 10) && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolStarts, "PoolStarted");
            Assert.AreEqual(1, FirstMonitor.NumberOfPoolCompletions, "AllCompleted");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfQueuedUnits, "Queued");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfStartedUnits, "Started");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfRequestedUnits, "Requested");
            Assert.AreEqual(workerPool.PoolSize + 10, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            Assert.AreEqual(0, FirstMonitor.NumberOfExceptionEvents, "ErrorOccurred");
            Assert.AreEqual(1, FirstMonitor.NumberOfNoMoreWorkDetectedEvents, "NoMoreWorkDetected");
            AssertRoughRange(100, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
            AssertRoughRange((FirstMonitor.NumberOfCompletedUnits * 100), FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "TotalUnitExecutionTime");
            Assert.AreEqual(0, FirstMonitor.TotalExceptionTime.Ticks);
        }

        [Test]
        public void TestRunningServiceWithQueueAndSizeLimitViolations()
        {
            // The same limit setup as the blocking test. The overflow Enqueue happens before
            // RunAsService, so the violation count is fixed before any work runs.
            WorkerPool workerPool = new WorkerPool(null, 10, 100, 1);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.QueueSizeLimit; i++)
                workerPool.Enqueue(new TestWorker(100));

            try
            {
                workerPool.Enqueue(new TestWorker(100));
                Assert.Fail("Expecting QueueLimitReachedException");
            }
            catch (Exception ex)
            {
                Assert.IsTrue(ex is QueueLimitReachedException);
            }

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // Waits for QueueSizeLimit completions, the number of units that were accepted before
            // the rejected one.
            while (FirstMonitor.NumberOfCompletedUnits < workerPool.QueueSizeLimit && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(workerPool.QueueSizeLimit, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(1, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
        }

        [Test]
        public void TestRunningServiceWithDriverAndSizeLimitViolations()
        {
            // Service run over a local list of QueueSizeLimit + 1 units. The loop waits for a
            // literal 2 completions, matching the asserted count below.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100, 1);
            workerPool.Register(FirstMonitor);

            for (int i = 1; i <= workerPool.QueueSizeLimit; i++)
                LocalWorkPool.Add(new TestWorker(100));

            LocalWorkPool.Add(new TestWorker(100));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            while (FirstMonitor.NumberOfCompletedUnits < 2 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(0, FirstMonitor.NumberOfQueueSizeLimitViolations, "QueueLimitReached");
        }

        [Test]
        public void TestRunningServiceWithQueueAndTimeoutSpecified()
        {
            // The timeout service test: once the two units that finish inside 300 ms have
            // completed, the loop exits. The later asserts still expect all three longer units to
            // be recorded as timed out and aborted by the time StopService returns.
            WorkerPool workerPool = new WorkerPool(null, 10, 100, -1, 300);
            workerPool.Register(FirstMonitor);
            workerPool.Enqueue(new TestWorker(100));
            workerPool.Enqueue(new TestWorker(300));
            workerPool.Enqueue(new TestWorker(600));
            workerPool.Enqueue(new TestWorker(700));
            workerPool.Enqueue(new TestWorker(800));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            while (FirstMonitor.NumberOfCompletedUnits < 2 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(3, FirstMonitor.NumberOfTimedOutUnits, "Timeout");
            Assert.AreEqual(3, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
        }

        [Test]
        public void TestRunningServiceWithDriverAndTimeoutSpecified()
        {
            // Driver-fed service timeout test with the same five durations. Only 2 completions are
            // awaited, and the average is expected from those two alone.
            WorkerPool workerPool = new WorkerPool(new GetUnitOfWork(GetMoreWorkFromLocalPool), 10, 100, -1, 300);
            workerPool.Register(FirstMonitor);
            LocalWorkPool.Add(new TestWorker(100));
            LocalWorkPool.Add(new TestWorker(300));
            LocalWorkPool.Add(new TestWorker(600));
            LocalWorkPool.Add(new TestWorker(700));
            LocalWorkPool.Add(new TestWorker(800));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            while (FirstMonitor.NumberOfCompletedUnits < 2 && !workerPool.IsAborted && workerPool.IsRunningAsService)
            {
                Thread.Sleep(workerPool.SleepTime);
                if ((DateTime.Now - startTime).TotalSeconds > TEST_TIMEOUT)
                {
                    Assert.Fail("WorkerPool is running for too long");
                }
            }

            Thread.Sleep(workerPool.SleepTime);
            workerPool.StopService();

            Assert.IsFalse(workerPool.IsAborted, "IsAborted");
            Assert.IsFalse(workerPool.IsRunningAsService, "IsRunningAsService");
            Assert.AreEqual(0, workerPool.WorkerCount, "WorkerCount");
            Assert.AreEqual(2, FirstMonitor.NumberOfCompletedUnits, "Completed");
            Assert.AreEqual(3, FirstMonitor.NumberOfTimedOutUnits, "Timeout");
            Assert.AreEqual(3, FirstMonitor.NumberOfAbortedUnits, "Aborted");
            AssertRoughRange(200, FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds, EXPECTED_PRECISION, "AverageUnitExecutionTime");
        }

        [Test]
        [Ignore("This is performance test intended to measure the speed of processing.  Run once before check in if the WorkerPool has been changed.")]
        public void TestRunningServiceWithLargeNumberOfWorkers()
        {
            // Performance run over 50000 units of 300 ms with the constructor arguments 50 and
            // 100. It checks nothing and only prints figures; NUnit skips it because of the Ignore
            // attribute.
            WorkerPool workerPool = new WorkerPool(null, 50, 100);
            workerPool.Register(FirstMonitor);

            // Enqueue a lot of work
            for (int i = 1; i <= TEST_LARGE_NUMBER_OF_TASKS; i++)
                workerPool.Enqueue(new TestWorker(300));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // Loops until the queue is empty and no workers remain. There is no timeout guard
            // here, so a pool that never drains keeps the test running.
            while (workerPool.QueueSize > 0 || workerPool.WorkerCount > 0)
            {
                long completed = FirstMonitor.NumberOfCompletedUnits;
                // Progress figure: for example, 12500 completed of 50000 prints 25%. The 100.00
                // literal forces floating-point division.
                Console.WriteLine("Completed {0} of {1} Units = {2}%", completed, TEST_LARGE_NUMBER_OF_TASKS, (completed * 100.00) / TEST_LARGE_NUMBER_OF_TASKS);
                // A three-second wait between progress lines, independent of the pool's SleepTime.
                Thread.Sleep(3000);
            }

            // Elapsed time is taken before StopService, so it measures only the time until the
            // queue and workers were found empty.
            TimeSpan totalElapsedTime = DateTime.Now - startTime;
            workerPool.StopService();

            Console.WriteLine("Total Elapsed Time for Multithreaded execution: {0} milliseconds", totalElapsedTime.TotalMilliseconds);
            Console.WriteLine("Number Of Threads: {0}", workerPool.PoolSize);
            Console.WriteLine("Number Of Tasks Completed: {0}", FirstMonitor.NumberOfCompletedUnits);
            Console.WriteLine("Average Unit Execution Time: {0} milliseconds", FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds);
            Console.WriteLine("Total Execution Time for All Units: {0} milliseconds", FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds);
        }

        [Test]
        [Ignore("This is performance test intended to measure the speed of processing.  Run once before check in if the WorkerPool has been changed.")]
        public void TestRunningServiceWithLargeNumberOfWorkersWithRandomExecutionTime()
        {
            // A single Random instance shared by the loop. Next(300) yields durations from 0 to
            // 299 ms, so some units may take no time at all.
            Random random = new Random();

            WorkerPool workerPool = new WorkerPool(null, 50, 100);
            workerPool.Register(FirstMonitor);

            // Enqueue a lot of work
            for (int i = 1; i <= TEST_LARGE_NUMBER_OF_TASKS; i++)
                workerPool.Enqueue(new TestWorker(random.Next(300)));

            DateTime startTime = DateTime.Now;
            workerPool.RunAsService();

            // The same drain condition as the fixed-duration performance test: an empty queue and
            // zero workers, polled every three seconds.
            while (workerPool.QueueSize > 0 || workerPool.WorkerCount > 0)
            {
                long completed = FirstMonitor.NumberOfCompletedUnits;
                Console.WriteLine("Completed {0} of {1} Units = {2}%", completed, TEST_LARGE_NUMBER_OF_TASKS, (completed * 100.00) / TEST_LARGE_NUMBER_OF_TASKS);
                Thread.Sleep(3000);
            }

            TimeSpan totalElapsedTime = DateTime.Now - startTime;
            workerPool.StopService();

            Console.WriteLine("Total Elapsed Time for Multithreaded execution: {0} milliseconds", totalElapsedTime.TotalMilliseconds);
            Console.WriteLine("Number Of Threads: {0}", workerPool.PoolSize);
            Console.WriteLine("Number Of Tasks Completed: {0}", FirstMonitor.NumberOfCompletedUnits);
            Console.WriteLine("Average Unit Execution Time: {0} milliseconds", FirstMonitor.AverageUnitExecutionTime.TotalMilliseconds);
            Console.WriteLine("Total Execution Time for All Units: {0} milliseconds", FirstMonitor.TotalUnitExecutionTime.TotalMilliseconds);
        }
        #endregion

        /// <summary>
        /// Checks that actualValue lies within allowedPercentageOfError percent of expectedValue,
        /// bounds included. The percentage is taken as an absolute value, so a sign on it does not
        /// matter. For an expected value of zero the band collapses to exactly zero.
        /// </summary>
        private void AssertRoughRange(double expectedValue, double actualValue, double allowedPercentageOfError, string valueName)
        {
            // Half-width of the accepted band: 800 at 50 gives 800 * 50 / 100 = 400, so the bounds
            // are 400 and 1200.
            double deltaValue = expectedValue * Math.Abs(allowedPercentageOfError) / 100.0;
            double lowValue   = expectedValue - deltaValue;
            double highValue  = expectedValue + deltaValue;

            // The upper and lower bounds are checked separately, and both failure messages carry
            // the full computed range and the measured value.
            Assert.IsTrue(actualValue <= highValue, string.Format(MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, lowValue, highValue, actualValue));
            Assert.IsTrue(actualValue >= lowValue, string.Format(MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, lowValue, highValue, actualValue));
        }

        /// <summary>
        /// Empties and replaces the driver's backing list and sets the read index back to zero.
        /// Called from SetUp so each test starts with no driver work left over from a previous one.
        /// </summary>
        private void ResetLocalWorkPool()
        {
            if (LocalWorkPool != null)
            {
                // The old list is cleared before the reference is dropped, so a pool created in an
                // earlier test that still holds that list sees no units in it.
                LocalWorkPool.Clear();
                LocalWorkPool = null;
            }

            // Always ends with a new empty list, whether or not one existed before, so driver
            // tests can call Add without a null check.
            LocalWorkPool = new List<IUnitOfWork>();
            LocalWorkPoolIndex = 0;
        }

        /// <summary>
        /// Pull delegate handed to driver-fed pools. Each call returns the next unit from
        /// LocalWorkPool and advances the index; once the list is exhausted, missing or empty it
        /// returns null. The tests expect the pool to treat that null as running out of work.
        /// </summary>
        private IUnitOfWork GetMoreWorkFromLocalPool()
        {
            IUnitOfWork result = null;
            // All three conditions guard the indexer. The null and count checks cover an
            // uninitialised or empty list, and the index check stops reads past the last item
            // after every unit has been handed out.
            if (LocalWorkPool != null && LocalWorkPool.Count > 0 && LocalWorkPoolIndex < LocalWorkPool.Count)
            {
                result = LocalWorkPool[LocalWorkPoolIndex];
                // Advancing the index instead of removing the item keeps the list intact. For a
                // list of 4 units, calls return items 0 to 3, and every later call returns null.
                LocalWorkPoolIndex++;
            }
            // Null is also what a first call returns when the list is empty, so the pool receives
            // no work at all in that case.
            return result;
        }

        #region Properties
        /// <summary>
        /// Accessor for the primary monitor. SetUp and TearDown assign through it, and every test
        /// reads its counters through it.
        /// </summary>
        private WorkerPoolMonitor FirstMonitor
        {
            get { return i_FirstMonitor; }
            set { i_FirstMonitor = value; }
        }

        /// <summary>
        /// Accessor for the secondary monitor, used only by the registration and listener tests.
        /// </summary>
        private WorkerPoolMonitor SecondMonitor
        {
            get { return i_SecondMonitor; }
            set { i_SecondMonitor = value; }
        }

        /// <summary>
        /// Accessor for the driver's backing list. ResetLocalWorkPool sets it to null and then to a
        /// new list; the tests only add to it.
        /// </summary>
        private List<IUnitOfWork> LocalWorkPool
        {
            get { return i_LocalWorkPool; }
            set { i_LocalWorkPool = value; }
        }

        /// <summary>
        /// Accessor for the read position. GetMoreWorkFromLocalPool increments it, and
        /// ResetLocalWorkPool sets it back to zero.
        /// </summary>
        private int LocalWorkPoolIndex
        {
            get { return i_LocalWorkPoolIndex; }
            set { i_LocalWorkPoolIndex = value; }
        }
        #endregion
    }
}
