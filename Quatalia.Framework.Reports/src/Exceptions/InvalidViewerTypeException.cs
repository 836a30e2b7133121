/*
 * Defines the error raised when a viewer object of the wrong type is supplied. It is layered over
 * EnterpriseException, with Severity.Unrecoverable as the default severity.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class InvalidViewerTypeException : EnterpriseException
	{
		/// <summary>
		/// There are two slots, {0} for the type received and {1} for the type required. The
		/// parameterless constructor passes the text with both slots unfilled.
		/// </summary>
		public const string MSG_INVALID_VIEWER_TYPE			= " Invalid ReportViewer type '{0}' passed. Viewer must be of type '{1}'. ";

		#region InvalidViewerTypeException
		
		public InvalidViewerTypeException() : base( MSG_INVALID_VIEWER_TYPE,Severity.Unrecoverable )
		{
			
		}

		public InvalidViewerTypeException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		/// <summary>
		/// The explicit severity lets a caller mark this case as less than unrecoverable.
		/// </summary>
		public InvalidViewerTypeException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		public InvalidViewerTypeException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public InvalidViewerTypeException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		public InvalidViewerTypeException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion InvalidViewerTypeException
	}
}
