using System;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A party with a first, middle and last name. Name reads "Last, First Middle" and takes
	/// either that form or the canonical "First Middle Last"; a single word is the first name.
	/// </summary>
	[Serializable]
	public class Person : Party
	{
		#region Constants
		private const string NAME_SEPARATOR = ", ";
		#endregion

		#region Member Variables
		private string i_FirstName = string.Empty;
		private string i_MiddleName = string.Empty;
		private string i_LastName = string.Empty;
		#endregion

		#region Constructors
		public Person()
		{
		}

		public Person(string firstName, string lastName)
			: this(NEW_OID, firstName + " " + lastName)
		{
		}

		/// <summary>
		/// The full name is split as the Name setter does.
		/// </summary>
		public Person(long oid, string fullName)
			: base(oid, NEW_VERSION, fullName)
		{
		}
		#endregion

		#region Properties
		public string FirstName
		{
			get { return i_FirstName; }
			set { i_FirstName = value; }
		}

		public string MiddleName
		{
			get { return i_MiddleName; }
			set { i_MiddleName = value; }
		}

		public string LastName
		{
			get { return i_LastName; }
			set { i_LastName = value; }
		}

		/// <summary>
		/// "First Middle Last", leaving out empty parts.
		/// </summary>
		public string CanonicalName
		{
			get { return Join(" ", FirstName, MiddleName, LastName); }
		}

		/// <summary>
		/// "Last, First Middle", or the one name the person has; empty when there is none.
		/// </summary>
		public override string Name
		{
			get { return Join(NAME_SEPARATOR, LastName, Join(" ", FirstName, MiddleName)); }
			set
			{
				string name = value == null ? string.Empty : value.Trim();
				int comma = name.IndexOf(',');
				string lastName = string.Empty;
				if (comma >= 0)
				{
					lastName = name.Substring(0, comma).Trim();
					name = name.Substring(comma + 1).Trim();
				}
				string[] words = name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				FirstName = words.Length > 0 ? words[0] : string.Empty;
				if (comma < 0 && words.Length > 1)
				{
					// "First [Middle ...] Last": the last word is the last name.
					lastName = words[words.Length - 1];
					Array.Resize(ref words, words.Length - 1);
				}
				MiddleName = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : string.Empty;
				LastName = lastName;
			}
		}
		#endregion

		#region Methods
		private static string Join(string separator, params string[] parts)
		{
			string joined = string.Empty;
			foreach (string part in parts)
			{
				if (part != null && part.Trim().Length > 0)
				{
					joined = joined.Length == 0 ? part : joined + separator + part;
				}
			}
			return joined;
		}
		#endregion
	}
}
