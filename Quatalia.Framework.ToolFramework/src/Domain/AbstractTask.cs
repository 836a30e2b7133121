/*
 * Runs a task by offering itself to each visitor in turn, and reports progress through four
 * events: task started, visit started, visit ended and task ended. Start raises TaskStarted, calls
 * Accept for each visitor, and then raises TaskEnded once with the last visitor exception, or
 * null. Accept catches a visitor failure only long enough to raise VisitEnded, then rethrows it,
 * so Start records it and moves on to the next visitor. Succeeded is false from construction until
 * Start runs, then stays true unless some visit throws.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Quatalia.Framework.ToolFramework.Domain
{
	//Provides the inheriting object to accept (respond to) an IVisitor.
	[Serializable]
	public class AbstractTask : ITask
	{
		private bool i_Succeeded;
		private IDbTransaction i_Transaction;
		private ITaskStatistics	i_TaskStatistics;

		/// <summary>
		/// Multicast delegates behind the four events. Each is null while no listener is attached,
		/// which is what the Raise methods check for.
		/// </summary>
		private TaskStartedDelegate	i_TaskStartedEvent;
		private TaskEndedDelegate	i_TaskEndedEvent;
		private VisitStartedDelegate i_VisitStartedEvent;
		private VisitEndedDelegate i_VisitEndedEvent;

		public event TaskStartedDelegate TaskStartedListeners 
		{
			// Delegate.Combine with a null current value returns just the new handler, and
			// removing the last handler sets the field back to null.
			add{ TaskStartedEvent = (TaskStartedDelegate)System.Delegate.Combine(TaskStartedEvent, value); }
			remove{ TaskStartedEvent = (TaskStartedDelegate)System.Delegate.Remove(TaskStartedEvent, value); }
		}

		public event TaskEndedDelegate TaskEndedListeners 
		{
			add{TaskEndedEvent = (TaskEndedDelegate)System.Delegate.Combine(TaskEndedEvent, value);}
			remove{TaskEndedEvent = (TaskEndedDelegate)System.Delegate.Remove(TaskEndedEvent, value);}
		}

		public event VisitStartedDelegate VisitStartedListeners
		{
			add{VisitStartedEvent = (VisitStartedDelegate)System.Delegate.Combine(VisitStartedEvent, value);}
			remove{VisitStartedEvent = (VisitStartedDelegate)System.Delegate.Remove(VisitStartedEvent, value);}
		}

		public event VisitEndedDelegate VisitEndedListeners
		{
			add{VisitEndedEvent = (VisitEndedDelegate)System.Delegate.Combine(VisitEndedEvent, value);}
			remove{VisitEndedEvent = (VisitEndedDelegate)System.Delegate.Remove(VisitEndedEvent, value);}
		}


		/// <summary>
		/// Does nothing here; it is virtual so a derived task can commit its Transaction.
		/// </summary>
		public virtual void CommitTransaction()
		{
		}


		/// <summary>
		/// Statistics must be set before Start when a visitor can throw, because the catch appends
		/// to it. An exception from a TaskStarted listener is not caught and leaves Start before
		/// any visitor runs. If two visitors fail, both messages are appended, but only the second
		/// exception reaches TaskEnded.
		/// </summary>
		public virtual void Start(ICollection visitors)
		{
			Exception taskException = null;
			Succeeded = true;
			RaiseTaskStartedEvent();

			//Try within a try and catch, so that exceptions do not hang up the 
			//system within the RaiseTaskStartedEvent and RaiseTaskEndedEvent 
			//event handling code. Event handling code has more protected blocks
			//for consistency.
			foreach(IVisitor visitor in visitors)
			{
				try
				{
					Accept(visitor);
				}
				catch( Exception ex)
				{
					Statistics.ErrorMessage += LogException(ex);
					taskException = ex;
					Succeeded = false;
				}
			}
            
			RaiseTaskEndedEvent(taskException);
		}


		public virtual string DisplayString()
		{
			// Returns object.ToString, which is the runtime type's full name, unless a derived
			// class overrides it.
			return base.ToString();
		}


		public ITaskStatistics Statistics 
		{
			get{ return i_TaskStatistics; }
			set{ i_TaskStatistics = value; }
		}


		public bool Succeeded 
		{
			get{ return i_Succeeded; }
			set{ i_Succeeded = value; }
		}


		public IDbTransaction Transaction 
		{
			get{ return i_Transaction; }
			set{ i_Transaction = value; }
		}


		protected virtual void Accept(IVisitor visitor)
		{
			RaiseVisitStartedEvent();
            
			Exception visitException = null;
				
			try 
			{
				visitor.Visit(this);
			}
			catch( Exception ex)
			{
				visitException = ex;
			}
			finally
			{
				RaiseVisitEndedEvent(visitException);
			}		
		}


		private void RaiseTaskStartedEvent()
		{
			if( TaskStartedEvent != null)
			{
				TaskStartedEvent();
			}
		}


		private void RaiseTaskEndedEvent(Exception ex)
		{
			if (TaskEndedEvent != null)
			{
				TaskEndedEvent(ex);
			}
		}


		private void RaiseVisitStartedEvent()
		{
			if( VisitStartedEvent != null )
			{
				VisitStartedEvent();
			}
		}


		/// <summary>
		/// Listeners see the visit's exception before it is rethrown to Start; a null exception
		/// means the visit completed.
		/// </summary>
		private void RaiseVisitEndedEvent(Exception ex)
		{
			if( VisitEndedEvent != null) 
			{
				VisitEndedEvent(ex);
			}
			
			if( ex != null)
			{
				throw ex;
			}
		}


		/// <summary>
		/// Joins the messages of the exception and each inner exception, each followed by a space.
		/// An outer "load failed" wrapping "timeout" gives "load failed timeout ".
		/// </summary>
		private string LogException(Exception e)
		{
			StringBuilder cableLog = new StringBuilder();

			for(Exception ex = e; ex != null; ex = ex.InnerException)  
			{
				cableLog.Append(ex.Message);
				cableLog.Append(' ');
			}

			return cableLog.ToString();
		}


		private TaskStartedDelegate TaskStartedEvent 
		{
			get{ return i_TaskStartedEvent; }
			set{ i_TaskStartedEvent = value; }
		}


		private TaskEndedDelegate TaskEndedEvent 
		{
			get{ return i_TaskEndedEvent; }
			set{ i_TaskEndedEvent = value; }
		}


		private VisitStartedDelegate VisitStartedEvent
		{
			get{ return i_VisitStartedEvent; }
			set{ i_VisitStartedEvent = value; }
		}


		private VisitEndedDelegate VisitEndedEvent 
		{
			get{ return i_VisitEndedEvent; }
			set{ i_VisitEndedEvent = value; }
		}


		public AbstractTask()
		{
			Succeeded = false;
		}
	}
}
