#region Namespaces


#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Defines how the authentication services are accomplished.
    /// </summary>
    public interface IAuthenticationService
    {
        #region Services

        /// <summary>
        /// Authenticates a user based of LDAP Path
        /// </summary>
        /// <param name="userName">Username to authenicate</param>
        /// <param name="password">Password for the user</param>
        /// <returns>True if successful</returns>
        bool AuthenticateUserWith(string userName, string password);

        #endregion
    }
}
