using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Quatalia.Framework.Domain.IO
{
	/// <summary>
	/// Writes serializable objects one after another to a file and reads them back in the same
	/// order. Reading past the last object raises SerializationException.
	/// </summary>
	public class ObjectStream
	{
		#region Fields
		private FileStream i_Stream;
		private BinaryFormatter i_Formatter = new BinaryFormatter();
		#endregion

		#region Methods
		/// <summary>
		/// Appends the object to the stream; returns the stream so that writes can be chained.
		/// </summary>
		public ObjectStream Write(object graph)
		{
			i_Formatter.Serialize(i_Stream, graph);
			return this;
		}

		/// <summary>
		/// Reads the next object from the stream.
		/// </summary>
		public object Read()
		{
			return i_Formatter.Deserialize(i_Stream);
		}

		public void Close()
		{
			i_Stream.Close();
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Opens the file at path in the given mode (Create to write, Open to read).
		/// </summary>
		public ObjectStream(string path, FileMode mode)
		{
			i_Stream = new FileStream(path, mode);
		}
		#endregion
	}
}
