using System;
using System.DirectoryServices;
using System.Net;

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Checks a user's password against the directory: the user is found with the service account
    /// of the connection string, then bound to with the given password.
    /// </summary>
    [Serializable]
    public class AuthenticationService : AbstractActiveDirectoryService, IAuthenticationService
    {
        #region Constructors

        public AuthenticationService(string connectionString) : base(connectionString) { }
        public AuthenticationService(string domainName, string activeDirectoryUserName, string password) : base(domainName, activeDirectoryUserName, password) { }

        #endregion

        #region Services

        public bool AuthenticateUserWith(NetworkCredential credential)
        {
            string userName = string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
            return AuthenticateUserWith(userName, credential.Password);
        }

        /// <summary>
        /// The user name is a login name, a UPN or DOMAIN\login. An empty password is false, since
        /// the directory takes a bind without one as anonymous.
        /// </summary>
        public bool AuthenticateUserWith(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password)) return false;

            string bindName = BindNameFor(userName);
            if (bindName == null) return false;

            try
            {
                using (DirectoryEntry userEntry = new DirectoryEntry(string.Format(FORMAT_SERVER, DomainName), bindName, password, AuthenticationType))
                {
                    // Reading a property makes the bind happen.
                    object value = userEntry.Properties[DEFAULT_NAMING_CONTEXT_ATTRIBUTE].Value;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The user's userPrincipalName (or DN when it has none), or null when no user has that name.
        /// </summary>
        private string BindNameFor(string userName)
        {
            string login = userName.Substring(userName.IndexOf('\\') + 1);
            LookUpService lookUpService = new LookUpService(ConnectionString);
            using (DirectoryEntry searchEntry = new DirectoryEntry(string.Format(FORMAT_LDAP_PATH, DomainName, lookUpService.DefaultNamingContext), ActiveDirectoryUserName, Password, AuthenticationType))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(searchEntry))
                {
                    searcher.Filter = string.Format(FORMAT_USER_FILTER, login.Replace("(", "\\28").Replace(")", "\\29").Replace("*", "\\2A"));
                    searcher.PropertiesToLoad.AddRange(new string[] { UPN_ATTRIBUTE, DN_ATTRIBUTE });
                    SearchResult result = searcher.FindOne();
                    if (result == null) return null;
                    string upn = AttributeValueFor(result, UPN_ATTRIBUTE);
                    return string.IsNullOrEmpty(upn) ? AttributeValueFor(result, DN_ATTRIBUTE) : upn;
                }
            }
        }

        #endregion

        #region Constants

        private const string FORMAT_SERVER = "LDAP://{0}";
        private const string FORMAT_LDAP_PATH = "LDAP://{0}/{1}";
        private const string FORMAT_USER_FILTER = "(&(objectClass=user)(|(sAMAccountName={0})(userPrincipalName={0})))";
        private const string DEFAULT_NAMING_CONTEXT_ATTRIBUTE = "defaultNamingContext";
        private const string UPN_ATTRIBUTE = "userPrincipalName";
        private const string DN_ATTRIBUTE = "distinguishedName";

        #endregion
    }
}
