/*
 * Wraps another unit of work and times it. Start records the start time, runs the wrapped work,
 * then records either the finish time or, if the work threw, the error time and exception, which
 * are stored instead of rethrown. DateTime.MinValue marks a time that was never set, and
 * HasStarted and HasFinished test against it.
 */
using System;

namespace Quatalia.Framework.Domain.Threading
{
	[Serializable]
	public class TimedUnitOfWork : IUnitOfWork
	{
		private IUnitOfWork i_Work;
		private DateTime i_StartTime;
		private DateTime i_FinishTime;
		private DateTime i_TimeOfError;
		private Exception i_Error;

		public void Start()
		{
			// With no wrapped work nothing is recorded, so HasStarted stays false.
			if (Work != null)
			{
				StartTime = DateTime.Now;
				try
				{
					Work.Start();
					FinishTime = DateTime.Now;
				}
				catch (Exception e)
				{
					TimeOfError = DateTime.Now;
					Error = e;
				}
			}
		}

		public IUnitOfWork Unwrap()
		{
			return Work;
		}

		public DateTime StartTime
		{
			get { return i_StartTime; }
			private set { i_StartTime = value; }
		}
		public DateTime FinishTime
		{
			get { return i_FinishTime; }
			private set { i_FinishTime = value; }
		}
		public DateTime TimeOfError
		{
			get { return i_TimeOfError; }
			private set { i_TimeOfError = value; }
		}
		public bool HasStarted
		{
			get { return StartTime != DateTime.MinValue; }
		}
		public bool HasFinished
		{
			get { return FinishTime != DateTime.MinValue; }
		}
		public bool HasError
		{
			get { return Error != null; }
		}
		public TimeSpan ElapsedTime
		{
			get
			{
				// Runs to the error time if the work failed, otherwise to the finish time. While
				// the work is running the finish time is still MinValue, so the span is negative,
				// and if the work never started it is zero.
				DateTime finishTime = HasError ? TimeOfError : FinishTime;
				TimeSpan elapsed = finishTime - StartTime;
				return elapsed;
			}
		}
		public Exception Error
		{
			get { return i_Error; }
			private set { i_Error = value; }
		}
		private IUnitOfWork Work
		{
			get { return i_Work; }
			set { i_Work = value; }
		}

		public TimedUnitOfWork(IUnitOfWork work)
		{
			Work = work;
			StartTime = DateTime.MinValue;
			FinishTime = DateTime.MinValue;
			TimeOfError = DateTime.MinValue;
			Error = null;
		}
	}
}
