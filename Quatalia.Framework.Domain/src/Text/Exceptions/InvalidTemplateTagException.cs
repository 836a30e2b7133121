/*
 * Signals an invalid template tag as an EnterpriseException. Each constructor passes its arguments
 * unchanged to the base constructor with the same signature, so message, severity, context table
 * and inner exception are all handled in EnterpriseException. The SerializationInfo constructor
 * lets the exception be rebuilt when it is deserialized.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Text.Exceptions
{
	/// <summary>
	/// Summary description for InvalidTemplateTagException.
	/// </summary>
	[Serializable]
	public class InvalidTemplateTagException: EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// The overloads differ only in which of severity, context and inner exception they supply.
		/// </summary>
		public InvalidTemplateTagException(string message): base(message)
		{
		}

		public InvalidTemplateTagException(string message, Severity severity): base(message, severity)
		{
		}

		public InvalidTemplateTagException(string message, Severity severity, Hashtable context): base(message, severity, context)
		{
		}

		public InvalidTemplateTagException(string message, Exception innerException): base(message, innerException)
		{
		}

		public InvalidTemplateTagException(string message, Exception innerException, Severity severity): base(message, innerException, severity)
		{
		}

		public InvalidTemplateTagException(string message, Exception innerException, Severity severity, Hashtable context): base(message, innerException, severity, context)
		{
		}	
	
		/// <summary>
		/// This schmucky little constructor is required for remoting to work.
		/// </summary>
		public InvalidTemplateTagException(SerializationInfo info, StreamingContext context): base(info, context) 
		{
		}		
		#endregion
	}
}
