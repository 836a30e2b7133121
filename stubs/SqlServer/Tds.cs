// Stand-in for SQL Server: the TDS 7.4 protocol as Mono's System.Data.SqlClient speaks it: PRELOGIN
// (no encryption), LOGIN7, SQL batches, RPC calls of stored procedures, transaction-manager requests,
// and the result tokens the client reads.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace Quatalia.Stubs.SqlServer
{
	static class Tds
	{
		public const byte SQLBATCH = 0x01, RPC = 0x03, REPLY = 0x04, ATTENTION = 0x06, TRANSACTION = 0x0E, LOGIN7 = 0x10, PRELOGIN = 0x12;
		public const byte COLMETADATA = 0x81, ROW = 0xD1, RETURNSTATUS = 0x79, ERROR = 0xAA, LOGINACK = 0xAD, ENVCHANGE = 0xE3;
		public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
		public const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
		public const byte CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_UPDATE = 0xC5, CMD_EXEC = 0xE0;
		/// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
		public static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		const int PACKET_SIZE = 4096;

		#region Reading

		/// <summary>
		/// Reads a value of the given TYPE_INFO from an RPC parameter: the types the framework sends
		/// (bigint and smallint as INTN, datetime, nvarchar, varbinary).
		/// </summary>
		public static object ReadValue(Reader r)
		{
			byte type = r.U8();
			int len;
			switch (type)
			{
				case 0x26: // INTN
					r.U8(); len = r.U8();
					return len == 0 ? null : len == 2 ? (object)r.I16() : r.I64();
				case 0x6F: // DATETIMN
					r.U8(); len = r.U8();
					return len == 0 ? (object)null : new SqlDateTime(r.I32(), r.I32()).Value;
				case 0xE7: // NVARCHAR
				{
					int max = r.U16(); r.Bytes(5);
					byte[] b = max == 0xFFFF ? r.Plp() : r.UShortBytes();
					return b == null ? null : Encoding.Unicode.GetString(b);
				}
				case 0xA5: // VARBINARY
				{
					int max = r.U16();
					return max == 0xFFFF ? r.Plp() : r.UShortBytes();
				}
				default:
					throw new SqlError(8016, 16, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
			}
		}

		#endregion

		#region Writing

		public static void BVarChar(BinaryWriter w, string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		public static void UsVarChar(BinaryWriter w, string s)
		{
			w.Write((ushort)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		/// <summary>Writes a token with a two-byte length before its body.</summary>
		public static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
		{
			MemoryStream m = new MemoryStream();
			body(new BinaryWriter(m));
			w.Write(token);
			w.Write((ushort)m.Length);
			w.Write(m.ToArray());
		}

		public static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
		{
			Token(w, ENVCHANGE, b => { b.Write(type); BVarChar(b, newValue); BVarChar(b, oldValue); });
		}

		public static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
		{
			Token(w, ENVCHANGE, b => { b.Write(type); b.Write((byte)newValue.Length); b.Write(newValue); b.Write((byte)oldValue.Length); b.Write(oldValue); });
		}

		public static void Done(BinaryWriter w, byte token, ushort status, byte command, long count)
		{
			w.Write(token);
			w.Write(status);
			w.Write((ushort)command);
			w.Write(count);
		}

		public static void Error(BinaryWriter w, SqlError e, string procedure)
		{
			Token(w, ERROR, b =>
			{
				b.Write(e.Number); b.Write(e.State); b.Write(e.Class);
				// The server name is fixed and the line number is always 1, where SQL Server
				// reports its own name and the line of the batch or procedure the error rose on.
				UsVarChar(b, e.Message); BVarChar(b, "127.0.0.1"); BVarChar(b, procedure ?? ""); b.Write(1);
			});
		}

		/// <summary>The TYPE_INFO of a column type.</summary>
		public static void TypeInfo(BinaryWriter w, string type)
		{
			switch (type)
			{
				case "bigint": w.Write((byte)0x26); w.Write((byte)8); break;
				case "int": w.Write((byte)0x26); w.Write((byte)4); break;
				case "smallint": w.Write((byte)0x26); w.Write((byte)2); break;
				case "bit": w.Write((byte)0x68); w.Write((byte)1); break;
				case "datetime": w.Write((byte)0x6F); w.Write((byte)8); break;
				case "timestamp": w.Write((byte)0xAD); w.Write((ushort)8); break;
				// Every type not named above, such as varchar, char or decimal, is described as
				// nvarchar(max) with this collation. SQL Server describes each column by its own
				// type.
				default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(COLLATION); break;
			}
		}

		/// <summary>A value in the form TypeInfo announced for its type.</summary>
		public static void Value(BinaryWriter w, string type, object v)
		{
			switch (type)
			{
				case "bigint": if (v == null) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
				case "int": if (v == null) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
				case "smallint": if (v == null) w.Write((byte)0); else { w.Write((byte)2); w.Write(Convert.ToInt16(v)); } break;
				case "bit": if (v == null) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); } break;
				case "datetime":
					if (v == null) w.Write((byte)0);
					else { SqlDateTime d = new SqlDateTime((DateTime)v); w.Write((byte)8); w.Write(d.DayTicks); w.Write(d.TimeTicks); }
					break;
				case "timestamp": if (v == null) w.Write((ushort)0xFFFF); else { w.Write((ushort)8); w.Write((byte[])v); } break;
				default:
					byte[] b = v == null ? null : Encoding.Unicode.GetBytes(v.ToString());
					if (b == null) { w.Write(ulong.MaxValue); break; }
					w.Write((ulong)b.Length);
					if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
					w.Write(0);
					break;
			}
		}

		public static void ColMetadata(BinaryWriter w, Column[] columns)
		{
			w.Write(COLMETADATA);
			w.Write((ushort)columns.Length);
			foreach (Column c in columns)
			{
				w.Write(c.Type == "timestamp" ? 0x50 : 0);
				w.Write((ushort)(c.Type == "timestamp" ? 0x08 : 0x09));
				TypeInfo(w, c.Type);
				BVarChar(w, c.Name);
			}
		}

		public static void Row(BinaryWriter w, Column[] columns, object[] row)
		{
			w.Write(ROW);
			for (int i = 0; i < columns.Length; i++) Value(w, columns[i].Type, row[i]);
		}

		#endregion

		#region Packets

		/// <summary>Reads one message (its packets up to end-of-message); null when the client has gone.</summary>
		public static byte[] ReadMessage(Stream s, out byte type, out byte status)
		{
			MemoryStream m = new MemoryStream();
			type = 0; status = 0;
			while (true)
			{
				byte[] header = ReadFully(s, 8);
				if (header == null) return null;
				type = header[0];
				status |= header[1];
				byte[] body = ReadFully(s, ((header[2] << 8) | header[3]) - 8);
				if (body == null) return null;
				m.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0) return m.ToArray();
			}
		}

		static byte[] ReadFully(Stream s, int n)
		{
			byte[] b = new byte[n];
			for (int read = 0; read < n; )
			{
				int k = s.Read(b, read, n - read);
				if (k <= 0) return null;
				read += k;
			}
			return b;
		}

		/// <summary>Sends a reply, split into packets.</summary>
		public static void Send(Stream s, byte type, byte[] payload)
		{
			int offset = 0;
			byte id = 1;
			do
			{
				int n = Math.Min(PACKET_SIZE - 8, payload.Length - offset);
				bool last = offset + n >= payload.Length;
				byte[] packet = new byte[n + 8];
				packet[0] = type;
				packet[1] = (byte)(last ? 1 : 0);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				// The SPID and window bytes of each header are left at zero, where SQL Server puts
				// the session's SPID in bytes 4 and 5.
				packet[6] = id++;
				Array.Copy(payload, offset, packet, 8, n);
				s.Write(packet, 0, packet.Length);
				offset += n;
			} while (offset < payload.Length);
			s.Flush();
		}

		#endregion
	}

	/// <summary>Reads little-endian values from a message.</summary>
	class Reader
	{
		readonly byte[] i_Buffer;
		public int Position;

		public Reader(byte[] buffer) { i_Buffer = buffer; }

		public bool AtEnd { get { return Position >= i_Buffer.Length; } }
		public int Remaining { get { return i_Buffer.Length - Position; } }
		public byte U8() { return i_Buffer[Position++]; }
		public ushort U16() { ushort v = BitConverter.ToUInt16(i_Buffer, Position); Position += 2; return v; }
		public short I16() { short v = BitConverter.ToInt16(i_Buffer, Position); Position += 2; return v; }
		public int I32() { int v = BitConverter.ToInt32(i_Buffer, Position); Position += 4; return v; }
		public long I64() { long v = BitConverter.ToInt64(i_Buffer, Position); Position += 8; return v; }

		public byte[] Bytes(int n)
		{
			byte[] b = new byte[n];
			Array.Copy(i_Buffer, Position, b, 0, n);
			Position += n;
			return b;
		}

		public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
		public string BVarChar() { return Unicode(U8()); }

		/// <summary>A USHORTLEN value; 0xFFFF is NULL.</summary>
		public byte[] UShortBytes()
		{
			int n = U16();
			return n == 0xFFFF ? null : Bytes(n);
		}

		/// <summary>A partially length-prefixed value (the MAX types), its chunks joined.</summary>
		public byte[] Plp()
		{
			if (BitConverter.ToUInt64(i_Buffer, Position) == ulong.MaxValue) { Position += 8; return null; }
			Position += 8;
			MemoryStream m = new MemoryStream();
			for (int n = I32(); n != 0; n = I32()) m.Write(Bytes(n), 0, n);
			return m.ToArray();
		}

		/// <summary>Skips the ALL_HEADERS of a batch, RPC or transaction request.</summary>
		public void SkipAllHeaders()
		{
			int total = BitConverter.ToInt32(i_Buffer, Position);
			Position += total;
		}
	}
}
