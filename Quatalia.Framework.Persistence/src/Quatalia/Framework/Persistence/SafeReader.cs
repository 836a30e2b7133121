using System;
using System.Data.SqlClient;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Reads the rows of a SqlDataReader by column name. A NULL column reads as the type's default
	/// (0, false, DateTime.MinValue, null) instead of throwing.
	/// </summary>
	public class SafeReader
	{
		#region Fields
		private SqlDataReader i_Reader;
		#endregion

		#region Properties

		/// <summary>
		/// The number of columns in the current row.
		/// </summary>
		public int FieldCount
		{
			get { return i_Reader.FieldCount; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Moves to the next row; false when there is none.
		/// </summary>
		public bool Read()
		{
			return i_Reader.Read();
		}

		public void Close()
		{
			i_Reader.Close();
		}

		public long GetInt64(string name)
		{
			object value = ValueOf(name);
			return (value == null) ? 0 : Convert.ToInt64(value);
		}

		public bool GetBoolean(string name)
		{
			object value = ValueOf(name);
			return (value == null) ? false : Convert.ToBoolean(value);
		}

		public DateTime GetDateTime(string name)
		{
			object value = ValueOf(name);
			return (value == null) ? DateTime.MinValue : Convert.ToDateTime(value);
		}

		public string GetString(string name)
		{
			object value = ValueOf(name);
			return (value == null) ? null : Convert.ToString(value);
		}

		/// <summary>
		/// Reads a timestamp (rowversion) column as its bytes.
		/// </summary>
		public byte[] GetRowVersion(string name)
		{
			return ValueOf(name) as byte[];
		}

		/// <summary>
		/// The named column's value, with DBNull turned into null.
		/// </summary>
		private object ValueOf(string name)
		{
			object value = i_Reader[name];
			return (value == DBNull.Value) ? null : value;
		}
		#endregion

		#region Constructors

		public SafeReader(SqlDataReader reader)
		{
			i_Reader = reader;
		}
		#endregion
	}
}
