#region Namespaces


#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Defines the bahavior implemented by the OrganizationalUnitService of Security Master
    /// </summary>
    public interface IOrganizationalUnitService
    {
        #region Services

        /// <summary>
        /// Method to create an Organization Unit based on various criteria
        /// </summary>
        /// <param name="name">Name of the OU to create</param>
        /// <param name="parentLocation">the location of the parent [LDAP Path]</param>
        void CreateOrganizationalUnitFor(string name, string parentLocation);

        #endregion
    }
}
