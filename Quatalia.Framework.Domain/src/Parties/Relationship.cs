using System;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A directed relationship of a type from the first party to the second.
	/// </summary>
	[Serializable]
	public class Relationship : PersistentModel
	{
		#region Member Variables
		private RelationshipType i_Type;
		private Party i_FirstParty;
		private Party i_SecondParty;
		#endregion

		#region Constructors
		/// <summary>
		/// A relationship without type or parties, for serialization.
		/// </summary>
		public Relationship()
		{
		}

		public Relationship(RelationshipType type, Party firstParty, Party secondParty)
			: this(NEW_OID, NEW_VERSION, type, firstParty, secondParty)
		{
		}

		public Relationship(long oid, byte[] version, RelationshipType type, Party firstParty, Party secondParty)
			: base(oid, version)
		{
			Type = type;
			FirstParty = firstParty;
			SecondParty = secondParty;
		}
		#endregion

		#region Properties
		public virtual RelationshipType Type
		{
			get { return i_Type; }
			set { i_Type = value; }
		}

		/// <summary>
		/// The party from which the relationship arises.
		/// </summary>
		public Party FirstParty
		{
			get { return i_FirstParty; }
			set { i_FirstParty = value; }
		}

		/// <summary>
		/// The party to which the relationship extends.
		/// </summary>
		public Party SecondParty
		{
			get { return i_SecondParty; }
			set { i_SecondParty = value; }
		}
		#endregion
	}
}
