using System;
using System.Text.RegularExpressions;

using Quatalia.Framework.Domain.Parties.Exceptions;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// A phone number in parts: country code, area code, exchange, line number and extension.
	/// Text such as "1235559876", "(123) 555-9876" or "+44.123.555.9876x1111" is parsed; a number
	/// given without a country code is a US number (country code 1).
	/// </summary>
	[Serializable]
	public class PhoneNumber : Model, IContactPoint
	{
		#region Constants
		public const int US_COUNTRY_CODE = 1;
		private const char INTERNATIONAL_DELIMITER = '.';

		/// <summary>
		/// An optional "+country" prefix, the area code with or without parentheses, exchange and
		/// line number, each part followed by at most one space, dot or dash, and an optional
		/// extension after "x".
		/// </summary>
		private static readonly Regex c_Pattern = new Regex(
			@"^\s*(?:\+(?<country>\d{1,3})[\s.\-]?)?(?:\((?<area>\d{3})\)|(?<area>\d{3}))[\s.\-]?(?<exchange>\d{3})[\s.\-]?(?<line>\d{4})(?:\s*x\s*(?<extension>\d{1,9}))?\s*$",
			RegexOptions.IgnoreCase);
		#endregion

		#region Member Variables
		private int i_CountryCode;
		private int i_AreaCode;
		private int i_Exchange;
		private int i_LineNumber;
		private int i_Extension;
		#endregion

		#region Constructors
		/// <summary>
		/// An empty phone number: every part is zero.
		/// </summary>
		public PhoneNumber()
		{
		}

		/// <summary>
		/// Parses the phone number from text.
		/// </summary>
		public PhoneNumber(string text)
		{
			Parse(text);
		}

		public PhoneNumber(int countryCode, int areaCode, int exchange, int lineNumber, int extension)
		{
			CountryCode = countryCode;
			AreaCode = areaCode;
			Exchange = exchange;
			LineNumber = lineNumber;
			Extension = extension;
		}

		/// <summary>
		/// The number holds exchange and line number together, e.g. 5559876.
		/// </summary>
		public PhoneNumber(int countryCode, int areaCode, int number, int extension)
			: this(countryCode, areaCode, number / 10000, number % 10000, extension)
		{
		}
		#endregion

		#region Properties
		public int CountryCode
		{
			get { return i_CountryCode; }
			set
			{
				int oldValue = i_CountryCode;
				i_CountryCode = value;
				OnChanged("CountryCode", oldValue, value);
			}
		}

		public int AreaCode
		{
			get { return i_AreaCode; }
			set
			{
				int oldValue = i_AreaCode;
				i_AreaCode = value;
				OnChanged("AreaCode", oldValue, value);
			}
		}

		public int Exchange
		{
			get { return i_Exchange; }
			set
			{
				int oldValue = i_Exchange;
				i_Exchange = value;
				OnChanged("Exchange", oldValue, value);
			}
		}

		public int LineNumber
		{
			get { return i_LineNumber; }
			set
			{
				int oldValue = i_LineNumber;
				i_LineNumber = value;
				OnChanged("LineNumber", oldValue, value);
			}
		}

		/// <summary>
		/// Zero when the number has no extension.
		/// </summary>
		public int Extension
		{
			get { return i_Extension; }
			set
			{
				int oldValue = i_Extension;
				i_Extension = value;
				OnChanged("Extension", oldValue, value);
			}
		}
		#endregion

		#region IContactPoint
		/// <summary>
		/// A number is valid when it has a country code and an area code.
		/// </summary>
		public virtual bool Validate()
		{
			return CountryCode != 0 && AreaCode != 0;
		}

		/// <summary>
		/// Sets every part from the text.
		/// </summary>
		/// <exception cref="UnrecognizedPhoneNumberException">The text is not a phone number.</exception>
		public virtual void Parse(string text)
		{
			Match match = c_Pattern.Match(text == null ? string.Empty : text);
			if (!match.Success)
			{
				UnrecognizedPhoneNumberException exception = new UnrecognizedPhoneNumberException();
				exception.AddContextItem("PhoneNumber", text);
				throw exception;
			}
			CountryCode = match.Groups["country"].Success ? int.Parse(match.Groups["country"].Value) : US_COUNTRY_CODE;
			AreaCode = int.Parse(match.Groups["area"].Value);
			Exchange = int.Parse(match.Groups["exchange"].Value);
			LineNumber = int.Parse(match.Groups["line"].Value);
			Extension = match.Groups["extension"].Success ? int.Parse(match.Groups["extension"].Value) : 0;
		}

		public virtual string AsString()
		{
			return AsInternationalString();
		}

		public virtual bool Equals(IContactPoint contactPoint)
		{
			PhoneNumber other = contactPoint as PhoneNumber;
			return other != null
				&& CountryCode == other.CountryCode
				&& AreaCode == other.AreaCode
				&& Exchange == other.Exchange
				&& LineNumber == other.LineNumber
				&& Extension == other.Extension;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Initializes the phone number from the text and returns this instance.
		/// </summary>
		public virtual PhoneNumber SetPhoneNumber(string text)
		{
			Parse(text);
			return this;
		}

		/// <summary>
		/// Area code, exchange and line number as digits only, e.g. "1235559876".
		/// </summary>
		public virtual string AsUnformattedString()
		{
			return AreaCode.ToString("000") + Exchange.ToString("000") + LineNumber.ToString("0000");
		}

		/// <summary>
		/// The US form, e.g. "(123)555-9876".
		/// </summary>
		public virtual string AsUSString()
		{
			return "(" + AreaCode.ToString("000") + ")" + Exchange.ToString("000") + "-" + LineNumber.ToString("0000");
		}

		/// <summary>
		/// The international form, e.g. "+44.123.555.9876x1111".
		/// </summary>
		public virtual string AsInternationalString()
		{
			return AsInternationalStringUsing(INTERNATIONAL_DELIMITER);
		}

		/// <summary>
		/// The international form with the given delimiter between the parts.
		/// </summary>
		public virtual string AsInternationalStringUsing(char Delimiter)
		{
			return "+" + CountryCode + Delimiter + AreaCode.ToString("000") + Delimiter
				+ Exchange.ToString("000") + Delimiter + LineNumber.ToString("0000") + ExtensionString();
		}

		/// <summary>
		/// The unformatted number with its extension, e.g. "1235559876x1111".
		/// </summary>
		public override string ToString()
		{
			return AsUnformattedString() + ExtensionString();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IContactPoint);
		}

		public override int GetHashCode()
		{
			return CountryCode ^ (AreaCode << 4) ^ (Exchange << 12) ^ (LineNumber << 16) ^ Extension;
		}

		private string ExtensionString()
		{
			return Extension == 0 ? string.Empty : "x" + Extension;
		}
		#endregion
	}
}
