/*
 * Defines the error raised when a report provider cannot be loaded, and its message directs the
 * reader to the configuration file. Overloads without a severity argument default to
 * Severity.Unrecoverable.
 */
using System;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Reports.Exceptions
{
	[ Serializable ]
	public class ProviderNotLoadedException : EnterpriseException
	{
		/// <summary>
		/// {0} is meant to hold the text of the underlying load error. The parameterless
		/// constructor leaves it unfilled.
		/// </summary>
		public const string MSG_NOT_LOADED			= "The report provider could not be loaded because of the following error: {0}.\r\nCheck the configuration file to ensure the proper settings have been created.";

		
		#region ProviderNotLoadedException
		
		public ProviderNotLoadedException() : base( MSG_NOT_LOADED,Severity.Unrecoverable )
		{
		}

		public ProviderNotLoadedException( string message ) : this( message,Severity.Unrecoverable )
		{
			
		}

		public ProviderNotLoadedException( string message, Severity severity ) : base( message,severity )
		{
			
		}

		/// <summary>
		/// Fits the case of wrapping the failure that stopped the provider from loading, so that
		/// the original failure travels with this one as its inner exception.
		/// </summary>
		public ProviderNotLoadedException( string message, Exception innerException ) : this( message, innerException, Severity.Unrecoverable )
		{
		}

		public ProviderNotLoadedException( string message, Exception innerException, Severity severity ) : base( message,innerException,severity )
		{

		}

		public ProviderNotLoadedException( SerializationInfo info, StreamingContext context ) : base( info ,context )
		{

		}
		
		#endregion ProviderNotLoadedException
	}
}
