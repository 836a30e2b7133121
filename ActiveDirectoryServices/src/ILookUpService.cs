#region Namespaces

using System.Collections.Generic;
using System.DirectoryServices;

#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Defines the entry point for basic look up services that utilize and retrieve 
    /// information about user profiles from the directory services.
    /// </summary>
    public interface ILookUpService
    {
        #region Properties

        /// <summary>
        /// Gets the default naming provider root,
        /// set during construction.
        /// </summary>
        string DefaultNamingContext { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Searches for the existence of an Organizational Unit
        /// </summary>
        /// <param name="name">the name of the ou object</param>
        /// <param name="searchLocation">the search location</param>
        /// <returns>Determined if the OU exists or not</returns>
        bool DoesOrganizationalUnitExists(string name, string searchLocation);

        /// <summary>
        /// Retrieve a collection of Group membership for a user
        /// </summary>
        /// <param name="user">[ActiveDirectoryUser] instance to retrieve groups for</param>
        /// <returns>Collection of Groups</returns>
        List<Group> GroupsForUser(string searchLocation,ActiveDirectoryUser user);

        /// <summary>
        /// Workhorse to query directory services for a user.
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <returns>Matching SearchResult.</returns>
        SearchResult SearchDirectoryForAUser(string searchLocation, string attribute, string data);

        /// <summary>
        /// Workhorse to query directory services for a user.
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <param name="searchPDC">Used with SecurityMaster to force all searches to be done on the [PDC] Primary Domain Controller</param>
        /// <returns>Matching SearchResult.</returns>
        SearchResult SearchDirectoryForAUser(string searchLocation, string attribute, string data, bool searchPDC);

        /// <summary>
        /// Workhorse to query directory services for user(s).
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <returns>Collection of Search Matches</returns>
        List<SearchResult> SearchDirectoryForUsers(string searchLocation, string attribute, string data);

        /// <summary>
        /// Workhorse to query directory services for user(s).
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <param name="searchPDC">Used with SecurityMaster to force all searches to be done on the [PDC] Primary Domain Controller</param>
        /// <returns>Collection of Search Matches</returns>
        List<SearchResult> SearchDirectoryForUsers(string searchLocation, string attribute, string data, bool searchPDC);

        /// <summary>
        /// Determines if a group exists for a specific attribute. The attributes can be the sAMAccountname of the group,
        /// or can be the common name as well.
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <returns>ActiveDirectoryGroup object based on the criteria provided, null if not found</returns>
        Group SearchForGroup(string searchLocation, string attribute, string data);

        /// <summary>
        /// Searches for a group by its distinguished name
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="distinguishedName">Distinguished name in which to filter results.</param>
        /// <returns>ActiveDirectoryGroup object based on the distinguishedName</returns>
        Group SearchForGroupByDistiguishedName(string searchLocation, string distinguishedName);

        /// <summary>
        /// Searches for an OrganizationalUnit within the Directory and returns the 
        /// DirectoryEntry of that OU, can throw an ADDirectory not found excpetion.
        /// </summary>
        /// <param name="name">the name of the ou object</param>
        /// <param name="searchLocation">the search location</param>
        /// <returns>SearchResult of the OU in question, or exceptions.</returns>
        SearchResult SearchForOrganizationalUnit(string name, string searchLocation);
        
        /// <summary>
        /// Issues a directory seach and determines if a user exists based on the specifics provided. The attributes can be the sAMAccountname of the group,
        /// or can be the common name as well. An example of passing a pattern is &quot;*John*&quot;
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="attribute">[LDAP] attribute in which to filter up results</param>
        /// <param name="data">token to filter the results, supplied by user</param>
        /// <returns>[ActiveDirectoryUser] object based on the criteria provided, null if not found</returns>
        ActiveDirectoryUser SearchForUser(string searchLocation, string attribute, string data);

        /// <summary>
        /// Searches for a user account by its distinguished name
        /// </summary>
        /// <returns>[ActiveDirectoryUser] result of the search</returns>
        ActiveDirectoryUser SearchForUserByDistiguishedName(string searchLocation, string distinguishedName);

        /// <summary>
        /// Searchs for users in the specified location irrespective of their membership of any groups.
        /// </summary>
        /// <param name="firstName">the first name of the user</param>
        /// <param name="lastName">the last name of the user</param>
        /// <param name="searchLocation">the LDAP Path</param>
        /// <returns></returns>
        List<ActiveDirectoryUser> SearchForUsers(string searchLocation, string firstName, string lastName);

        /// <summary>
        /// Searchs for users in the specified locations irrespective of their membership of any groups.
        /// </summary>
        /// <param name="firstName">the first name of the user</param>
        /// <param name="lastName">the last name of the user</param>
        /// <param name="searchLocation">the LDAP Paths</param>
        /// <returns></returns>
        List<ActiveDirectoryUser> SearchForUsers(string[] searchLocation, string firstName, string lastName);

        /// <summary>
        /// Issues a Directory Search based on a known member of a group. The results will be all users in the group.
        /// </summary>
        /// <param name="searchLocation">[LDAP] Root to begin the search, minus the [LDAP://]</param>
        /// <param name="group">[Group] to get the users in the group</param>
        /// <returns>Collection of Account Names</returns>
        List<ActiveDirectoryUser> UsersInGroup(string searchLocation, Group group);

        #endregion
    }
}
