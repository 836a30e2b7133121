using System;
using System.Text.RegularExpressions;

using Quatalia.Framework.Domain.Parties.Exceptions;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// An e-mail address: a mail box and a host joined by '@'. The mail box starts with a letter
	/// and does not end with a dot; neither part holds spaces. Equality ignores case.
	/// </summary>
	[Serializable]
	public class EMailAddress : Model, IContactPoint
	{
		#region Constants
		private const char SEPARATOR = '@';
		private static readonly Regex c_MailBoxPattern = new Regex(@"^[A-Za-z_](?:[A-Za-z0-9_.+\-]*[A-Za-z0-9_+\-])?$");
		private static readonly Regex c_HostPattern = new Regex(@"^[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?)+$");
		#endregion

		#region Member Variables
		private string i_MailBox = string.Empty;
		private string i_Host = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// An empty address, for serialization.
		/// </summary>
		public EMailAddress()
		{
		}

		/// <summary>
		/// Parses the whole address.
		/// </summary>
		/// <exception cref="InvalidEMailAddressException">The address is not valid.</exception>
		public EMailAddress(string address)
		{
			Parse(address);
		}

		/// <summary>
		/// Builds the address from its two parts.
		/// </summary>
		/// <exception cref="InvalidEMailAddressException">Either part is not valid.</exception>
		public EMailAddress(string mailBox, string host)
		{
			if (!IsValid(mailBox, host))
			{
				throw new InvalidEMailAddressException(mailBox + SEPARATOR + host);
			}
			MailBox = mailBox;
			Host = host;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The part before the '@'. Setting it is not checked; Validate tells.
		/// </summary>
		public string MailBox
		{
			get { return i_MailBox; }
			set { i_MailBox = value; }
		}

		/// <summary>
		/// The part after the '@'. Setting it is not checked; Validate tells.
		/// </summary>
		public string Host
		{
			get { return i_Host; }
			set { i_Host = value; }
		}

		/// <summary>
		/// The whole address; setting it parses the text.
		/// </summary>
		public virtual string Text
		{
			get { return AsString(); }
			set { Parse(value); }
		}
		#endregion

		#region IContactPoint
		/// <summary>
		/// True when Text is a valid address.
		/// </summary>
		public virtual bool Validate()
		{
			string mailBox;
			string host;
			return Split(Text, out mailBox, out host) && IsValid(mailBox, host);
		}

		/// <summary>
		/// Sets MailBox and Host from the text.
		/// </summary>
		/// <exception cref="InvalidEMailAddressException">The text is not a valid address.</exception>
		public virtual void Parse(string text)
		{
			string mailBox;
			string host;
			if (!Split(text, out mailBox, out host) || !IsValid(mailBox, host))
			{
				throw new InvalidEMailAddressException(text);
			}
			MailBox = mailBox;
			Host = host;
		}

		public virtual string AsString()
		{
			return MailBox + SEPARATOR + Host;
		}

		public virtual bool Equals(IContactPoint contactPoint)
		{
			EMailAddress other = contactPoint as EMailAddress;
			return other != null
				&& string.Equals(MailBox, other.MailBox, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region Methods
		public override bool Equals(object obj)
		{
			return Equals(obj as IContactPoint);
		}

		public override int GetHashCode()
		{
			return (MailBox + SEPARATOR + Host).ToLowerInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return AsString();
		}

		private static bool Split(string text, out string mailBox, out string host)
		{
			string[] parts = text == null ? new string[0] : text.Split(SEPARATOR);
			mailBox = parts.Length == 2 ? parts[0] : null;
			host = parts.Length == 2 ? parts[1] : null;
			return parts.Length == 2;
		}

		private static bool IsValid(string mailBox, string host)
		{
			return mailBox != null && host != null
				&& c_MailBoxPattern.IsMatch(mailBox) && c_HostPattern.IsMatch(host);
		}
		#endregion
	}
}
