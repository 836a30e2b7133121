using System;
using System.DirectoryServices;
using System.Security.Permissions;
using ActiveDirectoryServices.Exceptions;

namespace ActiveDirectoryServices
{
    [Serializable()]
	public class OrganizationalUnitService : AbstractActiveDirectoryService, IOrganizationalUnitService
	{
        #region FORMAT

        /// <summary>
        /// Relative name of the new entry; the caller's name is passed through PrepareCN before it
        /// is placed here.
        /// </summary>
        private const string FORMAT_CN = "OU={0}";
        private const string FORMAT_LDAP_PATH = "LDAP://{0}/{1}";

        #endregion FORMAT

        #region SCHEMA

        private const string SCHEMA_CLASS_NAME = "organizationalUnit";

        #endregion SCHEMA

        #region ERROR_MESSAGE

        private const string ERROR_MESSAGE_OU_NOT_CREATED = "Organizational Unit was not created!";
        
        #endregion ERROR_MESSAGE

        #region Public Behaviors

        public void CreateOrganizationalUnitFor(string name, string parentLocation)
        {
            try
            {
                using (DirectoryEntry parentDirectoryEntryObject = new DirectoryEntry(String.Format(FORMAT_LDAP_PATH, DomainName, parentLocation), 
                    ActiveDirectoryUserName, Password, AuthenticationType))
                {
                    // Children.Add only stages the new entry in memory; nothing reaches the server
                    // until CommitChanges below.
                    DirectoryEntry organizationalUnitObject = parentDirectoryEntryObject.Children.Add(string.Format(FORMAT_CN, this.PrepareCN(name)), SCHEMA_CLASS_NAME);
                    using (organizationalUnitObject)
                    {
                        // Mono's Children.Add ignores the schema class name, so it is set as well.
                        organizationalUnitObject.Properties["objectClass"].Value = SCHEMA_CLASS_NAME;
                        organizationalUnitObject.CommitChanges();
                    }
                }
            }
            catch (Exception exception)
            {
                // Keeps the original exception as the inner exception and attaches both inputs as
                // context, so the failing OU can be identified.
                ObjectNotSavedException thisException = new ObjectNotSavedException(ERROR_MESSAGE_OU_NOT_CREATED, exception);
                thisException.AddContextItem("name", name);
                thisException.AddContextItem("ParentLocation", parentLocation);
                throw thisException;
            }
            
        }
        #endregion Public Behaviors

        #region Constructors

        public OrganizationalUnitService(string connnectionString) : base(connnectionString) { }
        public OrganizationalUnitService(string domainName, string activeDirectoryUserName, string password) : base(domainName, activeDirectoryUserName, password) { }

        #endregion Constructors

		#region Properties
		#endregion Properties

		#region Events
		#endregion Events
	}
}
