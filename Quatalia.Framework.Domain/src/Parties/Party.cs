using System;
using System.Collections;
using System.Collections.Generic;

using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A person or an organization: a name, typed contact points (at most one is looked up per
	/// type) and relationships with other parties.
	/// </summary>
	[Serializable]
	public class Party : PersistentModel
	{
		#region Member Variables
		private string i_Name = string.Empty;
		private List<ContactPoint> i_ContactPoints = new List<ContactPoint>();
		private List<Relationship> i_Relationships = new List<Relationship>();
		#endregion

		#region Constructors
		public Party()
		{
		}

		public Party(string name)
			: this(NEW_OID, NEW_VERSION, name)
		{
		}

		public Party(long oid, byte[] version, string name)
			: base(oid, version)
		{
			Name = name;
		}
		#endregion

		#region Properties
		public virtual string Name
		{
			get { return i_Name; }
			set { i_Name = value; }
		}

		public List<ContactPoint> ContactPoints
		{
			get { return i_ContactPoints; }
		}

		public List<Relationship> Relationships
		{
			get { return i_Relationships; }
		}
		#endregion

		#region Contact Point Methods
		/// <summary>
		/// Adds the contact point and returns it.
		/// </summary>
		public ContactPoint AddContactPoint(ContactPoint contactPoint)
		{
			ContactPoints.Add(contactPoint);
			return contactPoint;
		}

		/// <summary>
		/// Removes the contact point and returns it.
		/// </summary>
		public ContactPoint RemoveContactPoint(ContactPoint contactPoint)
		{
			ContactPoints.Remove(contactPoint);
			return contactPoint;
		}

		public bool HasContactPoint(ContactPoint contactPoint)
		{
			return ContactPoints.Contains(contactPoint);
		}

		/// <summary>
		/// The first contact point of the type, or null.
		/// </summary>
		public ContactPoint FindContactPoint(TypeOfContactPoint type)
		{
			ArrayList found = FindContactPoints(type);
			return found.Count == 0 ? null : (ContactPoint)found[0];
		}

		/// <summary>
		/// Every contact point of the type.
		/// </summary>
		public ArrayList FindContactPoints(TypeOfContactPoint type)
		{
			ArrayList found = new ArrayList();
			foreach (ContactPoint contactPoint in ContactPoints)
			{
				if (contactPoint.Type != null && contactPoint.Type.Equals(type))
				{
					found.Add(contactPoint);
				}
			}
			return found;
		}

		/// <summary>
		/// The contact points that are of the class T.
		/// </summary>
		public List<T> AllContactPoints<T>() where T : ContactPoint
		{
			List<T> all = new List<T>();
			foreach (ContactPoint contactPoint in ContactPoints)
			{
				if (contactPoint is T)
				{
					all.Add((T)contactPoint);
				}
			}
			return all;
		}

		/// <summary>
		/// Sets the address on the contact point of the type, adding that contact point when the
		/// party has none, and returns the address.
		/// </summary>
		public Address AddAddress(string typeOfContactPoint, Address address)
		{
			ContactPointOfType(typeOfContactPoint).Address = address;
			return address;
		}

		public PhoneNumber AddPhoneNumber(string typeOfContactPoint, PhoneNumber phoneNumber)
		{
			ContactPointOfType(typeOfContactPoint).Phone = phoneNumber;
			return phoneNumber;
		}

		public EMailAddress AddEmailAddress(string typeOfContactPoint, EMailAddress emailAddress)
		{
			ContactPointOfType(typeOfContactPoint).EMailAddress = emailAddress;
			return emailAddress;
		}

		/// <summary>
		/// Takes the address off the contact point of the type; the contact point stays.
		/// </summary>
		public void RemoveAddress(string typeOfContactPoint)
		{
			ContactPoint contactPoint = FindContactPoint(TypeOfContactPoint.With(typeOfContactPoint));
			if (contactPoint != null)
			{
				contactPoint.RemoveAddress();
			}
		}

		/// <summary>
		/// The address of the contact point of the type; null when the party has no such contact
		/// point.
		/// </summary>
		/// <exception cref="Exceptions.ContactURINotFoundException">The contact point has no address.</exception>
		public Address AddressFor(string typeOfContactPoint)
		{
			ContactPoint contactPoint = FindContactPoint(TypeOfContactPoint.With(typeOfContactPoint));
			return contactPoint == null ? null : contactPoint.Address;
		}

		/// <exception cref="Exceptions.ContactURINotFoundException">The contact point has no e-mail address.</exception>
		public EMailAddress EmailAddressFor(string typeOfContactPoint)
		{
			ContactPoint contactPoint = FindContactPoint(TypeOfContactPoint.With(typeOfContactPoint));
			return contactPoint == null ? null : contactPoint.EMailAddress;
		}

		/// <exception cref="Exceptions.ContactURINotFoundException">The contact point has no phone number.</exception>
		public PhoneNumber PhoneNumberFor(string typeOfContactPoint)
		{
			ContactPoint contactPoint = FindContactPoint(TypeOfContactPoint.With(typeOfContactPoint));
			return contactPoint == null ? null : contactPoint.Phone;
		}

		private ContactPoint ContactPointOfType(string typeOfContactPoint)
		{
			TypeOfContactPoint type = TypeOfContactPoint.With(typeOfContactPoint);
			ContactPoint contactPoint = FindContactPoint(type);
			return contactPoint != null ? contactPoint : AddContactPoint(new ContactPoint(type));
		}
		#endregion

		#region Relationship Methods
		/// <summary>
		/// Adds the relationship and returns it.
		/// </summary>
		public Relationship AddRelationship(Relationship relationship)
		{
			Relationships.Add(relationship);
			return relationship;
		}

		/// <summary>
		/// Removes the relationship and returns it.
		/// </summary>
		public Relationship RemoveRelationship(Relationship relationship)
		{
			Relationships.Remove(relationship);
			return relationship;
		}

		/// <summary>
		/// True when one of this party's relationships has the other side equal to the party.
		/// </summary>
		public bool HasRelationshipWith(Party party)
		{
			foreach (Relationship relationship in Relationships)
			{
				if (party != null && party.Equals(OtherSideOf(relationship)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes this party's relationships whose other side equals the party. The other party's
		/// own list is left as it is.
		/// </summary>
		public void RemoveRelationshipWith(Party party)
		{
			Relationships.RemoveAll(delegate(Relationship relationship)
			{
				return party != null && party.Equals(OtherSideOf(relationship));
			});
		}

		private Party OtherSideOf(Relationship relationship)
		{
			return ReferenceEquals(relationship.FirstParty, this) ? relationship.SecondParty : relationship.FirstParty;
		}
		#endregion
	}
}
