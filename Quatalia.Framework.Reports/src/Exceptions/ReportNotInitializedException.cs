/*
 * Defines the error raised when a report document is used before it is initialized, deriving from
 * EnterpriseException. Overloads without a severity argument chain to a sibling that supplies
 * Severity.Unrecoverable.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class ReportNotInitializedException : EnterpriseException
	{
		/// <summary>
		/// Unlike the other report error templates, this one has no placeholder, so the
		/// parameterless constructor yields a complete message. The message names RenderOn as one
		/// way to initialize.
		/// </summary>
		public const string MSG_REPORT_NOT_INITIALIZED		= " ReportDocument is not initialized. Use one of the current method's overload or call RenderOn to intialize Report. ";
		
		#region ReportNotInitializedException
		
		public ReportNotInitializedException() : base( MSG_REPORT_NOT_INITIALIZED,Severity.Unrecoverable )
		{
			
		}

		public ReportNotInitializedException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		public ReportNotInitializedException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		public ReportNotInitializedException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public ReportNotInitializedException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		/// <summary>
		/// Rebuilds the exception from serialized data, which the Serializable attribute relies on
		/// when instances are serialized and restored.
		/// </summary>
		public ReportNotInitializedException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion ReportNotInitializedException
	}
}
