/*
 * Defines the error for a report parameter whose name matches no field on the report. Constructors
 * without a severity argument default to Severity.Unrecoverable, and the shorter overloads chain
 * to their fuller siblings before reaching EnterpriseException.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class InvalidParameterException : EnterpriseException
	{
		/// <summary>
		/// The template puts the parameter name in {0}. The parameterless constructor passes it on
		/// unformatted.
		/// </summary>
		public const string MSG_PARAMETER_INCORRECT			= " Invalid Parameter '{0}' passed to the report. Make sure that parameter is one of the fields on the report, with exact name.";

		
		#region InvalidParameterException
		
		public InvalidParameterException() : base(MSG_PARAMETER_INCORRECT,Severity.Unrecoverable)
		{
			
		}

		public InvalidParameterException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		public InvalidParameterException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		/// <summary>
		/// Keeps the inner exception as the cause while fixing the severity at Unrecoverable.
		/// </summary>
		public InvalidParameterException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public InvalidParameterException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		public InvalidParameterException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion InvalidParameterException
	}
}
