/*
 * Tests WorkerPoolMonitor, which counts worker pool events and tracks queue sizes and unit
 * execution times. SetUp creates a fresh monitor before every test and TearDown resets it
 * afterwards, so counts never carry over between tests. One test checks the starting values, one
 * checks that each event call adds one to its own counter, and one traces minimum, maximum, total
 * and average figures through known inputs. The metric name constants and the range-check helper
 * sit alongside these tests.
 */
namespace Quatalia.Framework.Domain.Threading;

using System;
using NUnit.Framework;

/// <summary>
/// Tests for the WorkerPoolMonitor supporting class.
/// </summary>
[TestFixture()]
public class WorkerPoolMonitorTests
{
	private WorkerPoolMonitor i_Monitor = null;
	public WorkerPoolMonitor Monitor
	{
		get{return i_Monitor;}
		set{i_Monitor = value;}
	}
	/// <summary>
	/// Format for the range-check failure message: {0} value name, {1} expected, {2} percent error,
	/// {3} and {4} the computed bounds, {5} the actual value.
	/// </summary>
	private const string MSG_OUT_OUF_RANGE = "Expected {0} to be around {1} with {2}% error. Calculated boundaries: [{3}, {4}]. Actual Value: {5}";
	private const double EXPECTED_PRECISION = 15;
	/// <summary>
	/// Metric names as strings; internal, so code elsewhere in the same assembly can refer to them.
	/// </summary>
	internal const string METRIC_ABORTED_EVENT_COUNT = "Aborted";
	internal const string METRIC_TIMEOUT_EVENT_COUNT = "Timeout";
	internal const string METRIC_POOL_COMPLETED_EVENT_COUNT = "AllCompleted";
	internal const string METRIC_COMPLETED_EVENT_COUNT = "Completed";
	internal const string METRIC_ERROR_OCCURRED_EVENT_COUNT = "ErrorOccurred";
	internal const string METRIC_NO_WORK_DETECTED_EVENT_COUNT = "NoMoreWorkDetected";
	internal const string METRIC_QUEUE_LIMIT_REACHED_EVENT_COUNT = "QueueLimitReached";
	internal const string METRIC_POOL_STARTED_EVENT_COUNT = "PoolStarted";
	internal const string METRIC_QUEUED_EVENT_COUNT = "Queued";
	internal const string METRIC_REQUESTED_EVENT_COUNT = "Requested";
	internal const string METRIC_STARTED_EVENT_COUNT = "Started";
	internal const string METRIC_QUEUE_SIZE = "QueSize";
	internal const string METRIC_MIN_QUEUE_SIZE = "MinQueueSize";
	internal const string METRIC_MAX_QUEUE_SIZE = "MaxQueueSize";
	internal const string METRIC_AVERAGE_UNIT_EXECUTION_TIME = "AverageUnitExecutionTime";
	internal const string METRIC_MIN_UNIT_EXECUTION_TIME = "MinUnitExecutionTime";
	internal const string METRIC_MAX_UNIT_EXECUTION_TIME = "MaxUnitExecutionTime";
	internal const string METRIC_TOTAL_UNIT_EXECUTION_TIME = "TotalUnitExecutionTime";
	internal const string METRIC_TOTAL_EXCEPTION_TIME = "TotalExceptionTime";
	private const long TEST_NUMBER_OF_SUPPORTED_METRICS = 16;

	[SetUp()]
	public void SetUpWorkerPoolMonitorTests()
	{
		this.Monitor = new WorkerPoolMonitor();
	}

	[TearDown()]
	public void TearDownWorkerPoolMonitorTests()
	{
		this.Monitor.Reset();
	}

	[Test()]
	public void TestPropertiesAfterConstruction()
	{
		Assert.IsTrue(this.Monitor.NumberOfAbortedUnits == 0);
		Assert.IsTrue(this.Monitor.NumberOfPoolCompletions == 0);
		Assert.IsTrue(this.Monitor.NumberOfCompletedUnits == 0);
		Assert.IsTrue(this.Monitor.NumberOfExceptionEvents == 0);
		Assert.IsTrue(this.Monitor.NumberOfNoMoreWorkDetectedEvents == 0);
		Assert.IsTrue(this.Monitor.NumberOfPoolStarts == 0);
		Assert.IsTrue(this.Monitor.NumberOfQueuedUnits == 0);
		Assert.IsTrue(this.Monitor.NumberOfRequestedUnits == 0);
		Assert.IsTrue(this.Monitor.NumberOfStartedUnits == 0);
		Assert.IsTrue(this.Monitor.QueueSize == 0);
		// Minimums start at long.MaxValue and maximums at 0, so the first recorded value will be
		// below the minimum and above the maximum.
		Assert.IsTrue(this.Monitor.MinQueueSize == long.MaxValue);
		Assert.IsTrue(this.Monitor.MaxQueueSize == 0);
		Assert.IsTrue(this.Monitor.AverageUnitExecutionTime.Ticks == 0);
		Assert.IsTrue(this.Monitor.MinUnitExecutionTime.Ticks == long.MaxValue);
		Assert.IsTrue(this.Monitor.MaxUnitExecutionTime.Ticks == 0);
		Assert.IsTrue(this.Monitor.TotalUnitExecutionTime.Ticks == 0);
		Assert.IsTrue(this.Monitor.TotalExceptionTime.Ticks == 0);
		Assert.IsTrue(this.Monitor.NumberOfQueueSizeLimitViolations == 0);
		Assert.IsTrue(this.Monitor.NumberOfTimedOutUnits == 0);
	}

	[Test()]
	public void TestCountingEvents()
	{
		// Null and zero arguments are enough here because only the event counters are checked, and
		// each counter moves independently of the others.
		this.Monitor.PoolStarted();
		this.Monitor.Queued(null, 4);
		this.Monitor.Queued(null, 4);
		this.Monitor.Requested(null);
		this.Monitor.Requested(null);
		this.Monitor.Requested(null);
		this.Monitor.Requested(null);
		this.Monitor.Started(null, 0);
		this.Monitor.Started(null, 0);
		this.Monitor.Started(null, 0);
		this.Monitor.Started(null, 0);
		this.Monitor.Started(null, 0);
		this.Monitor.Aborted(null, 1);
		this.Monitor.Completed(null, 2, new TimeSpan(10000));
		this.Monitor.Completed(null, 2, new TimeSpan(10000));
		this.Monitor.ErrorOccurred(null, null, new TimeSpan(10000));
		this.Monitor.ErrorOccurred(null, null, new TimeSpan(10000));
		this.Monitor.ErrorOccurred(null, null, new TimeSpan(10000));
		this.Monitor.NoMoreWorkDetected();
		this.Monitor.AllCompleted();
		this.Monitor.QueueLimitReached(10);
		this.Monitor.Timeout(null, 0, new TimeSpan(10000));
		this.Monitor.Timeout(null, 0, new TimeSpan(10000));

		Assert.IsTrue(this.Monitor.NumberOfAbortedUnits == 1);
		Assert.IsTrue(this.Monitor.NumberOfPoolCompletions == 1);
		Assert.IsTrue(this.Monitor.NumberOfCompletedUnits == 2);
		Assert.IsTrue(this.Monitor.NumberOfExceptionEvents == 3);
		Assert.IsTrue(this.Monitor.NumberOfNoMoreWorkDetectedEvents == 1);
		Assert.IsTrue(this.Monitor.NumberOfPoolStarts == 1);
		Assert.IsTrue(this.Monitor.NumberOfQueuedUnits == 2);
		Assert.IsTrue(this.Monitor.NumberOfRequestedUnits == 4);
		Assert.IsTrue(this.Monitor.NumberOfStartedUnits == 5);
		Assert.IsTrue(this.Monitor.NumberOfQueueSizeLimitViolations == 1);
		// Each expected count equals the number of matching calls above: for example, five Started
		// calls against four Requested calls give 5 and 4.
		Assert.IsTrue(this.Monitor.NumberOfTimedOutUnits == 2);
	}

	[Test()]
	public void TestCalculations()
	{
		// Queue sizes 4, 6 and 8 give a minimum of 4 and a maximum of 8.
		this.Monitor.Queued(null, 4);
		this.Monitor.Queued(null, 6);
		this.Monitor.Queued(null, 8);
		// Completion times 1000, 2000 and 6000 ticks give a total of 9000, an average of 9000 / 3
		// = 3000, a minimum of 1000 and a maximum of 6000.
		this.Monitor.Completed(null, 7, new TimeSpan(1000));
		this.Monitor.Completed(null, 6, new TimeSpan(2000));
		this.Monitor.Completed(null, 5, new TimeSpan(6000));
		// The test expects the 10000 ticks passed to Timeout to stay out of the execution-time
		// totals, which still come to 9000.
		this.Monitor.Timeout(null, 4, new TimeSpan(10000));
		// The two errors add 100 + 300 = 400 ticks to the total exception time.
		this.Monitor.ErrorOccurred(null, null, new TimeSpan(100));
		this.Monitor.ErrorOccurred(null, null, new TimeSpan(300));
		
		Assert.AreEqual(4, this.Monitor.MinQueueSize);
		Assert.AreEqual(8, this.Monitor.MaxQueueSize);
		Assert.AreEqual(3, this.Monitor.NumberOfCompletedUnits);
		Assert.AreEqual(3000d, this.Monitor.AverageUnitExecutionTime.Ticks);
		Assert.AreEqual(9000, this.Monitor.TotalUnitExecutionTime.Ticks);
		Assert.AreEqual(1000, this.Monitor.MinUnitExecutionTime.Ticks);
		Assert.AreEqual(6000, this.Monitor.MaxUnitExecutionTime.Ticks);
		Assert.AreEqual(2, this.Monitor.NumberOfExceptionEvents);
		Assert.AreEqual(400, this.Monitor.TotalExceptionTime.Ticks);
	}

	private void AssertRoughRange(double expectedValue,
		double actualValue, double allowedPercentageOfError, string valueName)
	{
		// The allowed error is a percentage of the expected value: 100 expected with 15 percent
		// gives 15, so the bounds are [85, 115]. Math.Abs lets a negative percentage give the same
		// band.
		double allowedError = (expectedValue * (Math.Abs(allowedPercentageOfError) / 100));
		double min = expectedValue - allowedError;
		double max = expectedValue + allowedError;
		// The upper and lower bounds are checked separately, and both failures report the same
		// formatted message.
		Assert.IsTrue(actualValue <= max, String.Format(MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, min, max, actualValue));
		Assert.IsTrue(actualValue >= min, String.Format(MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, min, max, actualValue));
	}
}
