/*
 * Parses one semicolon-delimited key=value string that describes a directory connection (domain,
 * credentials, authentication type and failover settings) and writes it back out. The constructor
 * first sets defaults: Secure authentication, used in failover, order 0, not PDC, no failover PDC
 * call. ParseConnectionString then splits the text into a dictionary, and each Extract method
 * replaces a default only when its key is present. A missing domain name or an unparsable value
 * raises ConfigurationException. CompareTo orders instances by FailoverOrder, which is how the
 * sorted failover list in ActiveDirectoryConnectionStrings is ranked.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

using ActiveDirectoryServices.Exceptions;

namespace ActiveDirectoryServices {
	[Serializable]
	public class ActiveDirectoryConnectionString : IComparable<ActiveDirectoryConnectionString> {
		#region Constants

		/// <summary>
		/// The key order here fixes the output of ConnectionString; booleans render as
		/// "True"/"False" and the enum as its name, so a string written in exactly this form
		/// reproduces itself on output.
		/// </summary>
		private const string CONNECTION_STRING_FORMAT = "Domain Name={0};User Name={1};Password={2};Authentication Type={3};Use In Failover={4};Failover Order={5};Is PDC={6};Failover PDC Call={7}";
		private const string CONNECTION_STRING_PART_DOMAIN_NAME = "Domain Name";
		private const string CONNECTION_STRING_PART_USER_NAME = "User Name";
		private const string CONNECTION_STRING_PART_PASSWORD = "Password";
		private const string CONNECTION_STRING_PART_AUTHENTICATION_TYPE = "Authentication Type";
		private const string CONNECTION_STRING_USE_IN_FAILOVER = "Use In Failover";
		private const string CONNECTION_STRING_FAILOVER_ORDER = "Failover Order";
		private const string CONNECTION_STRING_PART_ISPDC = "Is PDC";
		private const string CONNECTION_STRING_PART_FAILOVER_PDC_CALL = "Failover PDC Call";

		private const string ERROR_MISSING_DOMAIN_NAME = "Missing required property \"Domain Name\" in the connection string!";
		private const string ERROR_INVALID_AUTHENTICATION_TYPE = "The \"Authentication Type\" contains an invalid value in the connection string!";
		private const string ERROR_INVALID_USE_IN_FAILOVER = "The \"Use In Failover\" contains an invalid value in the connection string!";
		private const string ERROR_INVALID_FAILOVER_ORDER = "The \"Failover Order\" contains an invalid value in the connection string!";
		private const string ERROR_INVALID_PART_ISPDC = "The \"Is PDC\" contains an invalid value in the connection string!";
		private const string ERROR_INVALID_PART_FAILOVER_PDC_CALL = "The \"Failover PDC Call\" contains an invalid value in the connection string!";


		/// <summary>
		/// Passed to Trim and Split, which take character arrays.
		/// </summary>
		private static char[] CONNECTION_STRING_MAIN_PARTS_SEPARATOR = new char[] { ';' };
		private static char[] CONNECTION_STRING_KEY_VALUE_PAIR_SEPARATOR = new char[] { '=' };
		#endregion

		#region Instance Variables

		private string i_DomainName;
		private string i_Password;
		private string i_ActiveDirectoryUserName;
		private AuthenticationTypes i_AuthenticationType;
		private bool i_IsPDC;
		private bool i_UseInFailover;
		private int i_FailoverOrder;
		private bool i_FailoverPDCCall;

		#endregion

		#region Comparison and Equality Members

		/// <summary>
		/// Ordering is by FailoverOrder first. With equal orders, the result is 0 only when the
		/// domains also match, and otherwise always -1 from either side. For example, order
		/// 2/domain1 against order 2/domain2 gives -1 both ways. A null argument throws
		/// NullReferenceException.
		/// </summary>
		public int CompareTo(ActiveDirectoryConnectionString otherConnectionString) {
			int compare = this.FailoverOrder.CompareTo(otherConnectionString.FailoverOrder);
			if (compare == 0) {
				if (this.DomainName.CompareTo(otherConnectionString.DomainName) != 0) {
					compare = -1;
				}
			}
			return compare;
		}

		/// <summary>
		/// Equality uses FailoverOrder and DomainName, matching CompareTo and GetHashCode.
		/// </summary>
		public bool Equals(ActiveDirectoryConnectionString otherConnectionString) {
			// Matches CompareTo's notion of identity: same failover order and same domain name,
			// with user name, password and flags ignored.
			if (otherConnectionString != null) {
				return otherConnectionString.FailoverOrder == this.FailoverOrder
					&& string.Equals(otherConnectionString.DomainName, this.DomainName);
			}
			// Reached only for null, where base.Equals returns false.
			return base.Equals(otherConnectionString);
		}

		#endregion

		#region System.Object Overridden Members

		public override bool Equals(object obj) {
			ActiveDirectoryConnectionString other = obj as ActiveDirectoryConnectionString;
			if(other != null) {
				return this.Equals(other);
			}
			// Any other type falls back to reference equality, which is false here.
			return base.Equals(obj);
		}

		public override int GetHashCode() {
			// Only the domain is hashed, so instances that are equal (same order and domain)
			// always share a hash; a null DomainName throws NullReferenceException.
			return this.DomainName.GetHashCode();
		}

		#endregion

		#region Properties

		/// <summary>
		/// string.Format writes null fields as empty, so a missing user name becomes "User Name=",
		/// which parses back to null through PrepareValue.
		/// </summary>
		public string ConnectionString {
			get {
				return string.Format(
					CONNECTION_STRING_FORMAT, 
					DomainName,
					ActiveDirectoryUserName,
					Password,
					AuthenticationType,
					UseInFailover.ToString(),
					FailoverOrder.ToString(),
					IsPDC.ToString(),
					FailoverPDCCall.ToString()
					);
			}
		}

		public string DomainName {
			get { return i_DomainName; }
			set { i_DomainName = value; }
		}

		public string ActiveDirectoryUserName {
			get { return i_ActiveDirectoryUserName; }
			set { i_ActiveDirectoryUserName = value; }
		}

		public string Password {
			get { return i_Password; }
			set { i_Password = value; }
		}

		public AuthenticationTypes AuthenticationType {
			get { return i_AuthenticationType; }
			set { i_AuthenticationType = value; }
		}

		public bool UseInFailover {
			get { return i_UseInFailover; }
			set { i_UseInFailover = value; }
		}

		public int FailoverOrder {
			get { return i_FailoverOrder; }
			set { i_FailoverOrder = value; }
		}

		public bool IsPDC {
			get { return i_IsPDC; }
			set { i_IsPDC = value; }
		}

		public bool FailoverPDCCall {
			get { return i_FailoverPDCCall; }
			set { i_FailoverPDCCall = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Maps empty strings to null but does not trim whitespace, so a key written as "Domain
		/// Name " does not match the expected key.
		/// </summary>
		private string PrepareValue(string aValue) {
			if (string.IsNullOrEmpty(aValue)) {
				aValue = null;
			}
			return aValue;
		}

		private void ParseConnectionString(string connectionString) {
			Dictionary<string, string> parts = new Dictionary<string, string>();
			// Trimming outer semicolons stops a trailing ';' from producing an empty part; an
			// empty part in the middle, as in "a=1;;b=2", splits to one element and is dropped. A
			// null argument throws NullReferenceException.
			connectionString = connectionString.Trim(CONNECTION_STRING_MAIN_PARTS_SEPARATOR);
			string[] connectionStringParts = connectionString.Split(CONNECTION_STRING_MAIN_PARTS_SEPARATOR);
			foreach (string part in connectionStringParts) {
				string[] keyValuePair = part.Split(CONNECTION_STRING_KEY_VALUE_PAIR_SEPARATOR, 2);
				// Parts without an '=' are silently dropped; the value is everything after the
				// first '=' (so a password may contain '='). A repeated key keeps its last value.
				if (keyValuePair.Length == 2) {
					// A part with an empty key such as "=x" becomes a null key, and the dictionary
					// indexer throws ArgumentNullException.
					parts[PrepareValue(keyValuePair[0])] = PrepareValue(keyValuePair[1]);
				}
			}
			// The domain name is extracted first, so a missing domain is reported before any
			// invalid value; the order of the remaining calls only decides which bad value is
			// reported first.
			ExtractDomainNameFrom(parts);
			ExtractPasswordFrom(parts);
			ExtractActiveDirectoryUserNameFrom(parts);
			ExtractAuthenticationTypeFrom(parts);
			ExtractUseInFailoverFrom(parts);
			ExtractFailoverOrderFrom(parts);
			ExtractIsPDCFrom(parts);
			ExtractFailoverPDCCallFrom(parts);
		}

		/// <summary>
		/// A present but empty "Domain Name=" stores null without error, and CompareTo and
		/// GetHashCode on that instance later throw.
		/// </summary>
		private void ExtractDomainNameFrom(Dictionary<string, string> connectionStringParts) {
			if(connectionStringParts.ContainsKey(CONNECTION_STRING_PART_DOMAIN_NAME)) {
				this.DomainName = connectionStringParts[CONNECTION_STRING_PART_DOMAIN_NAME];
			}
			else {
				this.ThrowConfigurationExceptionWith(ERROR_MISSING_DOMAIN_NAME, connectionStringParts);
			}
		}

		private void ExtractActiveDirectoryUserNameFrom(Dictionary<string, string> connectionStringParts) {
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_PART_USER_NAME)) {
				this.ActiveDirectoryUserName = connectionStringParts[CONNECTION_STRING_PART_USER_NAME];
			}
		}

		private void ExtractPasswordFrom(Dictionary<string, string> connectionStringParts) {
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_PART_PASSWORD)) {
				this.Password = connectionStringParts[CONNECTION_STRING_PART_PASSWORD];
			}
		}

		private void ExtractAuthenticationTypeFrom(Dictionary<string, string> connectionStringParts) {
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_PART_AUTHENTICATION_TYPE)) {
				try {
					// Parsing ignores case, so "secure" is accepted, as are comma-separated
					// combinations of names; an empty value arrives as null and makes Enum.Parse
					// throw.
					this.AuthenticationType = (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), connectionStringParts[CONNECTION_STRING_PART_AUTHENTICATION_TYPE], true);
				}
				catch {
					this.ThrowConfigurationExceptionWith(ERROR_INVALID_AUTHENTICATION_TYPE, connectionStringParts);
				}
			}
		}

		private void ExtractUseInFailoverFrom(Dictionary<string, string> connectionStringParts) {
			bool temp;
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_USE_IN_FAILOVER)) {
				// Boolean.TryParse accepts "true"/"false" in any case; a null value from "Key="
				// fails and raises the configuration error.
				if (Boolean.TryParse(connectionStringParts[CONNECTION_STRING_USE_IN_FAILOVER], out temp)) {
					this.UseInFailover = temp;
				}
				else {
					this.ThrowConfigurationExceptionWith(ERROR_INVALID_USE_IN_FAILOVER, connectionStringParts);
				}
			}
		}

		private void ExtractFailoverOrderFrom(Dictionary<string, string> connectionStringParts) {
			int temp;
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_FAILOVER_ORDER)) {
				// Any Int32 value is accepted, including negative numbers; text outside the Int32
				// range fails TryParse and raises the configuration error.
				if (Int32.TryParse(connectionStringParts[CONNECTION_STRING_FAILOVER_ORDER], out temp)) {
					this.FailoverOrder = temp;
				}
				else {
					this.ThrowConfigurationExceptionWith(ERROR_INVALID_FAILOVER_ORDER, connectionStringParts);
				}
			}
		}

		private void ExtractIsPDCFrom(Dictionary<string, string> connectionStringParts) {
			bool temp;
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_PART_ISPDC)) {
				if (Boolean.TryParse(connectionStringParts[CONNECTION_STRING_PART_ISPDC], out temp)) {
					this.IsPDC = temp;
				}
				else {
					this.ThrowConfigurationExceptionWith(ERROR_INVALID_PART_ISPDC, connectionStringParts);
				}
			}
		}

		private void ExtractFailoverPDCCallFrom(Dictionary<string, string> connectionStringParts) {
			bool temp;
			if (connectionStringParts.ContainsKey(CONNECTION_STRING_PART_FAILOVER_PDC_CALL)) {
				if (Boolean.TryParse(connectionStringParts[CONNECTION_STRING_PART_FAILOVER_PDC_CALL], out temp)) {
					this.FailoverPDCCall = temp;
				}
				else {
					this.ThrowConfigurationExceptionWith(ERROR_INVALID_PART_FAILOVER_PDC_CALL, connectionStringParts);
				}
			}
		}

		/// <summary>
		/// Attaches the whole parsed dictionary, Password value included, under the
		/// "ConnectionStringParts" context key so that a handler can see what was read.
		/// </summary>
		private void ThrowConfigurationExceptionWith(string message, Dictionary<string, string> connectionStringParts) {
			ConfigurationException ex = new ConfigurationException(message);
			ex.Context["ConnectionStringParts"] = connectionStringParts;
			throw ex;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// These defaults remain for every key missing from the parsed string.
		/// </summary>
		private ActiveDirectoryConnectionString() {
			this.AuthenticationType = AuthenticationTypes.Secure;
			this.UseInFailover = true;
			this.FailoverOrder = 0;
			this.IsPDC = false;
			this.FailoverPDCCall = false;
		}

		/// <summary>
		/// Defaults are applied first, then parsing overwrites the keys it finds.
		/// </summary>
		public ActiveDirectoryConnectionString(string connectionString)
			: this() {
			this.ParseConnectionString(connectionString);
		}

		#endregion
	}
}
