using System;
using System.Collections;

using Quatalia.Framework.Domain.Parties.Exceptions;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// One typed place to reach a party ("Home", "Work", ...): a set of contact URIs kept under
	/// string keys. Address, Phone and EMailAddress are three of those URIs; any object can be
	/// kept under a key of its own.
	/// </summary>
	[Serializable]
	public class ContactPoint : PersistentModel
	{
		#region Constants
		private const string ADDRESS_KEY = "Address";
		private const string PHONE_KEY = "Phone";
		private const string EMAIL_ADDRESS_KEY = "EMailAddress";
		#endregion

		#region Member Variables
		private TypeOfContactPoint i_Type;
		private Hashtable i_ContactURIs = new Hashtable();
		#endregion

		#region Constructors
		/// <summary>
		/// A contact point of type "Other".
		/// </summary>
		public ContactPoint()
			: this(TypeOfContactPoint.With(TypeOfContactPoint.OTHER))
		{
		}

		public ContactPoint(TypeOfContactPoint type)
		{
			Type = type;
		}
		#endregion

		#region Properties
		public TypeOfContactPoint Type
		{
			get { return i_Type; }
			set { i_Type = value; }
		}

		/// <exception cref="ContactURINotFoundException">No address is set.</exception>
		public Address Address
		{
			get { return (Address)GetContactURI(ADDRESS_KEY); }
			set { AddContactURI(ADDRESS_KEY, value); }
		}

		/// <exception cref="ContactURINotFoundException">No phone number is set.</exception>
		public PhoneNumber Phone
		{
			get { return (PhoneNumber)GetContactURI(PHONE_KEY); }
			set { AddContactURI(PHONE_KEY, value); }
		}

		/// <exception cref="ContactURINotFoundException">No e-mail address is set.</exception>
		public EMailAddress EMailAddress
		{
			get { return (EMailAddress)GetContactURI(EMAIL_ADDRESS_KEY); }
			set { AddContactURI(EMAIL_ADDRESS_KEY, value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Keeps the URI under the key, replacing any URI kept there before.
		/// </summary>
		public void AddContactURI(string key, object uri)
		{
			i_ContactURIs[key] = uri;
		}

		/// <exception cref="ContactURINotFoundException">Nothing is kept under the key.</exception>
		public object GetContactURI(string key)
		{
			if (!i_ContactURIs.ContainsKey(key))
			{
				ContactURINotFoundException exception = new ContactURINotFoundException();
				exception.AddContextItem("Key", key);
				throw exception;
			}
			return i_ContactURIs[key];
		}

		public void RemoveContactURI(string key)
		{
			i_ContactURIs.Remove(key);
		}

		public void ClearContactURIs()
		{
			i_ContactURIs.Clear();
		}

		/// <summary>
		/// Enumerates the URIs as key and value entries.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator()
		{
			return i_ContactURIs.GetEnumerator();
		}

		/// <summary>
		/// XmlSerializer writes Address, Phone and EMailAddress only where they are set.
		/// </summary>
		public bool ShouldSerializeAddress() { return i_ContactURIs.ContainsKey(ADDRESS_KEY); }

		public bool ShouldSerializePhone() { return i_ContactURIs.ContainsKey(PHONE_KEY); }

		public bool ShouldSerializeEMailAddress() { return i_ContactURIs.ContainsKey(EMAIL_ADDRESS_KEY); }

		internal void RemoveAddress()
		{
			RemoveContactURI(ADDRESS_KEY);
		}
		#endregion
	}
}
