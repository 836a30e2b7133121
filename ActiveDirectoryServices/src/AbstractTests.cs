/*
 * Constants shared by test fixtures: connection strings that give only a domain name, with the
 * matching directory root and container paths. One further connection string is read from the
 * ActiveDirectoryConnectionString application setting.
 */
using System;
using Quatalia.Framework.Domain;
using NUnit.Framework;
using System.DirectoryServices;

namespace ActiveDirectoryServices
{
    [Serializable]
    public abstract class AbstractTests
    {
        #region Constants

        protected const string PELTATIA_CONNECTION_STRING = "Domain Name=first.example";
        protected const string PELTATIA_ROOT = "DC=first,DC=example";
        protected const string PELTATIA_USER_LOCATION = "OU=First Users,DC=first,DC=example";
        protected const string PELTATIA_USER_PREVIOUSE_EMPLOYEES_LOCATION = "OU=Previous Employees,OU=First Users,DC=first,DC=example";

        protected const string TRIAD_CONNECTION_STRING = "Domain Name=testsecond.example";
        protected const string TRIAD_ROOT = "DC=testsecond,DC=example";

        /// <summary>
        /// Read once, when the type is first initialized. It is null if that setting is absent.
        /// </summary>
        protected static readonly string DEV_QUAVIZO_CONNECTION_STRING = System.Configuration.ConfigurationManager.AppSettings["ActiveDirectoryConnectionString"];
        protected const string DEV_QUAVIZO_DNC="DC=devthird,DC=example";

        #endregion
    }
}
