/*
 * Holds the directory connection settings (domain name, user name, password and authentication
 * type) and gives derived services helpers to read values from directory search results and to
 * escape common names. The settings come either from a "Key=Value;Key=Value" connection string,
 * parsed by the ConnectionString setter, or from the three-value constructor. The ConnectionString
 * getter formats them back into that same shape. Every constructor first sets the authentication
 * type to Secure, so a string without an Authentication Type part keeps that value. Both
 * configuration sections are read from the application configuration each time their property is
 * read.
 */
using System;
using System.DirectoryServices;
using System.Text.RegularExpressions;
using System.Configuration;
using Quatalia.Framework.Domain.Parties;

    namespace ActiveDirectoryServices
    {
        [Serializable]
        public abstract class AbstractActiveDirectoryService
        {
            #region Public Methods

            /// <summary>
            /// Puts a backslash in front of every backslash, semicolon, equals sign, comma, plus,
            /// less-than, greater-than and double quote in the name. For example "C=D,E" becomes
            /// "C\=D\,E". Other characters pass through unchanged.
            /// </summary>
            public string PrepareCN(string cn)
            {
                return Regex.Replace(cn, REGEX_MATCH_CN_SPECIAL_CHARACTERS, new MatchEvaluator(this.EscapeTheMatch));
            }

            #endregion


            #region Protected Methods

            /// <summary>
            /// Returns the attribute's first value as a string, or string.Empty when the result has
            /// no such attribute. Because of the 'as' cast, a first value that is not a string
            /// comes back as null.
            /// </summary>
            protected string AttributeValueFor(SearchResult result, string attributeName)
            {
                if (result.Properties.Contains(attributeName) == true)
                {
                    return result.Properties[attributeName][0] as string;
                }
                else return string.Empty;
            }

            /// <summary>
            /// Turns the attribute's first value, expected to be a 16-byte array, into the Guid's
            /// string form. Unlike AttributeValueFor, this returns null and not an empty string
            /// when the attribute is absent. It also returns null when the Guid constructor throws,
            /// for example on a non-byte value or an array of the wrong length.
            /// </summary>
            protected string AttributeGuidValueFor(SearchResult result, string attributeName)
            {
                string value = null;

                if (result.Properties.Contains(attributeName) == true)
                {
                    try
                    {
                        // A value that is not a byte array reaches the constructor as null, and
                        // the constructor throws for it; the empty catch below turns that into a
                        // null result.
                        value = new Guid(result.Properties[attributeName][0] as byte[]).ToString();
                    }
                    catch
                    {
                    }
                }

                return value;
            }

            #endregion


            #region Private Methods

            /// <summary>
            /// Match evaluator for PrepareCN: returns the matched character with a single backslash
            /// in front of it.
            /// </summary>
            private string EscapeTheMatch(Match theMatch)
            {
                return string.Format(FORMAT_ESCAPE_TEXT, theMatch.ToString());
            }

            /// <summary>
            /// Splits "Key=Value;Key=Value" text. Keys must match the constants exactly, with
            /// surrounding spaces trimmed. Unknown keys and parts without an '=' are ignored, and
            /// fields not named keep their earlier values.
            /// </summary>
            private void ParseConnectionString(string connectionString)
            {
                // Strips leading and trailing ';', so ";Domain Name=domain.net;;" is read as
                // "Domain Name=domain.net". A null string throws here.
                connectionString = connectionString.Trim(CONNECTION_STRING_MAIN_PARTS_SEPARATOR);

                string[] parts = connectionString.Split(CONNECTION_STRING_MAIN_PARTS_SEPARATOR);
                string[] keyValuePair;
                string key;
                string value;

                foreach (string part in parts)
                {
                    keyValuePair = part.Split(CONNECTION_STRING_KEY_VALUE_PAIR_SEPARATOR, 2);

                    // Reset on every pass so that a part without '=' leaves key null, and the
                    // switch sends it to the default branch.
                    key = null;
                    value = null;

                    // The value is everything after the first '=', so a password may contain '='.
                    if (keyValuePair.Length == 2)
                    {
                        key = keyValuePair[0].Trim();
                        value = keyValuePair[1].Trim();
                    }

                    // Keys are compared case-sensitively after trimming, so "domain name=x" falls
                    // through to default.
                    switch (key)
                    {
                        case CONNECTION_STRING_PART_DOMAIN_NAME:
                            DomainName = PrepareValue(value);
                            break;

                        case CONNECTION_STRING_PART_USER_NAME:
                            ActiveDirectoryUserName = PrepareValue(value);
                            break;

                        case CONNECTION_STRING_PART_PASSWORD:
                            Password = PrepareValue(value);
                            break;

                        case CONNECTION_STRING_PART_AUTHENTICATION_TYPE:
                            // An empty value leaves the authentication type as it was, which is
                            // Secure unless an earlier part set it.
                            if (PrepareValue(value) != null)
	                        {
                                // Parsing ignores case, so "secure" is accepted. A name that is
                                // not an AuthenticationTypes member throws, and the exception
                                // leaves the ConnectionString setter; any fields parsed earlier in
                                // the same string are already stored.
                                AuthenticationType = (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), value, true);
	                        }
                            break;

                        default:
                            // Skip it
                            break;
                    }
                }
            }

            /// <summary>
            /// Turns an empty value into null. So "User Name=" stores null, and the getter prints
            /// it back as "User Name=".
            /// </summary>
            private string PrepareValue(string aValue)
            {
                if (string.IsNullOrEmpty(aValue))
                {
                    aValue = null;
                }

                return aValue;
            }

            #endregion


            #region Properties

            public string DomainName
            {
                get { return i_DomainName; }
                set { i_DomainName = value; }
            }

            protected string Password
            {
                get { return i_Password; }
                set { i_Password = value; }
            }

            protected string ActiveDirectoryUserName
            {
                get { return i_ActiveDirectoryUserName; }
                set { i_ActiveDirectoryUserName = value; }
            }

            protected AuthenticationTypes AuthenticationType
            {
                get { return i_AuthenticationType; }
                set { i_AuthenticationType = value; }
            }

            public string ConnectionString
            {
                // Null fields format as empty text, and the authentication type prints its enum
                // name. For example, domain "domain.net" with nothing else set gives "Domain
                // Name=domain.net;User Name=;Password=;Authentication Type=Secure".
                get { return string.Format(CONNECTION_STRING_FORMAT, DomainName, ActiveDirectoryUserName, Password, AuthenticationType); }

                // Parsing merges into the current values: any key the string leaves out keeps the
                // value it had before.
                set { this.ParseConnectionString(value); }
            }

            protected ActiveDirectoryConfigurationHandler ActiveDirectoryConfigurationHandler
            {
                get {
                    // Reads the "ADConfigurationMapping" section on every get, storing it in the
                    // field before returning it. The result is null when the section is absent or
                    // is not of this type.
                    i_ActiveDirectoryConfigurationHandler = ConfigurationManager.GetSection("ADConfigurationMapping") as ActiveDirectoryConfigurationHandler;

                    return i_ActiveDirectoryConfigurationHandler;
                }
                set { this.i_ActiveDirectoryConfigurationHandler = value; }
            }

            protected ActiveDirectoryUserConfigurationHandler ActiveDirectoryUserConfigurationHandler
            {
                // Reads the "ActiveDirectoryUserSettings" section anew on every get, with the same
                // null result when it is absent or of another type.
                get { return ConfigurationManager.GetSection("ActiveDirectoryUserSettings") as ActiveDirectoryUserConfigurationHandler; }
            }

            #endregion


            #region Constructors

            public AbstractActiveDirectoryService()
            {
                // The default that connection strings without an Authentication Type part rely on.
                this.AuthenticationType = AuthenticationTypes.Secure;
            }

            public AbstractActiveDirectoryService(string connectionString)
                : this()
            {
                // Runs after this() has set Secure, so the parsed string can override it.
                this.ConnectionString = connectionString;
            }

            public AbstractActiveDirectoryService(string domainName, string activeDirectoryUserName, string password)
                : this()
            {
                // Values are stored directly, so ';' or '=' inside them are kept as given. Empty
                // values become null, as when parsed.
                this.DomainName = PrepareValue(domainName);
                this.ActiveDirectoryUserName = PrepareValue(activeDirectoryUserName);
                this.Password = PrepareValue(password);
            }

            #endregion


            #region Constants

            private const string CONNECTION_STRING_FORMAT = "Domain Name={0};User Name={1};Password={2};Authentication Type={3}";
            private const string CONNECTION_STRING_PART_DOMAIN_NAME = "Domain Name";
            private const string CONNECTION_STRING_PART_USER_NAME = "User Name";
            private const string CONNECTION_STRING_PART_PASSWORD = "Password";
            private const string CONNECTION_STRING_PART_AUTHENTICATION_TYPE = "Authentication Type";

            /// <summary>
            /// Regex character class of the eight characters PrepareCN escapes.
            /// </summary>
            private const string REGEX_MATCH_CN_SPECIAL_CHARACTERS = "[\\\\;=,\\+<>\"]";
            private const string FORMAT_ESCAPE_TEXT = "\\{0}";

            /// <summary>
            /// Kept as char arrays because Trim and Split take them in this form.
            /// </summary>
            private static char[] CONNECTION_STRING_MAIN_PARTS_SEPARATOR = new char[] { ';' };
            private static char[] CONNECTION_STRING_KEY_VALUE_PAIR_SEPARATOR = new char[] { '=' };

            #endregion


            #region Member Variables

            /// <summary>
            /// Holds the section most recently read by the ActiveDirectoryConfigurationHandler
            /// property.
            /// </summary>
            private ActiveDirectoryConfigurationHandler i_ActiveDirectoryConfigurationHandler;
            private string i_DomainName = null;
            private string i_Password = null;
            private string i_ActiveDirectoryUserName = null;
            private AuthenticationTypes i_AuthenticationType;

            #endregion
        }
    }
