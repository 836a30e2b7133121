/*
 * Manages user accounts in an Active Directory domain: creating, finding, updating, moving,
 * renaming and deleting user objects, changing or setting passwords, and reading or changing
 * userAccountControl flags and the large-integer time attributes. Most operations on an existing
 * user start with Find, which turns the user's configured primary property into a directory search
 * and binds a new DirectoryEntry with the service's credentials; the caller reads or writes
 * properties, commits, and disposes that entry. Failures are wrapped in domain exceptions that
 * carry context items such as the user's string form. When built from several connection strings,
 * FindUserEntryWith walks the PDC and failover servers and switches the service's ConnectionString
 * to the first server that answers, so later calls go to that server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Runtime.InteropServices;
using ActiveDirectoryServices.Exceptions;
using Quatalia.Framework.Domain.Exceptions;

namespace ActiveDirectoryServices
{
    /// <summary>
    /// DomainName, ConnectionString, ActiveDirectoryUserName, Password and AuthenticationType come
    /// from AbstractActiveDirectoryService; every DirectoryEntry this class opens is bound with
    /// those credentials.
    /// </summary>
    [Serializable]
    public class UserService : AbstractActiveDirectoryService, IUserService
    {
        #region Constants

        /// <summary>
        /// Relative name of a user object, filled with PrepareCN's output at creation, move and
        /// rename so that all three build the name the same way.
        /// </summary>
        private const string FORMAT_CN = "CN={0}";
        private const string FORMAT_LDAP_PATH = "LDAP://{0}/{1}";
        /// <summary>
        /// Serves three roles: the schema class passed to Children.Add, the objectClass value
        /// written at creation, and the context-item key under which exceptions record
        /// user.ToString().
        /// </summary>
        private const string USER_SCHEMA_CLASS_NAME = "user";
        /// <summary>
        /// ADSI method names called through DirectoryEntry.Invoke: SetPassword takes only the new
        /// password, ChangePassword takes the old and the new.
        /// </summary>
        private const string SET_PASSWORD_ATTRIBUTE = "SetPassword";
        private const string CHANGE_PASSWORD_ATTRIBUTE = "ChangePassword";
        /// <summary>
        /// Flag attribute read by GetAccountControlAttribute and written back as a decimal string
        /// by every flag-changing method.
        /// </summary>
        private const string USER_ACCOUNT_CONTROL_ATTRIBUTE = "userAccountControl";
        /// <summary>
        /// accountExpires, pwdLastSet and lockoutTime are large integers and are read through
        /// LargeIntegerValueOf; badPwdCount is read as a plain int.
        /// </summary>
        private const string ACCOUNT_EXPIRES_ATTRIBUTE = "accountExpires";
        private const string PASSWORD_LAST_SET_ATTRIBUTE = "pwdLastSet";
        private const string BAD_PASSWORD_COUNT_ATTRIBUTE = "badPwdCount";
        private const string LOCKOUT_TIME_ATTRIBUTE = "lockoutTime";
        /// <summary>
        /// Written to accountExpires to remove an expiration; AccountExpirationFor treats this
        /// value and 0 alike as no expiration.
        /// </summary>
        private const long NEVER = long.MaxValue;
        
        private const string ERROR_MESSAGE_USER_NOT_FOUND =
            "User was not found!";

        private const string ERROR_MESSAGE_USER_NOT_CREATED =
            "User was not created!";

        private const string ERROR_MESSAGE_USER_NOT_UPDATED = 
            "User was not updated!";

        private const string ERROR_MESSAGE_USER_NOT_DELETED =
            "User was not deleted!";

        private const string ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_BE_ENABLED =
            "The user account could not be enabled!";

        private const string ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_BE_DISABLED = 
            "The user account could not be disabled!";

        private const string ERROR_MESSAGE_COULD_NOT_READ_ACCOUNT_CONTROL_ATTRIBUTE =
            "Unable to read the user account control attribute!";
        
        private const string ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_REQUIRE_PASSWORD =
            "The user account could not be set to require a password!";
        
        private const string ERROR_MESSAGE_USER_COULD_NOT_CHANGE_PASSWORD = 
            "The user password was not changed!";

        private const string ERROR_MESSAGE_USER_COULD_NOT_SET_PASSWORD =
            "The user password could not be set!";

        private const string ERROR_MESSAGE_USER_COULD_NOT_BE_MOVED =
            "The user could not be moved!";

        private const string ERROR_MESSAGE_USER_COULD_NOT_BE_RENAMED =
            "The user could not be renamed!";

        /// <summary>
        /// The placeholder is filled with the configured PrimaryPropertyKey in
        /// GetPrimarySearchDataFrom.
        /// </summary>
        private const string ERROR_MESSAGE_USER_PROPERTY_NOT_FOUND = 
            "An error occured will trying to retrieve the value for the ActiveDirectoryUser property: {0}";        

        #endregion


        #region Member Variables

        /// <summary>
        /// Stays null unless the list constructor ran; ConnectionStringsToSearch then falls back to
        /// the single ConnectionString.
        /// </summary>
        private ActiveDirectoryConnectionStrings i_ConnectionStrings;

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors leave i_ConnectionStrings null, so FindUserEntryWith searches only the
        /// one configured server.
        /// </summary>
        public UserService(string connnectionString) : base(connnectionString){}
        public UserService(string domainName, string activeDirectoryUserName, string password) : base(domainName, activeDirectoryUserName, password){}

        /// <summary>
        /// Several servers of one domain: the first in failover order is the service's own; the
        /// PDC and failover order serve FindUserEntryWith.
        /// </summary>
        public UserService(List<string> connnectionStrings)
            : base(new ActiveDirectoryConnectionStrings(connnectionStrings).FailoverConnectionStrings.Keys[0].ConnectionString)
        {
            // A second ActiveDirectoryConnectionStrings is built from the same list because the
            // instance made inside the base call cannot be stored; both are built from one list,
            // so the base ConnectionString is the first failover entry of this one.
            i_ConnectionStrings = new ActiveDirectoryConnectionStrings(connnectionStrings);
        }
        
        #endregion

        #region Methods

        #region Organizational Specific Methods

        /// <summary>
        /// Returns a collection of groups the user is member of. Not limited to any particular nesting level.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="searchFilter">The search filter.</param>
        /// <returns></returns>
        public ArrayList MemberOfGroups(ActiveDirectoryUser user, string searchFilter)
        {
            ArrayList members = new ArrayList();

            return members;
        }

        /// <summary>
        /// Returns a collection of OUs the user is located directly in.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public ArrayList OUsForUser(ActiveDirectoryUser user)
        {
            ArrayList OUs = new ArrayList();

            return OUs;
        }

        #endregion

        /// <summary>
        /// Returns true or throws; it never returns false. A failed Find throws before the try, so
        /// a not-found user surfaces as Find's exception, without the password context.
        /// </summary>
        public bool ChangePasswordFor(ActiveDirectoryUser user, string oldPassword, string newPassword)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                PasswordOperationException exception = null;

                try
                {
                    try
                    {
                        userEntry.Invoke(
                            CHANGE_PASSWORD_ATTRIBUTE,
                            new object[]{oldPassword, newPassword}
                        );
                    }
                    catch (System.Reflection.TargetInvocationException tiEx)
                    {
                        // Invoke wraps whatever the ADSI method raises in
                        // TargetInvocationException; unwrapping it here makes the directory's own
                        // error the inner exception of the PasswordOperationException built below.
                        throw tiEx.InnerException;
                    }
                }
                catch (Exception ex)
                {
                    exception = new PasswordOperationException(
                        ERROR_MESSAGE_USER_COULD_NOT_CHANGE_PASSWORD, ex
                    );
                    // Only user.ToString() is recorded; neither password is added to the
                    // exception.
                    exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                    throw exception;
                }
            }
            return true;
        }

        //http://support.microsoft.com/kb/326813
        //http://msdn.microsoft.com/en-us/library/system.directoryservices.directoryentry.password.aspx
        public bool SetPasswordFor(ActiveDirectoryUser user, string newPassword)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                PasswordOperationException exception = null;

                try
                {
                    try
                    {
                        // The entry is bound with the service account before SetPassword, which
                        // unlike ChangePassword needs no knowledge of the current password.
                        userEntry.Username = ActiveDirectoryUserName;
                        userEntry.Password = Password;
                        userEntry.Invoke(
                            SET_PASSWORD_ATTRIBUTE,
                            new object[] { newPassword }
                        );

                    }
                    catch (System.Reflection.TargetInvocationException tiEx)
                    {
                        throw tiEx.InnerException;
                    }
                }
                catch (Exception ex)
                {
                    exception = new PasswordOperationException(
                        ERROR_MESSAGE_USER_COULD_NOT_SET_PASSWORD, ex
                    );
                    exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                    throw exception;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens and disposes its own entry; the check is on the PasswordNotRequired bit of
        /// userAccountControl.
        /// </summary>
        public bool IsPasswordRequiredFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return IsPasswordRequiredFor(userEntry);
            }
        }

        /// <summary>
        /// Does nothing but return true when a password is already required. Read failures inside
        /// IsPasswordRequiredFor escape as UserAccountPropertyException without the user context
        /// item, since they happen outside the inner try.
        /// </summary>
        public bool RequirePasswordFor(ActiveDirectoryUser user)
        {
            DirectoryEntry userEntry = Find(user);

            try
            {
                if (!IsPasswordRequiredFor(userEntry))
                {
                    try
                    {
                        AdsUserFlags userFlags =
                            (AdsUserFlags)Convert.ToInt32(userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value);
                        // XOR clears the bit only because the check above just saw it set; reached
                        // with the bit clear, it would set it instead.
                        userFlags ^= AdsUserFlags.PasswordNotRequired;

                        // Written back as the decimal string of the int, the same form the other
                        // flag writers use.
                        userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value = ((int)userFlags).ToString();
                        userEntry.CommitChanges();
                    }
                    catch (Exception e)
                    {
                        Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(
                            ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_REQUIRE_PASSWORD, e
                        );
                        exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                        throw exception;
                    }
                }
            }
            finally
            {
                // Disposes the entry whether the change succeeded, was skipped or threw.
                if (userEntry != null) userEntry.Dispose();
            }
            return true;
        }

        public bool IsAccountEnabledFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return IsAccountEnabledFor(userEntry);
            }
        }

        /// <summary>
        /// Each of these checks runs its own search and binds its own entry, so calling both costs
        /// two lookups.
        /// </summary>
        public bool IsAccountDisabledFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return !IsAccountEnabledFor(userEntry);
            }
        }

        /// <summary>
        /// Returns true when the account was already enabled. Find runs before the try, so a
        /// not-found user is not given the user context item.
        /// </summary>
        public bool EnableAccountFor(ActiveDirectoryUser user)
        {
            DirectoryEntry userEntry = Find(user);

            try
            {
                if (!IsAccountEnabledFor(userEntry))
                {
                    AdsUserFlags userFlags =
                        (AdsUserFlags)Convert.ToInt32(userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value);

                    // XOR is used on a bit just seen set, so it clears AccountDisabled and keeps
                    // every other flag.
                    userFlags ^= AdsUserFlags.AccountDisabled;

                    userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value = ((int)userFlags).ToString();
                    userEntry.CommitChanges();
                }
            }
            catch (EnterpriseException e)
            {
                // Domain exceptions, such as a failed read of the flags, are passed on with the
                // user added rather than wrapped a second time.
                e.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_BE_ENABLED, e);
                exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw exception;
            }
            finally
            {
                if (userEntry != null) userEntry.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Returns true when the account is already disabled; no write happens then.
        /// </summary>
        public bool DisableAccountFor(ActiveDirectoryUser user)
        {
            DirectoryEntry userEntry = Find(user);

            try
            {
                if (IsAccountEnabledFor(userEntry))
                {
                    AdsUserFlags userFlags =
                        (AdsUserFlags)Convert.ToInt32(userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value);
                    // OR sets AccountDisabled and keeps every other flag as read.
                    AdsUserFlags newUserFlags = userFlags | AdsUserFlags.AccountDisabled;

                    userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value = ((int)newUserFlags).ToString();
                    userEntry.CommitChanges();
                }
            }
            catch (EnterpriseException e)
            {
                e.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(ERROR_MESSAGE_USER_ACCOUNT_COULD_NOT_BE_DISABLED, e);
                exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw exception;
            }
            finally
            {
                if (userEntry != null) userEntry.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Binds the parent container named by user.ParentLocation, adds a child with the prepared
        /// CN, fills every mapped attribute, commits, then reads back the server-assigned
        /// distinguished name and GUID into the same user object, which is returned. Any failure,
        /// including one in a property setter, becomes ObjectNotSavedException carrying
        /// ParentLocation and UPN.
        /// </summary>
        public ActiveDirectoryUser CreateAccountFor(ActiveDirectoryUser user)
        {
            DirectoryEntry adRoot;
            DirectoryEntry newUser;

            try
            {
                adRoot = new DirectoryEntry(
                    string.Format(FORMAT_LDAP_PATH, DomainName, user.ParentLocation),
                    ActiveDirectoryUserName,
                    Password,
                    AuthenticationType);

                newUser = adRoot.Children.Add(
                    string.Format(FORMAT_CN, PrepareCN(user.CommonName)), 
                    USER_SCHEMA_CLASS_NAME);

                using (newUser)
                {
                    // Mono's Children.Add ignores the schema class name, so it is set as well.
                    newUser.Properties["objectClass"].Value = USER_SCHEMA_CLASS_NAME;
                    // The four setters only stage values in the property cache; nothing reaches
                    // the directory until the CommitChanges below.
                    SetUserProfileProperties(newUser, user);
                    SetUserDynamicProfileProperties(newUser, user);
                    SetUserPhoneProperties(newUser, user);
                    SetUserAddressProperties(newUser, user);

                    newUser.CommitChanges();
                    // Reloads the entry after the commit so that values assigned by the server,
                    // read next, are present in the property cache.
                    newUser.RefreshCache();

                    // AttributeValueFor returns an empty string when the attribute is absent, so
                    // DistinguishedName is never set to null here.
                    user.DistinguishedName = AttributeValueFor(
                        newUser, ActiveDirectoryConfigurationHandler.DistinguishedName);
                    // "D" gives the hyphenated 36-character form, for example
                    // xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx. Mono has no DirectoryEntry.Guid and
                    // hands binary values back as text, so there the GUID stays unset.
                    byte[] guid = newUser.Properties[ActiveDirectoryConfigurationHandler.Guid].Value as byte[];
                    // new Guid(byte[]) needs exactly 16 bytes; any other length throws, and the
                    // catch below reports it as a creation failure after CommitChanges has already
                    // stored the object.
                    user.GUID = guid == null ? null : new Guid(guid).ToString("D");
                }
            }
            catch (Exception e)
            {
                ObjectNotSavedException ex = new ObjectNotSavedException(ERROR_MESSAGE_USER_NOT_CREATED, e);
                ex.AddContextItem("ParentLocation", user.ParentLocation);
                ex.AddContextItem("UPN", user.UPN);
                throw (ex);
            }

            return user;
        }

        /// <summary>
        /// The order matters: the object must exist before a password can be set, and the password
        /// step runs before enabling. Each step finds the user again through the primary property,
        /// so that property must be filled on user before the call. If a later step throws, the
        /// created account stays in the directory and is not enabled by this method.
        /// </summary>
        public ActiveDirectoryUser CreateEnabledAccountFor(ActiveDirectoryUser user, string initialPassword)
        {
            user = CreateAccountFor(user);
            SetPasswordFor(user, initialPassword);
            EnableAccountFor(user);

            return user;
        }

        /// <summary>
        /// Uses the lookup service to find a user in AD
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public ActiveDirectoryUser FindAccountFor(ActiveDirectoryUser user)
        {
            ActiveDirectoryUser userFound = null;

            LookUpService lookupService = new LookUpService(ConnectionString);
            string searchData = GetPrimarySearchDataFrom(user);

            userFound = lookupService.SearchForUser(
                lookupService.DefaultNamingContext,
                ActiveDirectoryUserConfigurationHandler.ActiveDirectoryAttribute,
                searchData);

            return userFound;
        }

        /// <summary>
        /// Updates user properties
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public ActiveDirectoryUser UpdateAccountFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                try
                {
                    SetUserProfileProperties(userEntry, user);
                    SetUserDynamicProfileProperties(userEntry, user);
                    SetUserPhoneProperties(userEntry, user);
                    SetUserAddressProperties(userEntry, user);
                           
                    userEntry.CommitChanges();
                }
                catch (Exception e)
                {
                    Exceptions.ObjectNotSavedException exception = new Exceptions.ObjectNotSavedException(ERROR_MESSAGE_USER_NOT_UPDATED, e);
                    exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                    throw exception;
                }
            }

            return user;
        }

        /// <summary>
        /// Deletes user from AD
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool DeleteAccountFor(ActiveDirectoryUser user)
        {
            DirectoryEntry userEntry = Find(user);

            try
            {
                DirectoryEntry userParentEntry = userEntry.Parent;

                try
                {
                    userParentEntry.Children.Remove(userEntry);
                }
                finally
                {
                    if (userParentEntry != null) userParentEntry.Dispose();
                }
            }
            catch (Exception e)
            {
                ObjectNotRemovedException exception = new ObjectNotRemovedException(ERROR_MESSAGE_USER_NOT_DELETED, e);
                exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw exception;
            }
            finally
            {
                if (userEntry != null) userEntry.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Works in two phases: the user is found and its distinguished name read, then that entry
        /// is disposed and new entries are bound directly by path for the user and for newLocation.
        /// On success user.DistinguishedName holds the name read from the moved entry.
        /// </summary>
        public bool MoveAccountFor(ActiveDirectoryUser user, string newLocation)
        {
            string distinguisedName = null;

            ///get user dn
            DirectoryEntry userEntry = Find(user);
            try
            {
                // A missing distinguishedName comes back as an empty string, which makes the path
                // in the next phase end at the domain.
                distinguisedName = AttributeValueFor(userEntry,
                    ActiveDirectoryConfigurationHandler.DistinguishedName);
            }
            finally
            {
                if (userEntry != null) userEntry.Dispose();
            }

            ///try to move the user object to the newLocation
            try
            {
                // userEntry is reused for the entry bound directly by distinguished name.
                userEntry = new DirectoryEntry(
                    string.Format(FORMAT_LDAP_PATH, DomainName, distinguisedName),
                    ActiveDirectoryUserName,
                    Password,
                    AuthenticationType);
                try
                {
                    DirectoryEntry newLocationEntry = new DirectoryEntry(
                        string.Format(FORMAT_LDAP_PATH, DomainName, newLocation),
                        ActiveDirectoryUserName,
                        Password,
                        AuthenticationType);
                    try
                    {
                        // The relative name is given escaped, as at creation: Mono otherwise builds the
                        // new DN from the entry's unescaped Name.
                        userEntry.MoveTo(newLocationEntry, string.Format(FORMAT_CN, PrepareCN(
                            AttributeValueFor(userEntry, ActiveDirectoryConfigurationHandler.CommonName))));

                        // Of the methods that change a user's position or name, only this one and
                        // CreateAccountFor refresh user.DistinguishedName.
                        user.DistinguishedName = AttributeValueFor(
                            userEntry, ActiveDirectoryConfigurationHandler.DistinguishedName);
                    }
                    finally
                    {
                        if (newLocationEntry != null) newLocationEntry.Dispose();
                    }
                }
                finally
                {
                    if (userEntry != null) userEntry.Dispose();
                }
            }
            catch (Exception e)
            {
                ObjectNotSavedException exception = new ObjectNotSavedException(ERROR_MESSAGE_USER_COULD_NOT_BE_MOVED, e);
                exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                // newLocation is recorded alongside the user so that a failed move names both
                // ends.
                exception.AddContextItem("newLocation", newLocation);
                throw exception;
            }

            return true;
        }

        /// <summary>
        /// The old object is found through the primary property while the new name comes from
        /// user.CommonName. If the primary property is CommonName itself, the search uses the new
        /// name and finds nothing unless an object already has it. user.DistinguishedName is not
        /// updated here.
        /// </summary>
        public bool RenameAccountFor(ActiveDirectoryUser user)
        {
            //http://msdn2.microsoft.com/en-us/library/system.directoryservices.directoryentry.rename.aspx

            string distinguishedName = null;
            DirectoryEntry userEntry = Find(user);
            try
            {
                distinguishedName =
                    AttributeValueFor(userEntry, ActiveDirectoryConfigurationHandler.DistinguishedName);
            }
            finally
            {
                if (userEntry != null) userEntry.Dispose();
            }

            ///try to rename the user object
            try
            {
                userEntry = new DirectoryEntry(
                    string.Format(FORMAT_LDAP_PATH, DomainName, distinguishedName),
                    ActiveDirectoryUserName,
                    Password,
                    AuthenticationType);
                try
                {
                    // Rename needs the full relative name, for example "CN=" plus PrepareCN's
                    // output, not the bare common name.
                    userEntry.Rename(string.Format(FORMAT_CN, PrepareCN(user.CommonName)));
                }
                finally
                {
                    if (userEntry != null) userEntry.Dispose();
                }
            }
            catch (Exception e)
            {
                ObjectNotSavedException exception = new ObjectNotSavedException(ERROR_MESSAGE_USER_COULD_NOT_BE_RENAMED, e);
                exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                throw exception;
            }

            return true;
        }
        #endregion

        #region Account Options

        public bool IsPasswordCannotChangeSetFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return IsPasswordCannotChangeSetFor(userEntry);
            }
        }

        /// <summary>
        /// Goes through AccountControlAttributeFor(user), which opens and disposes its own entry.
        /// </summary>
        public bool IsPasswordDoesNotExpireSetFor(ActiveDirectoryUser user)
        {
            return (AccountControlAttributeFor(user) & AdsUserFlags.PasswordDoesNotExpire) == AdsUserFlags.PasswordDoesNotExpire;
        }

        /// <summary>
        /// Sets the bit with OR, so calling it again leaves the flags unchanged.
        /// </summary>
        public bool SetPasswordCannotChangeFor(ActiveDirectoryUser user)
        {
            return SetAccountControlFlagFor(user, AdsUserFlags.PasswordCannotChange, true);
        }

        public bool SetPasswordDoesNotExpireFor(ActiveDirectoryUser user)
        {
            return SetAccountControlFlagFor(user, AdsUserFlags.PasswordDoesNotExpire, true);
        }

        /// <summary>
        /// Clears the bit with AND NOT, which is a no-op when it is already clear.
        /// </summary>
        public bool UnSetPasswordDoesNotExpireFor(ActiveDirectoryUser user)
        {
            return SetAccountControlFlagFor(user, AdsUserFlags.PasswordDoesNotExpire, false);
        }

        public AdsUserFlags AccountControlAttributeFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return AccountControlAttributeFor(userEntry);
            }
        }

        /// <summary>
        /// Each ActiveDirectoryUser overload in this region runs a full search through Find and
        /// disposes its entry; the DirectoryEntry overloads below let a caller who already holds an
        /// entry avoid repeated lookups.
        /// </summary>
        public DateTime? AccountExpirationFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return AccountExpirationFor(userEntry);
            }
        }

        public DateTime? PasswordExpirationDateFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return PasswordExpirationDateFor(userEntry);
            }
        }

        public int BadPasswordCountFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return BadPasswordCountFor(userEntry);
            }
        }

        /// <summary>
        /// False for both 0 and long.MaxValue, since AccountExpirationFor maps both to null.
        /// </summary>
        public bool IsAccountExpirationSetFor(ActiveDirectoryUser user)
        {
            return AccountExpirationFor(user) != null;
        }

        public bool IsAccountLockedFor(ActiveDirectoryUser user)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                return IsAccountLockedFor(userEntry);
            }
        }

        public bool SetAccoutExpirationFor(ActiveDirectoryUser user, DateTime accExp)
        {
            // ToFileTimeUtc gives a Windows file time, the count of 100-nanosecond intervals that
            // accountExpires stores, written as a decimal string.
            return SetAccountAttributeFor(user, ACCOUNT_EXPIRES_ATTRIBUTE, accExp.ToFileTimeUtc());
        }

        public bool UnSetAccoutExpirationFor(ActiveDirectoryUser user)
        {
            // long.MaxValue is stored as "9223372036854775807".
            return SetAccountAttributeFor(user, ACCOUNT_EXPIRES_ATTRIBUTE, NEVER);
        }

        /// <summary>
        /// Clearing the lockout time unlocks the account.
        /// </summary>
        public bool UnLockAccountFor(ActiveDirectoryUser user)
        {
            // Writes "0"; IsAccountLockedFor then reports false.
            return SetAccountAttributeFor(user, LOCKOUT_TIME_ATTRIBUTE, 0);
        }

        /// <summary>
        /// Hands this service to the options object together with the key and the PDC choice.
        /// </summary>
        public ActiveDirectoryAccountOptions AccountOptionsWith(string userPrimaryKeyValue, bool searchPDC)
        {
            return new ActiveDirectoryAccountOptions(userPrimaryKeyValue, searchPDC, this);
        }

        /// <summary>
        /// Searches the PDC first when asked and there is one (going on to the failover servers only
        /// when its Failover PDC Call is set), else the servers in failover order; the first server
        /// that answers decides and serves the later calls. Throws ObjectNotFoundException when no
        /// user has the value.
        /// </summary>
        public DirectoryEntry FindUserEntryWith(string primaryKeyValue, bool searchPDC)
        {
            // Holds the error of the last server that threw, used as the inner exception when no
            // server yields a user.
            Exception lastError = null;
            foreach (string connectionString in ConnectionStringsToSearch(searchPDC))
            {
                SearchResult result;
                try
                {
                    LookUpService lookupService = new LookUpService(connectionString);
                    result = lookupService.SearchDirectoryForAUser(
                        lookupService.DefaultNamingContext, ActiveDirectoryUserConfigurationHandler.ActiveDirectoryAttribute, primaryKeyValue, searchPDC);
                }
                catch (MultipleObjectsFoundException)
                {
                    // More than one match is not a server failure, so it ends the search at once
                    // instead of trying the next server.
                    throw;
                }
                catch (Exception e)
                {
                    // Any other error counts as an unreachable server, and the loop moves to the
                    // next connection string.
                    lastError = e;
                    continue;
                }
                // A server that answered with no match ends the search; no further server is
                // asked. With servers [A, B, C], if A throws and B finds nothing, the not-found
                // exception carries A's error and C is never tried.
                if (result == null) break;
                // The service goes on with the server that answered.
                ConnectionString = connectionString;
                return new DirectoryEntry(result.Path, ActiveDirectoryUserName, Password, AuthenticationType);
            }

            ObjectNotFoundException exception = new ObjectNotFoundException(ERROR_MESSAGE_USER_NOT_FOUND, lastError);
            exception.AddContextItem("Config Entry: ActiveDirectoryAttribute", ActiveDirectoryUserConfigurationHandler.ActiveDirectoryAttribute);
            exception.AddContextItem("searchData", primaryKeyValue);
            throw exception;
        }

        /// <summary>
        /// Never-expiring accounts (0 or the largest value) give null.
        /// </summary>
        public DateTime? AccountExpirationFor(DirectoryEntry userEntry)
        {
            // DateTime.FromFileTimeUtc throws ArgumentOutOfRangeException for a negative value or
            // one beyond DateTime.MaxValue.
            long value = LargeIntegerValueOf(userEntry, ACCOUNT_EXPIRES_ATTRIBUTE);
            if (value == 0 || value == NEVER) return null;
            return DateTime.FromFileTimeUtc(value);
        }

        /// <summary>
        /// The last password change plus the domain's maximum password age; null when the password
        /// never expires (flag set, or no maximum age in the domain).
        /// </summary>
        public DateTime? PasswordExpirationDateFor(DirectoryEntry userEntry)
        {
            // The flag is read first so that the domain policy is not queried for passwords that
            // never expire.
            if ((AccountControlAttributeFor(userEntry) & AdsUserFlags.PasswordDoesNotExpire) == AdsUserFlags.PasswordDoesNotExpire) return null;
            // The policy is read through the current ConnectionString, which FindUserEntryWith may
            // have switched.
            TimeSpan maxPasswordAge = new DomainPolicy(ConnectionString).MaxPasswordAge;
            if (maxPasswordAge == TimeSpan.Zero) return null;
            // A missing pwdLastSet reads as 0, so the result is the start of the file-time scale
            // plus the maximum age rather than null.
            return DateTime.FromFileTimeUtc(LargeIntegerValueOf(userEntry, PASSWORD_LAST_SET_ATTRIBUTE)).Add(maxPasswordAge);
        }

        public int BadPasswordCountFor(DirectoryEntry userEntry)
        {
            // Convert.ToInt32 turns a missing (null) value into 0 and parses the string form Mono
            // returns.
            return Convert.ToInt32(userEntry.Properties[BAD_PASSWORD_COUNT_ATTRIBUTE].Value);
        }

        /// <summary>
        /// A directory keeps the time of a lockout until it is cleared.
        /// </summary>
        public bool IsAccountLockedFor(DirectoryEntry userEntry)
        {
            // Any nonzero lockoutTime counts as locked; the value is not compared with a lockout
            // duration.
            return LargeIntegerValueOf(userEntry, LOCKOUT_TIME_ATTRIBUTE) != 0;
        }

        public bool IsPasswordCannotChangeSetFor(DirectoryEntry userEntry)
        {
            return (AccountControlAttributeFor(userEntry) & AdsUserFlags.PasswordCannotChange) == AdsUserFlags.PasswordCannotChange;
        }

        /// <summary>
        /// Routes through the private reader, so a read failure arrives as
        /// UserAccountPropertyException.
        /// </summary>
        public AdsUserFlags AccountControlAttributeFor(DirectoryEntry userEntry)
        {
            return GetAccountControlAttribute(userEntry);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sets or clears one userAccountControl flag.
        /// </summary>
        private bool SetAccountControlFlagFor(ActiveDirectoryUser user, AdsUserFlags flag, bool set)
        {
            // The flags are read outside the try, so a read failure escapes without the user
            // context item. The entry is committed even when the flag already had the requested
            // state.
            using (DirectoryEntry userEntry = Find(user))
            {
                AdsUserFlags userFlags = GetAccountControlAttribute(userEntry);
                // Setting uses OR and clearing uses AND with the complement, so both are
                // idempotent, unlike the XOR used by EnableAccountFor and RequirePasswordFor.
                userFlags = set ? userFlags | flag : userFlags & ~flag;
                try
                {
                    userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value = ((int)userFlags).ToString();
                    userEntry.CommitChanges();
                }
                catch (Exception e)
                {
                    Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(ERROR_MESSAGE_USER_NOT_UPDATED, e);
                    exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                    throw exception;
                }
            }
            return true;
        }

        private bool SetAccountAttributeFor(ActiveDirectoryUser user, string attribute, long value)
        {
            using (DirectoryEntry userEntry = Find(user))
            {
                try
                {
                    // The long is written as its decimal string, for example 0 as "0".
                    userEntry.Properties[attribute].Value = value.ToString();
                    userEntry.CommitChanges();
                }
                catch (Exception e)
                {
                    Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(ERROR_MESSAGE_USER_NOT_UPDATED, e);
                    exception.AddContextItem(USER_SCHEMA_CLASS_NAME, user.ToString());
                    throw exception;
                }
            }
            return true;
        }

        /// <summary>
        /// A large integer attribute: Mono hands back a string, Windows an IADsLargeInteger (high
        /// and low parts). A missing attribute is 0.
        /// </summary>
        private long LargeIntegerValueOf(DirectoryEntry userEntry, string attribute)
        {
            object value = userEntry.Properties[attribute].Value;
            if (value == null) return 0;
            // Values that already arrive as a number or numeric string are converted directly;
            // only the COM large-integer object takes the reflection path below.
            if (value is string || value is long || value is int) return Convert.ToInt64(value);
            System.Reflection.BindingFlags getProperty = System.Reflection.BindingFlags.GetProperty;
            // InvokeMember with GetProperty reads the properties by late binding, since the COM
            // object's type exposes no compile-time members.
            long high = (int)value.GetType().InvokeMember("HighPart", getProperty, null, value, null);
            long low = (int)value.GetType().InvokeMember("LowPart", getProperty, null, value, null);
            // LowPart is a signed 32-bit value, so it is widened through uint to avoid sign
            // extension. For HighPart 1 and LowPart -1: (1 << 32) + 4294967295 = 8589934591.
            return (high << 32) + (uint)low;
        }

        /// <summary>
        /// The connection strings FindUserEntryWith tries, in order.
        /// </summary>
        private List<string> ConnectionStringsToSearch(bool searchPDC)
        {
            // Without a list the search order is only the current ConnectionString.
            List<string> result = new List<string>();
            if (i_ConnectionStrings == null)
            {
                result.Add(ConnectionString);
                return result;
            }

            ActiveDirectoryConnectionString pdc = i_ConnectionStrings.PDC;
            if (searchPDC && pdc != null)
            {
                result.Add(pdc.ConnectionString);
                // Without FailoverPDCCall the PDC is the only server asked.
                if (!pdc.FailoverPDCCall) return result;
            }
            foreach (ActiveDirectoryConnectionString connectionString in i_ConnectionStrings.FailoverConnectionStrings.Keys)
            {
                // Duplicates are skipped so that a PDC that is also a failover server is asked
                // once. With PDC P set to fail over and failover order [A, P, B], the result is
                // [P, A, B].
                if (!result.Contains(connectionString.ConnectionString)) result.Add(connectionString.ConnectionString);
            }
            return result;
        }

        /// <summary>
        /// A null or empty attribute name means the mapping is not configured, and the call does
        /// nothing.
        /// </summary>
        private void SetUserProperty(
            DirectoryEntry       user,
            string               propertyName,
            object               thisValue)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                // An empty string is treated like null, so it clears the attribute rather than
                // writing an empty value.
                if (thisValue is string && string.IsNullOrEmpty((string)thisValue))
                {
                    thisValue = null;
                }

                if (thisValue != null)
                {
                    // Non-string values are written through ToString(), for example the int 5 as
                    // "5".
                    user.Properties[propertyName].Value = thisValue.ToString();
                }
                else
                {
                    // The attribute is cleared only when it holds values. An absent attribute is
                    // left untouched (asking Mono for it would add an empty one that a new entry
                    // cannot commit), and Mono removes an attribute only when its Value is null.
                    if (user.Properties.Contains(propertyName))
                    {
                        user.Properties[propertyName].Value = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first value only. A first value that is not a string gives null through the
        /// as cast; a missing attribute gives an empty string.
        /// </summary>
        private string AttributeValueFor(DirectoryEntry user, string propertyName)
        {
            ///if entry contains the attribute
            if (user.Properties.Contains(propertyName))
            {
                return user.Properties[propertyName][0] as string;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Attribute names come from configuration; a mapping left empty is skipped by
        /// SetUserProperty, and a null property value clears the attribute on an existing entry.
        /// </summary>
        private void SetUserProfileProperties(DirectoryEntry user, ActiveDirectoryUser aUser)
        {
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.UPN, aUser.UPN);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.SamAccountName, aUser.SamAccountName);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.DisplayName, aUser.DisplayName);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.EmployeeID, aUser.EmployeeID);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.FirstName, aUser.FirstName);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.MiddleName, aUser.MiddleName);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.LastName, aUser.LastName);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.Title, aUser.JobTitle);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.Company, aUser.Company);
            SetUserProperty(user, ActiveDirectoryConfigurationHandler.Department, aUser.Department);
        }

        /// <summary>
        /// Each PropertyBag entry pairs a key of the user's indexer with a directory attribute, and
        /// the value under that key is written like any fixed property.
        /// </summary>
        private void SetUserDynamicProfileProperties(DirectoryEntry user, ActiveDirectoryUser aUser)
        {
            for (int index = 0; index < ActiveDirectoryConfigurationHandler.PropertyBag.Count; index++)
            {
                SetUserProperty(
                    user,
                    ActiveDirectoryConfigurationHandler.PropertyBag[index].ActiveDirectoryAttribute,
                    aUser[ActiveDirectoryConfigurationHandler.PropertyBag[index].PropertyBagKey]);
            }
        }

        /// <summary>
        /// Each contact point is handled in its own try, so a failure on one point, whether reading
        /// its phone or setting the attribute, skips only that point. Types outside the five listed
        /// are ignored, and a later point of the same type overwrites an earlier one.
        /// </summary>
        private void SetUserPhoneProperties(DirectoryEntry user, ActiveDirectoryUser aUser)
        {
            foreach (Quatalia.Framework.Domain.Parties.ContactPoint contactPoint in
                        aUser.AllContactPoints<Quatalia.Framework.Domain.Parties.ContactPoint>())
            {
                try
                {
                    switch (contactPoint.Type.Description)
                    {
                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.BUSINESS:
                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.TelephoneNumber, contactPoint.Phone.AsUSString());
                            break;

                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.HOME:
                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.HomePhoneNumber, contactPoint.Phone.AsUSString());
                            break;

                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.CELL_PHONE:
                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.MobilePhoneNumber, contactPoint.Phone.AsUSString());
                            break;

                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.PAGER_PHONE:
                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.PagerPhoneNumber, contactPoint.Phone.AsUSString());
                            break;

                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.FAX_PHONE:
                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.FaxPhoneNumber, contactPoint.Phone.AsUSString());
                            break;
                    }
                }
                catch
                {
                    //ok so we are ignoring sloppy telephone numbers...
                }
            }
        }

        private void SetUserAddressProperties(DirectoryEntry user, ActiveDirectoryUser aUser)
        {
            foreach (Quatalia.Framework.Domain.Parties.ContactPoint contactPoint in
                        aUser.AllContactPoints<Quatalia.Framework.Domain.Parties.ContactPoint>())
            {
                try
                {
                    // Only BUSINESS points carry an address; a failure midway leaves the fields
                    // already set for that point staged.
                    switch (contactPoint.Type.Description)
                    {
                        case Quatalia.Framework.Domain.Parties.TypeOfContactPoint.BUSINESS:

                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.DeliveryAddress, contactPoint.Address.DeliveryAddress);

                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.City, contactPoint.Address.City);

                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.Province, contactPoint.Address.Province);

                            SetUserProperty(
                                user, ActiveDirectoryConfigurationHandler.PostalCode, contactPoint.Address.PostalCode);
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Searches only the current ConnectionString with no failover. Throws
        /// ObjectNotFoundException with no inner exception when nothing matches, recording the
        /// configured key, the directory attribute and the searched value.
        /// </summary>
        private DirectoryEntry Find(ActiveDirectoryUser user)
        {
            DirectoryEntry userEntry = null;

            LookUpService lookupService = new LookUpService(ConnectionString);
            string searchData = GetPrimarySearchDataFrom(user);

            SearchResult srUser = lookupService.SearchDirectoryForAUser(
                lookupService.DefaultNamingContext,
                ActiveDirectoryUserConfigurationHandler.ActiveDirectoryAttribute,
                searchData);

            if (srUser != null)
            {
                // A new entry is bound to the found object, which is why every caller wraps it in
                // using or a finally block. It is bound by path rather than GetDirectoryEntry, whose
                // entry shares the search's connection under Mono and dies with it.
                userEntry = new DirectoryEntry(srUser.Path, ActiveDirectoryUserName, Password, AuthenticationType);
            }
            else
            {
                ObjectNotFoundException exception = new ObjectNotFoundException(ERROR_MESSAGE_USER_NOT_FOUND);
                exception.AddContextItem(
                    "Config Entry: PrimaryPropertyKey", ActiveDirectoryUserConfigurationHandler.PrimaryPropertyKey);
                exception.AddContextItem(
                    "Config Entry: ActiveDirectoryAttribute", ActiveDirectoryUserConfigurationHandler.ActiveDirectoryAttribute);
                exception.AddContextItem("searchData", searchData);
                throw exception;
            }

            return userEntry;
        }

        /// <summary>
        /// Enabled unless the AccountDisabled bit is set; a missing attribute reads as 0 and so
        /// counts as enabled.
        /// </summary>
        private bool IsAccountEnabledFor(DirectoryEntry userEntry)
        {
            bool isAccountEnabled = true;
            AdsUserFlags userFlags = GetAccountControlAttribute(userEntry);

            if ((userFlags & AdsUserFlags.AccountDisabled)
                   == AdsUserFlags.AccountDisabled)
            {
                isAccountEnabled = false;
            }

            return isAccountEnabled;
        }

        /// <summary>
        /// Required unless the PasswordNotRequired bit is set; a missing attribute reads as 0 and
        /// so counts as required.
        /// </summary>
        private bool IsPasswordRequiredFor(DirectoryEntry userEntry)
        {
            bool isPasswordRequired = true;
            AdsUserFlags userFlags = GetAccountControlAttribute(userEntry);

            if ((userFlags & AdsUserFlags.PasswordNotRequired)
                   == AdsUserFlags.PasswordNotRequired)
            {
                isPasswordRequired = false;
            }

            return isPasswordRequired;
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null value, so a missing attribute yields no flags
        /// rather than an error.
        /// </summary>
        private AdsUserFlags GetAccountControlAttribute(DirectoryEntry userEntry)
        {
            try
            {
                // Windows hands back an int and Mono a string; a value that is not a number is
                // reported as UserAccountPropertyException, not as a conversion error.
                return (AdsUserFlags)Convert.ToInt32(userEntry.Properties[USER_ACCOUNT_CONTROL_ATTRIBUTE].Value);
            }
            catch (Exception e)
            {
                Exceptions.UserAccountPropertyException exception = new Exceptions.UserAccountPropertyException(
                    ERROR_MESSAGE_COULD_NOT_READ_ACCOUNT_CONTROL_ATTRIBUTE, e
                );
                throw exception;
            }
        }

        /// <summary>
        /// Reads the ActiveDirectoryUser property named by PrimaryPropertyKey and returns its
        /// string form; for a key of "SamAccountName" it returns user.SamAccountName. The search
        /// value for Find and FindAccountFor comes from here.
        /// </summary>
        private string GetPrimarySearchDataFrom(ActiveDirectoryUser user)
        {
            Type type = typeof(ActiveDirectoryUser);
            System.Reflection.PropertyInfo property = null;
            try
            {
                try
                {
                    // GetProperty raises AmbiguousMatchException when a derived type hides a base
                    // property of the same name with new; retrying with DeclaredOnly picks the one
                    // declared on ActiveDirectoryUser.
                    property = type.GetProperty(
                        ActiveDirectoryUserConfigurationHandler.PrimaryPropertyKey,
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty);
                }
                catch (System.Reflection.AmbiguousMatchException)
                {
                    //Will get this exception for cases like CommonName.
                    //http://support.microsoft.com/?kbid=311202

                    property = type.GetProperty(
                        ActiveDirectoryUserConfigurationHandler.PrimaryPropertyKey,
                        System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty);
                }
                // An unknown key leaves property null and a null value makes ToString fail; both
                // end in the ConfigurationException below, like any other reflection error.
                return property.GetValue(user, null).ToString();
            }
            catch (Exception e)
            {
                throw new Exceptions.ConfigurationException(
                    string.Format(
                        ERROR_MESSAGE_USER_PROPERTY_NOT_FOUND
                        , ActiveDirectoryUserConfigurationHandler.PrimaryPropertyKey),
                    e);
            }
        }
        #endregion
    }
}
