/*
 * Keeps parsed connection strings in insertion order and derives views from them: the first PDC
 * entry, a failover list sorted by CompareTo, and a list of re-serialized strings. Add parses at
 * once, so a malformed string throws from Add or from the constructors. The views are rebuilt on
 * every read.
 */
using System;
using System.Collections.Generic;

namespace ActiveDirectoryServices {
	[Serializable]
	public class ActiveDirectoryConnectionStrings {
		#region Instance Variables

		List<ActiveDirectoryConnectionString> i_ConnectionStrings;

		#endregion

		#region Methods

		public void Add(string connectionString) {
			ConnectionStrings.Add(new ActiveDirectoryConnectionString(connectionString));
		}

		public List<string> ToList() {
			List<string> resultList = new List<string>();
			foreach (ActiveDirectoryConnectionString connectionString in this.ConnectionStrings) {
				resultList.Add(connectionString.ConnectionString);
			}
			return resultList;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the first entry in insertion order that has IsPDC set, whatever its
		/// UseInFailover value, or null if no entry has it.
		/// </summary>
		public ActiveDirectoryConnectionString PDC {
			get {
				ActiveDirectoryConnectionString result = null;
 				foreach (ActiveDirectoryConnectionString connectionString in this.ConnectionStrings) {
					if (connectionString.IsPDC) {
						result = connectionString;
						break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// A new SortedList is built on each read, ranked by ascending FailoverOrder. Key and value
		/// are the same object. Two failover entries with the same order and the same domain
		/// compare as 0, and Add then throws ArgumentException.
		/// </summary>
		public SortedList<ActiveDirectoryConnectionString, ActiveDirectoryConnectionString> FailoverConnectionStrings {
			get {
				SortedList<ActiveDirectoryConnectionString, ActiveDirectoryConnectionString> result = new SortedList<ActiveDirectoryConnectionString, ActiveDirectoryConnectionString>();
				foreach (ActiveDirectoryConnectionString connectionString in this.ConnectionStrings) {
					if (connectionString.UseInFailover) {
						result.Add(connectionString, connectionString);
					}
				}
				return result;
			}
		}

		private List<ActiveDirectoryConnectionString> ConnectionStrings {
			get { return i_ConnectionStrings; }
			set { i_ConnectionStrings = value; }
		}

		#endregion

		#region Constructors

		public ActiveDirectoryConnectionStrings() {
			this.ConnectionStrings = new List<ActiveDirectoryConnectionString>();
		}

		public ActiveDirectoryConnectionStrings(string connectionString)
			: this() {
				this.Add(connectionString);
		}

		/// <summary>
		/// Each string is parsed in list order; a failure stops the loop at that string.
		/// </summary>
		public ActiveDirectoryConnectionStrings(List<string> connectionStrings)
			: this() {
			foreach (string connectionString in connectionStrings) {
				this.Add(connectionString);
			}
		}

		#endregion
	}
}
