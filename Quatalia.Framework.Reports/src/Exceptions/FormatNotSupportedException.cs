/*
 * Defines the reporting error for an unsupported format, built on EnterpriseException. Every
 * constructor that takes no severity argument ends up with Severity.Unrecoverable, either by
 * passing it directly or by chaining to a sibling overload that does.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class FormatNotSupportedException : EnterpriseException
	{
		/// <summary>
		/// The {0} slot takes the format's name. The parameterless constructor hands this text to
		/// the base class without filling that slot.
		/// </summary>
		public const string MSG_FORMAT_NOT_SUPPORTED		= " {0} Format is not supported in this context. Check Quatalia.Framework.Reports \r\n\t\t\t\tdocumentation for more information. ";
		
		#region FormatNotSupportedException
		
		public FormatNotSupportedException() : base( MSG_FORMAT_NOT_SUPPORTED,Severity.Unrecoverable )
		{
			
		}

		public FormatNotSupportedException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		public FormatNotSupportedException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		public FormatNotSupportedException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public FormatNotSupportedException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		/// <summary>
		/// Works with the Serializable attribute so that instances can be rebuilt from serialized
		/// data.
		/// </summary>
		public FormatNotSupportedException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion FormatNotSupportedException
	}
}
