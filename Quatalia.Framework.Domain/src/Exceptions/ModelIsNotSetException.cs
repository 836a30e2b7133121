using System.Runtime.Serialization;
namespace Quatalia.Framework.Domain.Exceptions
{
	#region References

	#endregion

	/// <summary>
	/// Indicates that a model is not set.
	/// </summary>
	[System.Serializable]
	public class ModelIsNotSetException : EnterpriseException
	{
		/// <summary>
		/// Initializes a new instance of the ModelIsNotSetException class.
		/// </summary>
		public ModelIsNotSetException()
			: base()
		{
		}
		/// <summary>
		/// Initializes a new instance of the ModelIsNotSetException class 
		/// with a specified error message.
		/// </summary>
		/// <param name="message"></param>
		public ModelIsNotSetException( string message )
			: base( message )
		{
		}
		/// <summary>
		/// Initializes a new instance of the ModelIsNotSetException class, 
		/// with a reference to the InnerException that is the cause of this exception.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public ModelIsNotSetException( string message, System.Exception innerException )
			: base( message, innerException )
		{
		}
		/// <summary>
		/// Initializes a new instance of the ModelIsNotSetException class 
		/// with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public ModelIsNotSetException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
			: base( info, context )
		{
		}
	}
}
