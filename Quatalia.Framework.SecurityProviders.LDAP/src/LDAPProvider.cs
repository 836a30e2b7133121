/*
 * Authenticates a user against Active Directory, looks up the account and its groups, and renders
 * them as a roles XML document for one application. RolesFor calls PrimRolesFor, which
 * authenticates through ActiveDirectoryUserWith and fetches groups with GroupsForUser. It then
 * builds the XML top-down: a user node, one application node, one role per group, and the full
 * facility list repeated inside each role. The connection string and search locations are read
 * from ApplicationConfiguration on every access. UserWith separately binds to a directory entry by
 * GUID with configured service credentials.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;

using ActiveDirectoryServices;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Security.Exceptions;
using Quatalia.Framework.OrganizationalHierarchyService;
using Quatalia.Framework.Security;
using SecuritySecurityException = Quatalia.Framework.Domain.Security.Exceptions.SecurityException;

namespace Quatalia.Framework.SecurityProviders
{
    /// <summary>
    /// Has no instance fields, so every instance behaves the same; each setting is read from
    /// configuration when it is needed.
    /// </summary>
    [Serializable]
    public class LDAPProvider : ISecurityProvider
    {
        #region Constants

        private const string CONFIG_SEARCH_LOCATION = "SearchLocation";
        private const string CONFIG_GROUP_SEARCH_LOCATION = "GroupSearchLocation";
        private const string CONFIG_ACTIVE_DIRECTORY_CONNECTION_STRING = "ActiveDirectoryConnectionString";
        private const string KEY_SECURITY_DOMAIN = "SecurityDomain";
        /// <summary>
        /// Separator between the login name and the domain in a UPN; LoginNameFrom keeps only the
        /// text before its first occurrence.
        /// </summary>
        private const string DOMAIN_PREFIX = "@";
        private const string SAM_ACCOUNT_NAME_KEY = "samAccountName";

        /// <summary>
        /// Values are inserted with String.Format, so directory values are XML-escaped before
        /// insertion to keep the document loadable by XmlDocument.
        /// </summary>
        private const string TEMPLATE_ROLES_XML_USER_NODE = "<User IsAuthenticated='True' EmployeeId='{0}' FirstName='{1}' MiddleName='{2}' LastName='{3}' Email='{4}' GUID='{5}' StatusCD='{6}'><Applications>{7}</Applications></User>";
        /// <summary>
        /// Placeholder {0} appears twice, so the application name fills both Name and
        /// AppDescription.
        /// </summary>
        private const string TEMPLATE_ROLES_XML_APPLICATION_NODE = "<Application Name='{0}' TypeCD='MSWEB' GUID='{1}' SecurityCD='SQL' StatusCD='ACTIVE' AppViewTypeCD='INTERNAL' AppLoginURL='' AppLoginIP='' AppCategory='' AppDescription='{0}' ETenetLoginURL='' CredentialTypeCD=''><Roles>{2}</Roles></Application>";
        private const string TEMPLATE_ROLES_XML_ROLE_NODE = "<Role AppRoleID='' AppID='' Name='{0}' GUID=''><Facilities>{1}</Facilities></Role>";
        private const string TEMPLATE_ROLES_XML_FACILITY_NODE = "<Facility HspCode='{0}' FacilityID='' FullName='{1}' OrgTypeCD='{2}' Status='ACTIV' />";
        private const string DISTINGUISHED_NAME_CN = "CN=";
        private const char COMMA = ',';

        #endregion

        #region ISecurityProvider Members

        /// <summary>
        /// Returns true when ActiveDirectoryUserWith completes and false when it throws
        /// SecuritySecurityException. Because that method wraps every failure, including lookup and
        /// connection errors, in that type, any failure reads as false.
        /// </summary>
        public bool HasUserWith(string upn, string password)
        {
            bool returnValue = false;

            try
            {
                ActiveDirectoryUser user = ActiveDirectoryUserWith(upn, password);
                returnValue = true;
            }
            catch (SecuritySecurityException)
            {
                returnValue = false;
            }

            return returnValue;
        }

        public string LegacyUserWith(string upn, string password, string legacyApplicationName)
        {
            throw new NotSupportedException(ErrorMessages.LegacyNotSupported);
        }

        public void Logout(User user)
        {
            throw new NotImplementedException();
        }

        public string RolesFor(Application application, string upn, string password)
        {
            return PrimRolesFor(application, upn, password);
        }

        public string RolesFor(Application application)
        {
            throw new NotSupportedException(ErrorMessages.ApplicationRolesNotSupported);
        }

        public string UsersIn(Application application, Role role, Facility facililty)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        // --------------------------------------------------------------------------------------------------

        #region UserWith

        public User UserWith(Guid directoryGuid)
        {
            string userName = ApplicationConfiguration.Settings["LDAPProvider.UserID"];
            string password = ApplicationConfiguration.Settings["LDAPProvider.Password"];
            string ldapPath = String.Format("LDAP://{0}<GUID={1}>", ApplicationConfiguration.Settings["LDAPProvider.Server"], directoryGuid);

            User user = new User();
            try
            {
                DirectoryEntry directoryEntry = new DirectoryEntry(ldapPath, userName, password, AuthenticationTypes.ServerBind);

                // Indexing [0] on an empty property collection throws ArgumentOutOfRangeException,
                // so a missing givenName or sn leaves that name unset instead of failing the
                // lookup.
                try
                {
                    user.FirstName = (string) directoryEntry.Properties["givenName"][0];
                }
                catch (ArgumentOutOfRangeException) { }

                try
                {
                    user.LastName = (string) directoryEntry.Properties["sn"][0];
                }
                catch (ArgumentOutOfRangeException) { }

                user.Guid = directoryEntry.Guid;
            }
            catch (Exception)
            {
                // Windows reports a GUID it cannot find as DirectoryServicesCOMException; Mono
                // reports it with its own LDAP exception, and has no DirectoryEntry.Guid at all.
                user = null;
            }

            return user;
        }

        #endregion

        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------

        #region Primitive Methods

        private string PrimRolesFor(Application application, string upn, string password)
        {
            // A failed authentication stops here with an exception before any group lookup. A
            // failed group lookup instead yields an empty list and still produces XML with no
            // roles.
            ActiveDirectoryUser user = ActiveDirectoryUserWith(upn, password);
            List<Group> groups = GroupsForUser(user);
            return UserRolesXmlUsing(application, user, groups);
        }

        internal ActiveDirectoryUser ActiveDirectoryUserWith(string upn, string password)
        {
            ActiveDirectoryUser user = null;

            try
            {
                // A new service is created for each call, using the connection string read from
                // configuration at that moment.
                AuthenticationService authenticationService = new AuthenticationService(ADConnectionString);

                bool isUserAuthenticated = authenticationService.AuthenticateUserWith(upn, password);

                if (isUserAuthenticated)
                {
                    // Only the part before '@' is searched, e.g. 'user1@domain' is looked up as
                    // samAccountName 'user1'.
                    user = PrimActiveDirectoryUserWith(LoginNameFrom(upn));
                }
                else
                {
                    // This exception is itself caught by the handler below and rewrapped, so
                    // callers receive the ErrorValidatingUser message with the credentials message
                    // formatted inside it.
                    throw new SecuritySecurityException(ErrorMessages.InvalidUserCredentials, Severity.Severe);
                }
            }
            catch (Exception exception)
            {
                throw new SecuritySecurityException(string.Format(ErrorMessages.ErrorValidatingUser, exception.Message), exception, Severity.Severe);
            }

            return user;
        }

		private ActiveDirectoryUser PrimActiveDirectoryUserWith(string upn)
		{
			// Stripping again has no effect when the caller already passed a bare login name,
			// since a name without '@' is returned unchanged.
			string loginName = LoginNameFrom(upn);
			LookUpService lookUpService = new LookUpService(ADConnectionString);
			// Searches under the configured SearchLocation, matching the login name against
			// samAccountName.
			ActiveDirectoryUser user = lookUpService.SearchForUser(SearchLocation, SAM_ACCOUNT_NAME_KEY, loginName);
			
			return user;
		}

        internal List<Group> GroupsForUser(ActiveDirectoryUser user)
        {
            // Any exception from the lookup is swallowed and an empty list is returned, so the
            // caller renders the user with no roles instead of failing.
            try
            {
                LookUpService lookUpService = new LookUpService(ADConnectionString);
                return lookUpService.GroupsForUser(GroupSearchLocation, user);
            }
            catch (Exception)
            {
                return new List<Group>();
            }
        }

        private string LoginNameFrom(string upn)
        {
            string returnValue = String.Empty;
            // Uses the first '@'; with no '@' the whole string is the login name, and with a
            // leading '@' the result is empty.
            int index = upn.IndexOf(DOMAIN_PREFIX);

            if (index < 0) returnValue = upn;
            else returnValue = upn.Substring(0, index);

            return returnValue;
        }

        #endregion

        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------

        #region Support Methods

        private string UserRolesXmlUsing(Application application, ActiveDirectoryUser user, List<Group> groups)
        {
            // EmployeeId is the fixed value 3 and StatusCD is empty. Directory-supplied text is
            // escaped, while the GUID string contains only hex digits and hyphens. The nested
            // application XML goes in as markup, so it must not be escaped.
            string template = TEMPLATE_ROLES_XML_USER_NODE;
            object[] parameters = new object[] {
                3, XmlEscape(user.FirstName), XmlEscape(user.MiddleName), XmlEscape(user.LastName), XmlEscape(Convert.ToString(user.EmailAddressFor("Work"))),
                user.Guid.ToString(), string.Empty, ApplicationXmlUsing(application, groups)
            };

            return String.Format(template, parameters);
        }

        private string ApplicationXmlUsing(Application application, List<Group> groups)
        {
            // The roles markup is built first and placed inside the Roles element of this single
            // application node.
            return String.Format(
                TEMPLATE_ROLES_XML_APPLICATION_NODE,
                application.Name, application.ApplicationGUID, RolesXmlUsing(groups));
        }

        private string RolesXmlUsing(List<Group> groups)
        {
            // The facility list is built once and the same string is embedded in every role, so
            // each role lists all facilities in the hierarchy. With no groups the Roles element is
            // empty, but the hierarchy is still fetched.
            string facilityXml = AllFacilitiesXml();

            StringBuilder sb = new StringBuilder();

            foreach (Group @group in groups)
            {
                sb.Append(RoleXmlUsing(@group, facilityXml));
            }

            return sb.ToString();
        }

        private string RoleXmlUsing(Group @group, string facilityXml)
        {
            // The role name is the group's CN, e.g. 'CN=Admins,OU=Groups,...' gives Role
            // Name='Admins'; a distinguished name without 'CN=' gives an empty Name.
            return String.Format(TEMPLATE_ROLES_XML_ROLE_NODE, XmlEscape(ParseGroupNameFrom(@group.DistinguishedName)), facilityXml);
        }

        private static string XmlEscape(string value)
        {
            // Replaces <, >, &, double quote and apostrophe with entities; the apostrophe matters
            // because the templates quote attributes with single quotes.
            return System.Security.SecurityElement.Escape(value);
        }

        private string AllFacilitiesXml()
        {
            StringBuilder stringBuilder = new StringBuilder();
                // Fetches the whole organizational hierarchy on every call, and each facility it
                // reports becomes one Facility element.
                OrganizationalUnit organizationalHierarchy = OrganizationalService.Service.GetOrganizationalHierarchy();
            
            foreach (Facility facility in organizationalHierarchy.AllFacilities())
            {
                stringBuilder.Append(FacilityXmlUsing(facility));
            }
            
            return stringBuilder.ToString();
        }

        private string FacilityXmlUsing(Facility facility)
        {
            // OrgTypeCD is left empty, and FacilityID stays blank in the template.
            return String.Format(TEMPLATE_ROLES_XML_FACILITY_NODE, facility.Code, facility.Name, string.Empty);
        }

        internal string ParseGroupNameFrom(string distinguishedName)
        {
            string returnValue = string.Empty;
            // Once 'CN=' is found anywhere, the substring starts at index 3 and ends at the first
            // comma, so it reads the leading component. For 'CN=abcd,OU=Groups' the comma is at 7,
            // giving length 7 - 3 = 4 and 'abcd'. With no 'CN=' the result stays empty.
            int position = distinguishedName.IndexOf(DISTINGUISHED_NAME_CN);
            if (position > -1)
            {
                int endPosition = distinguishedName.IndexOf(COMMA);
                returnValue = distinguishedName.Substring(DISTINGUISHED_NAME_CN.Length, endPosition - DISTINGUISHED_NAME_CN.Length);
            }

            return returnValue;
        }

        #endregion

        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------------------------

        #region Properies

        private string ADConnectionString
        {
            // Read from configuration on every access rather than cached, so a changed setting
            // applies to the next call.
            get
            {
                return ApplicationConfiguration.Settings[CONFIG_ACTIVE_DIRECTORY_CONNECTION_STRING];
            }
        }

        private string SearchLocation
        {
            get
            {
                return ApplicationConfiguration.Settings[CONFIG_SEARCH_LOCATION];
            }
        }

        private string GroupSearchLocation
        {
            get
            {
                return ApplicationConfiguration.Settings[CONFIG_GROUP_SEARCH_LOCATION];
            }
        }

        #endregion
    }
}
