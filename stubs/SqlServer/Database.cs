// Stand-in for SQL Server: the in-memory database behind the TDS stand-in. Tables and seed rows come
// from the data file; local transactions keep an undo list and roll back for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quatalia.Stubs.SqlServer
{
	/// <summary>A column of a table or result set. Types: bigint, int, smallint, bit, nvarchar, datetime, timestamp.</summary>
	class Column
	{
		public string Name;
		public string Type;
		public bool Identity;

		public Column(string name, string type) { Name = name; Type = type; }
	}

	/// <summary>Rows of one SELECT (or one procedure result).</summary>
	class ResultSet
	{
		public Column[] Columns;
		public List<object[]> Rows = new List<object[]>();
	}

	/// <summary>The count of one INSERT/UPDATE/DELETE statement.</summary>
	class RowCount
	{
		public int Count;
		public byte Command;

		public RowCount(int count, byte command) { Count = count; Command = command; }
	}

	/// <summary>An error raised by a statement, sent as an ERROR token.</summary>
	class SqlError : Exception
	{
		public int Number;
		public byte Class;
		public byte State;

		public SqlError(int number, byte cls, string message) : base(message) { Number = number; Class = cls; State = 1; }
	}

	class Table
	{
		public string Name;
		public List<Column> Columns = new List<Column>();
		public List<object[]> Rows = new List<object[]>();
		public long NextIdentity = 1;

		public int Ordinal(string column)
		{
			int i = Columns.FindIndex(c => string.Equals(c.Name, column.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
			if (i < 0) throw new SqlError(207, 16, "Invalid column name '" + column + "'.");
			return i;
		}
	}

	/// <summary>A local transaction: the undo steps of the changes made in it.</summary>
	class Transaction
	{
		public long Id;
		public List<Action> Undo = new List<Action>();
	}

	class Login
	{
		public string User;
		public string Password;
	}

	class Database
	{
		public readonly object Lock = new object();
		public string Name;
		public List<Login> Logins = new List<Login>();
		public Dictionary<string, Table> Tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Reference-value tables and the procedure that loads each.</summary>
		public Dictionary<string, Table> Loaders = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
		long i_Version = 0x7D0;
		long i_Transaction;

		/// <summary>Reads the tables, logins and seed rows of the data file.</summary>
		public static Database Load(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			Database db = new Database();
			db.Name = doc.DocumentElement.GetAttribute("name");
			foreach (XmlElement login in doc.DocumentElement.SelectNodes("login"))
				db.Logins.Add(new Login { User = login.GetAttribute("user"), Password = login.GetAttribute("password") });
			foreach (XmlElement t in doc.DocumentElement.SelectNodes("table"))
			{
				Table table = new Table { Name = t.GetAttribute("name") };
				foreach (XmlElement c in t.SelectNodes("column"))
					table.Columns.Add(new Column(c.GetAttribute("name"), c.GetAttribute("type")) { Identity = c.GetAttribute("identity") == "true" });
				db.Tables.Add(table.Name, table);
				if (t.HasAttribute("loader")) db.Loaders.Add(t.GetAttribute("loader"), table);
				foreach (XmlElement r in t.SelectNodes("row"))
				{
					Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					foreach (XmlAttribute a in r.Attributes)
						values[a.Name] = Parse(table.Columns[table.Ordinal(a.Name)].Type, a.Value);
					db.Insert(null, table, values);
				}
			}
			return db;
		}

		static object Parse(string type, string text)
		{
			switch (type)
			{
				case "bigint": return long.Parse(text);
				case "int": return int.Parse(text);
				case "smallint": return short.Parse(text);
				case "bit": return text == "1" || text.ToLowerInvariant() == "true";
				case "datetime": return DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
				default: return text;
			}
		}

		public Table TableNamed(string name)
		{
			Table t;
			if (!Tables.TryGetValue(name.Trim('[', ']').Replace("dbo.", ""), out t))
				throw new SqlError(208, 16, "Invalid object name '" + name + "'.");
			return t;
		}

		/// <summary>A new rowversion value, as SQL Server's @@DBTS: eight bytes, big-endian.</summary>
		byte[] NextVersion()
		{
			byte[] v = BitConverter.GetBytes(++i_Version);
			Array.Reverse(v);
			return v;
		}

		public Transaction Begin()
		{
			return new Transaction { Id = ++i_Transaction };
		}

		public void Rollback(Transaction txn)
		{
			for (int i = txn.Undo.Count - 1; i >= 0; i--) txn.Undo[i]();
			txn.Undo.Clear();
		}

		/// <summary>Inserts a row: identity and timestamp columns are filled in, missing ones are NULL.</summary>
		public object[] Insert(Transaction txn, Table table, IDictionary<string, object> values)
		{
			object[] row = new object[table.Columns.Count];
			for (int i = 0; i < row.Length; i++)
			{
				Column c = table.Columns[i];
				object v;
				if (values.TryGetValue(c.Name, out v) && v != null) row[i] = v;
				if (c.Identity)
				{
					if (row[i] == null) row[i] = table.NextIdentity;
					table.NextIdentity = Math.Max(table.NextIdentity, Convert.ToInt64(row[i]) + 1);
				}
				if (c.Type == "timestamp") row[i] = NextVersion();
			}
			table.Rows.Add(row);
			if (txn != null) txn.Undo.Add(() => table.Rows.Remove(row));
			return row;
		}

		/// <summary>Updates a row in place; a timestamp column gets a new version.</summary>
		public void Update(Transaction txn, Table table, object[] row, IDictionary<string, object> values)
		{
			object[] before = (object[])row.Clone();
			foreach (KeyValuePair<string, object> v in values) row[table.Ordinal(v.Key)] = v.Value;
			for (int i = 0; i < row.Length; i++)
				if (table.Columns[i].Type == "timestamp") row[i] = NextVersion();
			if (txn != null) txn.Undo.Add(() => Array.Copy(before, row, row.Length));
		}

		/// <summary>Picks the named columns of the rows given.</summary>
		public ResultSet Select(Table table, IEnumerable<object[]> rows, params string[] columns)
		{
			int[] ordinals = columns.Select(table.Ordinal).ToArray();
			ResultSet rs = new ResultSet { Columns = ordinals.Select(o => table.Columns[o]).ToArray() };
			foreach (object[] row in rows) rs.Rows.Add(ordinals.Select(o => row[o]).ToArray());
			return rs;
		}
	}
}
