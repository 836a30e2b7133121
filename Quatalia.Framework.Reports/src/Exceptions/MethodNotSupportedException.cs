/*
 * Defines the error raised when a report method cannot be used in the current context, pointing
 * the caller to another overload. It derives from EnterpriseException and assumes
 * Severity.Unrecoverable unless a severity is given.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class MethodNotSupportedException : EnterpriseException
	{
		/// <summary>
		/// {0} takes the method name. The literal embeds a line break and tab indentation, which
		/// appear inside the message text.
		/// </summary>
		public const string MSG_METHOD_NOT_SUPPORTED		= " {0} method is not supported in this context. Use respective overloaded method or check \r\n\t\t\t   Quatalia.Framework.Reports documentation. ";

		
		#region MethodNotSupportedException
		
		public MethodNotSupportedException() : base( MSG_METHOD_NOT_SUPPORTED, Severity.Unrecoverable )
		{
			
		}

		public MethodNotSupportedException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		public MethodNotSupportedException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		/// <summary>
		/// Chains to the three-argument form so that the inner-exception path and the default
		/// severity meet in one constructor.
		/// </summary>
		public MethodNotSupportedException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public MethodNotSupportedException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		public MethodNotSupportedException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion MethodNotSupportedException
	}
}
