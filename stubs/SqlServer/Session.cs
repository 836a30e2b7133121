// Stand-in for SQL Server: one client connection, from PRELOGIN and LOGIN7 to the requests it
// sends, each carried out on the shared in-memory database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Quatalia.Stubs.SqlServer
{
	class Session
	{
		readonly TcpClient i_Client;
		readonly Database i_Db;
		Transaction i_Txn;

		public Session(TcpClient client, Database db)
		{
			i_Client = client;
			i_Db = db;
		}

		public void Run()
		{
			Stream s = i_Client.GetStream();
			try
			{
				byte type, status;
				byte[] message;
				while ((message = Tds.ReadMessage(s, out type, out status)) != null)
				{
					// RESETCONNECTION / RESETCONNECTIONSKIPTRAN: a pooled connection is used again.
					if ((status & 0x18) != 0) Reset((status & 0x10) != 0);
					MemoryStream reply = new MemoryStream();
					BinaryWriter w = new BinaryWriter(reply);
					switch (type)
					{
						case Tds.PRELOGIN: PreLogin(w); break;
						case Tds.LOGIN7: if (!Login(new Reader(message), w)) { Tds.Send(s, Tds.REPLY, reply.ToArray()); return; } break;
						case Tds.SQLBATCH: Batch(new Reader(message), w); break;
						case Tds.RPC: Rpc(new Reader(message), w); break;
						case Tds.TRANSACTION: TransactionRequest(new Reader(message), w); break;
						case Tds.ATTENTION: Tds.Done(w, Tds.DONE, Tds.DONE_ATTN, 0, 0); break;
						default: throw new IOException("Unexpected packet type " + type);
					}
					Tds.Send(s, Tds.REPLY, reply.ToArray());
				}
			}
			catch (Exception e)
			{
				if (!(e is IOException)) Console.Error.WriteLine(e);
			}
			finally
			{
				Reset(false);
				i_Client.Close();
			}
		}

		void Reset(bool keepTransaction)
		{
			lock (i_Db.Lock)
			{
				if (i_Txn != null && !keepTransaction)
				{
					i_Db.Rollback(i_Txn);
					i_Txn = null;
				}
			}
		}

		/// <summary>Answers PRELOGIN: version 11.0, encryption not supported, default instance, no MARS.</summary>
		void PreLogin(BinaryWriter w)
		{
			byte[][] options = { new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				w.Write((byte)i);
				w.Write((byte)(offset >> 8)); w.Write((byte)offset);
				w.Write((byte)0); w.Write((byte)options[i].Length);
				offset += options[i].Length;
			}
			w.Write((byte)0xFF);
			foreach (byte[] o in options) w.Write(o);
		}

		/// <summary>Checks user, password and database of LOGIN7 against the data file.</summary>
		bool Login(Reader r, BinaryWriter w)
		{
			Func<int, string> field = at =>
			{
				r.Position = at;
				int offset = r.U16(), chars = r.U16();
				r.Position = offset;
				return r.Unicode(chars);
			};
			string user = field(40);
			r.Position = 44;
			int pOffset = r.U16(), pChars = r.U16();
			r.Position = pOffset;
			byte[] p = r.Bytes(pChars * 2);
			for (int i = 0; i < p.Length; i++) { byte b = (byte)(p[i] ^ 0xA5); p[i] = (byte)((b << 4) | (b >> 4)); }
			string password = Encoding.Unicode.GetString(p);
			string database = field(68);
			if (database.Length == 0) database = i_Db.Name;

			SqlError error = null;
			if (!i_Db.Logins.Any(l => l.User == user && l.Password == password))
				error = new SqlError(18456, 14, "Login failed for user '" + user + "'.");
			else if (!string.Equals(database, i_Db.Name, StringComparison.OrdinalIgnoreCase))
				error = new SqlError(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
			if (error != null)
			{
				Console.WriteLine("login refused: " + error.Message);
				Tds.Error(w, error, null);
				Tds.Done(w, Tds.DONE, Tds.DONE_ERROR, 0, 0);
				return false;
			}
			Tds.EnvChange(w, 1, i_Db.Name, "master");
			Tds.EnvChange(w, 2, "us_english", "");
			Tds.EnvChange(w, 7, Tds.COLLATION, new byte[0]);
			Tds.Token(w, Tds.LOGINACK, b =>
			{
				b.Write((byte)1);
				b.Write(new byte[] { 0x74, 0, 0, 0x04 });
				Tds.BVarChar(b, "Microsoft SQL Server");
				b.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
			});
			// The packet size is always reported as 4096, whatever size LOGIN7 asked for, while
			// SQL Server takes the size the client requests.
			Tds.EnvChange(w, 4, "4096", "4096");
			Tds.Done(w, Tds.DONE, 0, 0, 0);
			return true;
		}

		void Batch(Reader r, BinaryWriter w)
		{
			r.SkipAllHeaders();
			string sql = r.Unicode((int)(r.Remaining / 2));
			Call call = NewCall();
			Console.WriteLine("batch: " + sql);
			try
			{
				lock (i_Db.Lock) Procedures.Batch(sql, call);
				Results(w, call, Tds.DONE, true);
			}
			catch (SqlError e)
			{
				Results(w, call, Tds.DONE, false);
				Tds.Error(w, e, null);
				Tds.Done(w, Tds.DONE, Tds.DONE_ERROR, 0, 0);
			}
		}

		/// <summary>
		/// Runs a stored procedure call; sp_executesql (id 10) runs its statement with the parameters
		/// that follow.
		/// </summary>
		void Rpc(Reader r, BinaryWriter w)
		{
			r.SkipAllHeaders();
			int length = r.U16();
			string name = length == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Unicode(length);
			r.U16();
			Call call = NewCall();
			List<string> order = new List<string>();
			try
			{
				while (!r.AtEnd)
				{
					string param = r.BVarChar();
					// The parameter's status flags are read and dropped, as are the call's option
					// flags before the loop. So an output parameter never comes back in a
					// RETURNVALUE token here, unlike SQL Server.
					r.U8();
					object value = Tds.ReadValue(r);
					if (param.Length == 0) param = "@" + order.Count;
					order.Add(param);
					call.Params[param] = value;
				}
				Console.WriteLine("exec " + name + " " + string.Join(", ", order.Select(p => p + "=" + Show(call.Params[p]))));
				lock (i_Db.Lock)
				{
					if (name == "sp_executesql") Procedures.Batch((string)call.Params[order[0]], call);
					else Procedures.Execute(name, call);
				}
				Results(w, call, Tds.DONEINPROC, false);
				w.Write(Tds.RETURNSTATUS);
				w.Write(0);
				Tds.Done(w, Tds.DONEPROC, 0, Tds.CMD_EXEC, 0);
			}
			catch (SqlError e)
			{
				Console.WriteLine("error " + e.Number + ": " + e.Message);
				Results(w, call, Tds.DONEINPROC, false);
				Tds.Error(w, e, name);
				w.Write(Tds.RETURNSTATUS);
				w.Write(-6);
				Tds.Done(w, Tds.DONEPROC, Tds.DONE_ERROR, Tds.CMD_EXEC, 0);
			}
		}

		static string Show(object v)
		{
			if (v == null) return "NULL";
			if (v is byte[]) return "0x" + BitConverter.ToString((byte[])v).Replace("-", "");
			string text = v is string ? "'" + v + "'" : v.ToString();
			return text.Length > 80 ? text.Substring(0, 77) + "..." : text;
		}

		/// <summary>Begin, commit and rollback of local transactions (SqlTransaction).</summary>
		void TransactionRequest(Reader r, BinaryWriter w)
		{
			r.SkipAllHeaders();
			ushort request = r.U16();
			lock (i_Db.Lock)
			{
				if (request == 5)
				{
					Begin(w);
				}
				else if (request == 7 || request == 8)
				{
					if (i_Txn == null)
					{
						Tds.Error(w, new SqlError(request == 7 ? 3902 : 3903, 16, "The " + (request == 7 ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION."), null);
						Tds.Done(w, Tds.DONE, Tds.DONE_ERROR, 0, 0);
						return;
					}
					if (request == 8) i_Db.Rollback(i_Txn);
					Console.WriteLine((request == 7 ? "commit" : "rollback") + " transaction " + i_Txn.Id);
					Tds.EnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(i_Txn.Id));
					i_Txn = null;
				}
				else
				{
					// Only begin, commit and rollback are carried out. A savepoint or any other
					// transaction-manager request gets this error here, while SQL Server carries
					// them out.
					Tds.Error(w, new SqlError(8526, 16, "Transaction request " + request + " is not supported by the stand-in."), null);
					Tds.Done(w, Tds.DONE, Tds.DONE_ERROR, 0, 0);
					return;
				}
			}
			Tds.Done(w, Tds.DONE, 0, 0, 0);
		}

		void Begin(BinaryWriter w)
		{
			i_Txn = i_Db.Begin();
			Console.WriteLine("begin transaction " + i_Txn.Id);
			Tds.EnvChange(w, 8, BitConverter.GetBytes(i_Txn.Id), new byte[0]);
			Tds.Done(w, Tds.DONE, 0, 0, 0);
		}

		Call NewCall()
		{
			return new Call { Db = i_Db, Txn = i_Txn };
		}

		/// <summary>
		/// Writes the result sets and counts of a call, each closed by a DONE-kind token; a batch
		/// ends with a final DONE.
		/// </summary>
		void Results(BinaryWriter w, Call call, byte done, bool final)
		{
			for (int i = 0; i < call.Results.Count; i++)
			{
				ushort more = final && i == call.Results.Count - 1 ? (ushort)0 : Tds.DONE_MORE;
				ResultSet rs = call.Results[i] as ResultSet;
				if (rs != null)
				{
					Tds.ColMetadata(w, rs.Columns);
					foreach (object[] row in rs.Rows) Tds.Row(w, rs.Columns, row);
					Tds.Done(w, done, (ushort)(more | Tds.DONE_COUNT), Tds.CMD_SELECT, rs.Rows.Count);
				}
				else
				{
					RowCount rc = (RowCount)call.Results[i];
					Tds.Done(w, done, (ushort)(more | Tds.DONE_COUNT), rc.Command, rc.Count);
				}
			}
			if (final && call.Results.Count == 0) Tds.Done(w, Tds.DONE, 0, 0, 0);
		}
	}
}
