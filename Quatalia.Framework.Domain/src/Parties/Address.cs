using System;
using System.Text;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A postal address in six parts. As one line the parts are separated by commas:
	/// "street, [secondary unit,] city, state, postal code[, country]"; without a country the
	/// address is in the USA.
	/// </summary>
	[Serializable]
	public class Address : Model, IContactPoint
	{
		#region Constants
		public const string DEFAULT_COUNTRY = "USA";
		private const char PART_SEPARATOR = ',';
		private const string LINE_SEPARATOR = ", ";
		#endregion

		#region Member Variables
		private string i_DeliveryAddress = string.Empty;
		private string i_SecondaryUnit = string.Empty;
		private string i_City = string.Empty;
		private string i_Province = string.Empty;
		private string i_PostalCode = string.Empty;
		private string i_Country = string.Empty;
		#endregion

		#region Constructors
		public Address()
		{
		}

		/// <summary>
		/// Parses the address from one comma-separated line.
		/// </summary>
		public Address(string text)
		{
			Parse(text);
		}

		/// <summary>
		/// An address in the USA without a secondary unit.
		/// </summary>
		public Address(string deliveryAddress, string city, string province, string postalCode)
			: this(deliveryAddress, string.Empty, city, province, postalCode, DEFAULT_COUNTRY)
		{
		}

		public Address(string deliveryAddress, string secondaryUnit, string city, string province, string postalCode, string country)
		{
			SetParts(deliveryAddress, secondaryUnit, city, province, postalCode, country);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The street line, e.g. "1234 Main St.".
		/// </summary>
		public string DeliveryAddress
		{
			get { return i_DeliveryAddress; }
			set { i_DeliveryAddress = value; }
		}

		/// <summary>
		/// The apartment, suite or unit, e.g. "Apt. 1578"; empty when there is none.
		/// </summary>
		public string SecondaryUnit
		{
			get { return i_SecondaryUnit; }
			set { i_SecondaryUnit = value; }
		}

		public string City
		{
			get { return i_City; }
			set { i_City = value; }
		}

		/// <summary>
		/// The state or province.
		/// </summary>
		public string Province
		{
			get { return i_Province; }
			set { i_Province = value; }
		}

		public string PostalCode
		{
			get { return i_PostalCode; }
			set { i_PostalCode = value; }
		}

		public string Country
		{
			get { return i_Country; }
			set { i_Country = value; }
		}
		#endregion

		#region IContactPoint
		/// <summary>
		/// An address is valid when it has a street, a city, a state and a postal code.
		/// </summary>
		public virtual bool Validate()
		{
			return !IsEmpty(DeliveryAddress) && !IsEmpty(City) && !IsEmpty(Province) && !IsEmpty(PostalCode);
		}

		/// <summary>
		/// Reads the parts from one comma-separated line of four, five or six parts. Of five parts,
		/// the last is the postal code when it holds a digit (no country), otherwise the country
		/// (no secondary unit). Any other text becomes the street line alone.
		/// </summary>
		public virtual void Parse(string text)
		{
			string[] parts = (text == null ? string.Empty : text).Split(PART_SEPARATOR);
			for (int index = 0; index < parts.Length; index++)
			{
				parts[index] = parts[index].Trim();
			}
			bool hasCountry = parts.Length == 6 || (parts.Length == 5 && !HasDigit(parts[4]));
			bool hasSecondaryUnit = parts.Length == 6 || (parts.Length == 5 && !hasCountry);
			if (parts.Length < 4 || parts.Length > 6)
			{
				SetParts(text == null ? string.Empty : text.Trim(), string.Empty, string.Empty, string.Empty, string.Empty, DEFAULT_COUNTRY);
				return;
			}
			int next = 1;
			string secondaryUnit = hasSecondaryUnit ? parts[next++] : string.Empty;
			SetParts(parts[0], secondaryUnit, parts[next], parts[next + 1], parts[next + 2],
				hasCountry ? parts[next + 3] : DEFAULT_COUNTRY);
		}

		/// <summary>
		/// The address as one comma-separated line, which Parse reads back.
		/// </summary>
		public virtual string AsString()
		{
			StringBuilder text = new StringBuilder(DeliveryAddress);
			if (!IsEmpty(SecondaryUnit))
			{
				text.Append(LINE_SEPARATOR).Append(SecondaryUnit);
			}
			text.Append(LINE_SEPARATOR).Append(City).Append(LINE_SEPARATOR).Append(Province)
				.Append(LINE_SEPARATOR).Append(PostalCode);
			if (!IsEmpty(Country))
			{
				text.Append(LINE_SEPARATOR).Append(Country);
			}
			return text.ToString();
		}

		public virtual bool Equals(IContactPoint contactPoint)
		{
			Address other = contactPoint as Address;
			return other != null
				&& DeliveryAddress == other.DeliveryAddress
				&& SecondaryUnit == other.SecondaryUnit
				&& City == other.City
				&& Province == other.Province
				&& PostalCode == other.PostalCode
				&& Country == other.Country;
		}
		#endregion

		#region Methods
		/// <summary>
		/// The address as a postal label whose lines are joined by the separator: street,
		/// secondary unit (when there is one), "City, ST 12345" and country (when there is one).
		/// </summary>
		public virtual string AsPostalLabelUsing(string separator)
		{
			StringBuilder label = new StringBuilder(DeliveryAddress).Append(separator);
			if (!IsEmpty(SecondaryUnit))
			{
				label.Append(SecondaryUnit).Append(separator);
			}
			label.Append(City);
			if (!IsEmpty(City) && !IsEmpty(Province))
			{
				label.Append(LINE_SEPARATOR);
			}
			label.Append(Province);
			if ((!IsEmpty(City) || !IsEmpty(Province)) && !IsEmpty(PostalCode))
			{
				label.Append(" ");
			}
			label.Append(PostalCode);
			if (!IsEmpty(Country))
			{
				label.Append(separator).Append(Country);
			}
			return label.ToString();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IContactPoint);
		}

		public override int GetHashCode()
		{
			return AsString().GetHashCode();
		}

		public override string ToString()
		{
			return AsString();
		}

		private void SetParts(string deliveryAddress, string secondaryUnit, string city, string province, string postalCode, string country)
		{
			DeliveryAddress = deliveryAddress;
			SecondaryUnit = secondaryUnit;
			City = city;
			Province = province;
			PostalCode = postalCode;
			Country = country;
		}

		private static bool HasDigit(string text)
		{
			foreach (char character in text)
			{
				if (char.IsDigit(character))
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsEmpty(string text)
		{
			return text == null || text.Length == 0;
		}
		#endregion
	}
}
