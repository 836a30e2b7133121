using System;
using System.Runtime.Serialization;

namespace Quatalia.Framework.Rules
{	
	/// <summary>
	/// Summary description for InvalidOperatorException.
	/// </summary>
	[Serializable]
	public class InvalidOperatorNameException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidOperatorNameException()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidOperatorNameException(string message):
			base(message)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidOperatorNameException(string message, Exception innerException):
			base(message,innerException)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidOperatorNameException(SerializationInfo info, StreamingContext context):
			base(info,context)
		{
		}
	}
}
