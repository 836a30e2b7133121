/*
 * Checks that TimedUnitOfWork wraps an IUnitOfWork, records when the work started, finished or
 * failed, and hands the wrapped worker back from Unwrap. Each test asserts right after Start
 * returns, so Start is expected to run the work before it returns. A worker that throws is
 * expected to leave HasFinished false, with Error and TimeOfError set. A null worker is expected
 * to leave every flag false and every time at DateTime.MinValue.
 */
using System;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.Threading    
{
    /// <summary>
    /// Tests for the TimedUnitOfWork class.
    /// </summary>
	[TestFixture]
	public class TimedUnitOfWorkTests
	{
		#region Constants
		private const string MSG_OUT_OUF_RANGE = "Expected {0} to be around {1} with {2}% error. Calculated boundaries: [{3}, {4}]. Actual Value: {5}";
		/// <summary>
		/// The number of milliseconds the TestWorker is built to take; the elapsed time is checked
		/// against it within 10 percent.
		/// </summary>
		private const int TEST_EXECUTION_TIME = 500;
		#endregion

		#region Initialization and Cleanup
		[SetUp]
		public void SetUpTimedUnitOfWorkTests()
		{}
		
		[TearDown]
		public void TearDownTimedUnitOfWorkTests()
		{}
		#endregion

		#region Tests
		[Test]
		public void TestMeasuringTimeWithSuccessfulExecution()
		{
			TimedUnitOfWork unitOfWork = new TimedUnitOfWork( new TestWorker( TEST_EXECUTION_TIME ) );
			unitOfWork.Start();
			
			Assert.IsTrue( unitOfWork.HasStarted );
			Assert.IsTrue( unitOfWork.HasFinished );		
			Assert.IsFalse( unitOfWork.HasError );			
			// DateTime.MinValue marks a time that was never recorded.
			Assert.IsTrue( unitOfWork.TimeOfError == DateTime.MinValue );

			AssertRoughRange( TEST_EXECUTION_TIME, unitOfWork.ElapsedTime.TotalMilliseconds, 10.0, "ElapsedTime" );

			Assert.IsNull( unitOfWork.Error );
		}

		[Test]
		public void TestMeasuringTimeWithException()
		{
			TimedUnitOfWork unitOfWork = new TimedUnitOfWork( new ExceptionThrowingWorker() );
			unitOfWork.Start();

			Assert.IsTrue( unitOfWork.HasStarted );
			Assert.IsFalse( unitOfWork.HasFinished );		
			Assert.IsTrue( unitOfWork.HasError );			
			Assert.IsFalse( unitOfWork.TimeOfError == DateTime.MinValue );
			// No duration is asserted for the failing worker, only that the elapsed time is not
			// negative.
			Assert.IsTrue( unitOfWork.ElapsedTime.TotalMilliseconds >= 0 );

			Assert.IsNotNull( unitOfWork.Error );
		}

		[Test]
		public void TestUnwrapping()
		{
			IUnitOfWork worker = new TestWorker();
			TimedUnitOfWork unitOfWork = new TimedUnitOfWork( worker );
			
			Assert.AreSame( worker, unitOfWork.Unwrap() );
		}

		[Test]
		public void TestExecutingWithNull()
		{
			IUnitOfWork worker = null;
			TimedUnitOfWork unitOfWork = new TimedUnitOfWork( worker );
			unitOfWork.Start();
			
			Assert.IsFalse( unitOfWork.HasStarted );
			Assert.IsFalse( unitOfWork.HasFinished );		
			Assert.IsFalse( unitOfWork.HasError );			
			Assert.IsTrue( unitOfWork.TimeOfError == DateTime.MinValue );
			Assert.IsTrue( unitOfWork.StartTime == DateTime.MinValue );
			Assert.IsTrue( unitOfWork.FinishTime == DateTime.MinValue );

			Assert.IsNull( unitOfWork.Error );
		}

		[Test]
		public void TestUnwrappingNull()
		{
			IUnitOfWork worker = null;
			TimedUnitOfWork unitOfWork = new TimedUnitOfWork( worker );

			Assert.IsNull( unitOfWork.Unwrap() );
		}
		#endregion

		#region Helper methods
		private void AssertRoughRange( double expectedValue, double actualValue, double allowedPercentageOfError, string valueName )
		{
			// The error band is a percentage of the expected value, and Math.Abs makes the sign of
			// the percentage irrelevant; for example, 500 ms at 10 percent gives 50, so the
			// accepted range is 450 to 550 inclusive.
			double allowedAmountOfError = expectedValue * Math.Abs( allowedPercentageOfError ) / 100;
			double lowestAllowedValue = expectedValue - allowedAmountOfError;
			double highestAllowedValue = expectedValue + allowedAmountOfError;
			// Two separate asserts carry the same message, which prints both bounds and the actual
			// value whichever side fails.
			Assert.IsTrue( actualValue <= highestAllowedValue, string.Format( MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, lowestAllowedValue, highestAllowedValue, actualValue ) );
			Assert.IsTrue( actualValue >= lowestAllowedValue, string.Format( MSG_OUT_OUF_RANGE, valueName, expectedValue, allowedPercentageOfError, lowestAllowedValue, highestAllowedValue, actualValue ) );
		}
		#endregion
	}
}
