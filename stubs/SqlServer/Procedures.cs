// Stand-in for SQL Server: the stored procedures the framework calls and the few statements its
// tests send, carried out on the in-memory tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quatalia.Stubs.SqlServer
{
	/// <summary>One procedure call or batch: its parameters and what it returns.</summary>
	class Call
	{
		public Database Db;
		public Transaction Txn;
		public Dictionary<string, object> Params = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>ResultSet and RowCount items, in the order the statements ran.</summary>
		public List<object> Results = new List<object>();

		/// <summary>The value of a parameter, or null when it is NULL or not sent (the default).</summary>
		public object Param(string name)
		{
			object v;
			return Params.TryGetValue(name, out v) ? v : null;
		}

		public long Long(string name) { object v = Param(name); return v == null ? 0 : Convert.ToInt64(v); }

		public string Text(string name) { return (string)Param(name); }

		public object[] Insert(string table, params object[] columnsAndValues)
		{
			Table t = Db.TableNamed(table);
			object[] row = Db.Insert(Txn, t, Pairs(columnsAndValues));
			Results.Add(new RowCount(1, Tds.CMD_INSERT));
			return row;
		}

		public void Update(Table t, object[] row, params object[] columnsAndValues)
		{
			Db.Update(Txn, t, row, Pairs(columnsAndValues));
			Results.Add(new RowCount(1, Tds.CMD_UPDATE));
		}

		public void Select(string table, Func<Table, object[], bool> where, Func<object[], object> orderBy, params string[] columns)
		{
			Table t = Db.TableNamed(table);
			IEnumerable<object[]> rows = t.Rows.Where(r => where(t, r));
			if (orderBy != null) rows = rows.OrderBy(orderBy);
			Results.Add(Db.Select(t, rows.ToList(), columns));
		}

		static Dictionary<string, object> Pairs(object[] columnsAndValues)
		{
			Dictionary<string, object> d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < columnsAndValues.Length; i += 2) d[(string)columnsAndValues[i]] = columnsAndValues[i + 1];
			return d;
		}
	}

	static class Procedures
	{
		/// <summary>Raised by SaveMessage when the row changed since it was read (RAISERROR 50001).</summary>
		public const int ERR_CONTENTION = 50001;

		static readonly Dictionary<string, Action<Call>> c_Procedures = new Dictionary<string, Action<Call>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "AllMessages", AllMessages },
			{ "SaveMessage", SaveMessage },
			{ "LogException", LogException },
			{ "SetExceptionContext", SetExceptionContext },
			{ "ExceptionContextFor", ExceptionContextFor },
			{ "ExceptionsMatchingIDCriteria", ExceptionsMatchingIDCriteria },
			{ "ExceptionsMatchingDateRangeCriteria", ExceptionsMatchingDateRangeCriteria },
			{ "ApplicationStartup", ApplicationStartup },
			{ "ApplicationShutdown", ApplicationShutdown },
			{ "SetApplicationContext", SetApplicationContext },
		};

		public static void Execute(string name, Call call)
		{
			name = name.Trim('[', ']').Replace("dbo.", "");
			Action<Call> proc;
			Table list;
			if (c_Procedures.TryGetValue(name, out proc)) proc(call);
			else if (call.Db.Loaders.TryGetValue(name, out list)) ReferenceValues(call, list);
			else throw new SqlError(2812, 16, "Could not find stored procedure '" + name + "'.");
		}

		static bool Is(Table t, object[] row, string column, object value)
		{
			object v = row[t.Ordinal(column)];
			return v != null && value != null && Convert.ToInt64(v) == Convert.ToInt64(value);
		}

		static bool Like(Table t, object[] row, string column, string pattern)
		{
			if (pattern == null) return true;
			string v = row[t.Ordinal(column)] as string;
			return v != null && v.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		#region Messages

		static void AllMessages(Call call)
		{
			call.Select("Messages", (t, r) => true, r => r[0], "OID", "Text", "timestamp");
		}

		/// <summary>
		/// Inserts a new message (@oid 0 or NULL) or updates the row whose version is @timestamp;
		/// a changed row is a version conflict, a missing one returns no row.
		/// </summary>
		static void SaveMessage(Call call)
		{
			long oid = call.Long("@oid");
			Table t = call.Db.TableNamed("Messages");
			object[] row;
			if (oid <= 0)
				row = call.Insert("Messages", "Text", call.Param("@text"));
			else
			{
				byte[] version = call.Param("@timestamp") as byte[];
				row = t.Rows.FirstOrDefault(r => Is(t, r, "OID", oid));
				if (row == null) return;
				if (version == null || !version.SequenceEqual((byte[])row[t.Ordinal("timestamp")]))
					throw new SqlError(ERR_CONTENTION, 16, "Record has been changed by another user: Messages OID = " + oid + ".");
				call.Update(t, row, "Text", call.Param("@text"));
			}
			object[] saved = row;
			call.Select("Messages", (tt, r) => r == saved, null, "OID", "timestamp");
		}

		#endregion

		#region Exception log

		static readonly string[] EXCEPTION_COLUMNS = { "OID", "Source", "Description", "Severity", "HResult", "DTS", "StackTrace", "User", "Server", "SessionID" };

		/// <summary>Writes an ExceptionLog row and returns its OID.</summary>
		static void LogException(Call call)
		{
			object[] row = call.Insert("ExceptionLog",
				"Source", call.Param("@Source"), "Description", call.Param("@Description"), "Severity", call.Param("@Severity"),
				"HResult", call.Param("@HResult"), "DTS", call.Param("@DTS"), "StackTrace", call.Param("@StackTrace"),
				"User", call.Param("@User"), "Server", call.Param("@Server"), "SessionID", call.Param("@SessionID"));
			call.Select("ExceptionLog", (t, r) => r == row, null, "OID");
		}

		static void SetExceptionContext(Call call)
		{
			call.Insert("ExceptionContexts", "ExceptionID", call.Param("@ExceptionID"), "Key", call.Param("@Key"), "Value", call.Param("@Value"));
		}

		static void ExceptionContextFor(Call call)
		{
			long id = call.Long("@ExceptionID");
			call.Select("ExceptionContexts", (t, r) => Is(t, r, "ExceptionID", id), r => r[0], "ExceptionID", "Key", "Value");
		}

		static void ExceptionsMatchingIDCriteria(Call call)
		{
			long id = call.Long("@ExceptionID");
			call.Select("ExceptionLog", (t, r) => Is(t, r, "OID", id), r => r[0], EXCEPTION_COLUMNS);
		}

		/// <summary>Rows from @StartDate up to (not including) @EndDate; text filters match anywhere, as LIKE '%x%'.</summary>
		static void ExceptionsMatchingDateRangeCriteria(Call call)
		{
			DateTime start = (DateTime)call.Param("@StartDate");
			DateTime end = (DateTime)call.Param("@EndDate");
			call.Select("ExceptionLog", (t, r) =>
			{
				object dts = r[t.Ordinal("DTS")];
				return dts != null && (DateTime)dts >= start && (DateTime)dts < end
					&& Like(t, r, "Description", call.Text("@Description")) && Like(t, r, "StackTrace", call.Text("@StackTrace"))
					&& Like(t, r, "User", call.Text("@User")) && Like(t, r, "Server", call.Text("@Server"))
					&& Like(t, r, "Source", call.Text("@Source"))
					&& (call.Param("@Severity") == null || Is(t, r, "Severity", call.Param("@Severity")));
			}, r => r[0], EXCEPTION_COLUMNS);
		}

		#endregion

		#region Application log

		/// <summary>Records a start and returns the new instance's OID.</summary>
		static void ApplicationStartup(Call call)
		{
			object[] row = call.Insert("ApplicationLog",
				"ApplicationName", call.Param("@ApplicationName"), "ApplicationVersion", call.Param("@ApplicationVersion"),
				"Host", call.Param("@Host"), "StartupParameters", call.Param("@StartupParameters"),
				"StartTime", call.Param("@StartTime"));
			call.Select("ApplicationLog", (t, r) => r == row, null, "OID");
		}

		static void ApplicationShutdown(Call call)
		{
			long oid = call.Long("@OID");
			Table t = call.Db.TableNamed("ApplicationLog");
			foreach (object[] row in t.Rows.Where(r => Is(t, r, "OID", oid)).ToList())
				call.Update(t, row, "FinishTime", call.Param("@FinishTime"));
		}

		/// <summary>Sets a context value of an application instance, replacing the value a key had.</summary>
		static void SetApplicationContext(Call call)
		{
			long id = call.Long("@ApplicationID");
			string key = call.Text("@Key");
			Table t = call.Db.TableNamed("ApplicationContexts");
			object[] row = t.Rows.FirstOrDefault(r => Is(t, r, "ApplicationID", id) && key == (string)r[t.Ordinal("Key")]);
			if (row != null) call.Update(t, row, "Value", call.Param("@Value"));
			else call.Insert("ApplicationContexts", "ApplicationID", id, "Key", key, "Value", call.Param("@Value"));
		}

		#endregion

		/// <summary>A reference-value list: its rows in display order.</summary>
		static void ReferenceValues(Call call, Table list)
		{
			call.Select(list.Name, (t, r) => true, r => Convert.ToInt64(r[list.Ordinal("DisplayOrder")]), "OID", "Version", "Description", "DisplayOrder", "Active");
		}

		#region Statements

		static readonly Regex SET = new Regex(@"^\s*SET\s+\w+(\s*,\s*\w+)*\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex SELECT = new Regex(@"^\s*SELECT\s+(?<cols>.+?)\s+FROM\s+(?<table>[\w.\[\]]+)(\s+WITH\s*\(\s*NOLOCK\s*\))?(\s+WHERE\s+(?<where>.+?))?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex CONDITION = new Regex(@"^\s*(?<col>[\w\[\]]+)\s*=\s*(?<val>@\w+)\s*$");

		/// <summary>
		/// Runs a batch: SET options (taken and ignored), or SELECT columns FROM table [WITH(NOLOCK)]
		/// [WHERE c = @p [AND ...]].
		/// </summary>
		public static void Batch(string sql, Call call)
		{
			Match m;
			if (SET.IsMatch(sql)) return;
			if ((m = SELECT.Match(sql)).Success)
			{
				Table t = call.Db.TableNamed(m.Groups["table"].Value);
				List<Func<object[], bool>> conditions = new List<Func<object[], bool>>();
				if (m.Groups["where"].Success)
					foreach (string part in Regex.Split(m.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
						conditions.Add(Condition(t, part, call));
				string[] cols = m.Groups["cols"].Value.Split(',').Select(c => c.Trim()).ToArray();
				call.Results.Add(call.Db.Select(t, t.Rows.Where(r => conditions.All(c => c(r))).ToList(), cols));
				return;
			}
			// Only a SELECT of plain columns from one table, optionally filtered by WHERE
			// conditions joined with AND, is carried out. Any other statement gets error 102 here,
			// while SQL Server runs any valid T-SQL.
			throw new SqlError(102, 15, "Incorrect syntax near '" + sql.Trim().Split(' ')[0] + "'.");
		}

		static Func<object[], bool> Condition(Table t, string text, Call call)
		{
			Match m = CONDITION.Match(text);
			// Each condition must be a column compared with = to a parameter. A literal, another
			// operator, OR, parentheses or a trailing ORDER BY give error 102 here, though SQL
			// Server accepts them.
			if (!m.Success) throw new SqlError(102, 15, "Incorrect syntax near '" + text.Trim() + "'.");
			int col = t.Ordinal(m.Groups["col"].Value);
			object value = call.Param(m.Groups["val"].Value);
			return r =>
			{
				object v = r[col];
				if (v == null || value == null) return false;
				return v is string ? string.Equals((string)v, value.ToString(), StringComparison.OrdinalIgnoreCase)
					: Convert.ToDecimal(v) == Convert.ToDecimal(value);
			};
		}

		#endregion
	}
}
