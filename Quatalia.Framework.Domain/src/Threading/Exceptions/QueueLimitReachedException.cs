namespace Quatalia.Framework.Domain.Threading.Exceptions;

using System;
using System.Collections;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

/// <summary>
/// Thrown when code attempts to enqueue a new unit of work, but the Queue in the worker pool has reached its maximum size.  Show added data to indicate what the limit is.
/// </summary>
[Serializable()]
public class QueueLimitReachedException : EnterpriseException
{
	/// <summary>
	/// Every constructor passes this fixed message, so callers cannot supply their own text.
	/// </summary>
	private const string DEFAULT_ERROR_MESSAGE = "Worker pool's Queue has reached its maximum size.  No more work can be enqueued until some of the current work is completed.";
	/// <summary>
	/// Context key under which the limit is stored.
	/// </summary>
	private const string CONEXT_QUEUE_SIZE_LIMIT = "QueueSizeLimit";

	/// <summary>
	/// Creates an exception instance with the specified limit for the queue.
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	public QueueLimitReachedException(int limit) : base(DEFAULT_ERROR_MESSAGE)
	{
		// The limit is stored as text, so readers of the context get a string, not an int. Every
		// constructor except the serialization one repeats this call.
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Creates an exception instance with the specified limit and severity.
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	/// <param name="severity">The severity of the problem.</param>
	public QueueLimitReachedException(int limit, Severity severity) : base(DEFAULT_ERROR_MESSAGE, severity)
	{
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Creates an exception instance with the specified limit, severity, and context information. 
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	/// <param name="severity">The severity of the problem</param>
	/// <param name="context">A hashcode collection of context specific details.</param>
	public QueueLimitReachedException(int limit, Severity severity, Hashtable context) : base(DEFAULT_ERROR_MESSAGE, severity, context)
	{
		// Added after the base constructor has received the caller's context.
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Creates an instance of the exception with the specified limit and using the message and inner exception included.
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	/// <param name="innerException">The exception that caused this error.</param>
	public QueueLimitReachedException(int limit, Exception innerException) : base(DEFAULT_ERROR_MESSAGE, innerException)
	{
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Creates an exception instance with the specified limit, inner exception, and severity.
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	/// <param name="innerException">The inner exception that is causing this exception to be thrown.</param>
	/// <param name="severity">The severity of the problem.</param>
	public QueueLimitReachedException(int limit, Exception innerException, Severity severity) : base(DEFAULT_ERROR_MESSAGE, innerException, severity)
	{
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Creates an instance of the exception with the specified parameters and inner exception reference.
	/// </summary>
	/// <param name="limit">Maximum size of the queue.</param>
	/// <param name="innerException">The inner exception that is causing this exception to be thrown.</param>
	/// <param name="severity">The severity of the error.</param>
	/// <param name="context">A hashcode collection of context specific details.</param>
	public QueueLimitReachedException(int limit, Exception innerException, Severity severity, Hashtable context) : base(DEFAULT_ERROR_MESSAGE, innerException, severity, context)
	{
		this.AddContextItem(CONEXT_QUEUE_SIZE_LIMIT, limit.ToString());
	}

	/// <summary>
	/// Constructor provided for serialization support.
	/// </summary>
	/// <param name="info">Information to deserialize.</param>
	/// <param name="context">Context to deserialized.</param>
	public QueueLimitReachedException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
