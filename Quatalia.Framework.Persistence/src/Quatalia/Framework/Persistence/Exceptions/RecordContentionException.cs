using System;
using System.Runtime.Serialization;

namespace Quatalia.Framework.Persistence.Exceptions
{
	/// <summary>
	/// The exception that is thrown when a save presents a version other than the stored one:
	/// someone else changed the record since it was read. The broker may attach the record as it
	/// is now stored in UpdatedObject.
	/// </summary>
	[Serializable]
	public class RecordContentionException : PersistenceException
	{
		#region Properties

		/// <summary>
		/// The object as it is currently stored, or null when the broker did not reload it.
		/// </summary>
		public object UpdatedObject
		{
			get { return i_UpdatedObject; }
			set { i_UpdatedObject = value; }
		}
		private object i_UpdatedObject;
		#endregion Properties

		#region Constructors

		public RecordContentionException(string message, Exception innerException) : base(message, innerException) { }

		// This constructor is needed for serialization.
		public RecordContentionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion Constructors
	}
}
