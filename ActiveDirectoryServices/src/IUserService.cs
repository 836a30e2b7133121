#region Namespaces

using System;
using System.Collections;
using System.DirectoryServices;

#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Defines the behavior of UserServices to implement the SecurityMaster Auth Services.
    /// </summary>
    public interface IUserService
    {
        #region Services

        /// <summary>
        /// Critical to SecurityMaster Authorization as this method returns all of the groups that specified user belongs to.
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="searchFilter">LDAP Filter for searches.</param>
        /// <returns>Collection of Groups that a specified user belongs to</returns>
        ArrayList MemberOfGroups(ActiveDirectoryUser user, string searchFilter);

        /// <summary>
        /// Issues a directory search and deteremines all of the Organizational Units that a specified user belongs to
        /// </summary>
        /// <param name="user">Principal Key Value of the user to search for</param>
        /// <returns></returns>
        ArrayList OUsForUser(ActiveDirectoryUser user);

        #endregion

        #region Methods

        #region Password Services

        /// <summary>
        /// Issues a Directory Services call to change the password for the specified user
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="oldPassword">User's old Password</param>
        /// <param name="newPassword">User's new Password</param>
        /// <returns>True if successful</returns>
        bool ChangePasswordFor(ActiveDirectoryUser user, string oldPassword, string newPassword);

        /// <summary>
        /// Determines if the CAN'T Change Password flag is set.
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if set</returns>
        bool IsPasswordCannotChangeSetFor(ActiveDirectoryUser user);

        /// <summary>
        /// Determines if the Password does not expire flag is set
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if set</returns>
        bool IsPasswordDoesNotExpireSetFor(ActiveDirectoryUser user);

        /// <summary>
        /// Determines if the Password is required for login (ie, is blank password allowed)
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if required</returns>
        bool IsPasswordRequiredFor(ActiveDirectoryUser user);
        
        /// <summary>
        /// Require the specified in order for the user to logon
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool RequirePasswordFor(ActiveDirectoryUser user);

        /// <summary>
        /// Sets the CAN'T Change Password flag
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool SetPasswordCannotChangeFor(ActiveDirectoryUser user);

        /// <summary>
        /// Set the Password does not expire flag
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool SetPasswordDoesNotExpireFor(ActiveDirectoryUser user);

        /// <summary>
        /// Changes the password for the user
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="newPassword">New Password</param>
        /// <returns>True if successful</returns>
        bool SetPasswordFor(ActiveDirectoryUser user, string newPassword);

        /// <summary>
        /// UnSets the Password does not expire flag
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool UnSetPasswordDoesNotExpireFor(ActiveDirectoryUser user);
        
        #endregion

        #region Account Services

        /// <summary>
        /// Wrapper of the [ADSI] Account control. Allows for bitwise operations to determine settings. Some flags may display
        /// One value is accurate till set differently.  EXAMPLE= ADS_UF_ACCOUNTDISABLED (0x2) Account is currrently disabled, at page load
        /// if a change is not made the value will continue to display until changes are made. Following one of three flags: 
        /// ADS_UF_NORMAL_ACCOUNT (0x200) or ADS_UF_ACCOUNT_DISABLED (0x2) or ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED (0x80)
        /// </summary>
        AdsUserFlags AccountControlAttributeFor(ActiveDirectoryUser user);

        /// <summary>
        /// Retrieves the Account Expiration date
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>The Account Expiration Date if exists as a [DateTime?], null value if not date not set</returns>
        DateTime? AccountExpirationFor(ActiveDirectoryUser user);

        /// <summary>
        /// Retrieves the date the password of the account expires.
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>[DateTime?] nullable value that holds the password expiration date</returns>
        DateTime? PasswordExpirationDateFor(ActiveDirectoryUser user);

        /// <summary>
        /// Utilized adsPropertyList object to determine the number of bad password attempts made against our account.
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>the int from the bad password counter</returns>
        int BadPasswordCountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Disables user account via the Account Control Flags. Current value logic OR's new value and subtracts 2 from the combination
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool DisableAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Enables user account via the Account Control Flags.  (controls login option only).
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool EnableAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Method determines if Account is Disabled through Bitwise operation with Account Control Attribute
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if Disabled</returns>
        bool IsAccountDisabledFor(ActiveDirectoryUser user);

        /// <summary>
        /// Method determines if the account is enabled
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if Enabled</returns>
        bool IsAccountEnabledFor(ActiveDirectoryUser user);

        /// <summary>
        /// Method determines if Account expiration date is set
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if set</returns>
        bool IsAccountExpirationSetFor(ActiveDirectoryUser user);

        /// <summary>
        /// Determines if the user's account is locked out
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if account is locked out</returns>
        bool IsAccountLockedFor(ActiveDirectoryUser user);

        /// <summary>
        /// Sets the Account Expiration Date
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="accExp">Date and time of the user expiration date</param>
        /// <returns>True if successful</returns>
        bool SetAccoutExpirationFor(ActiveDirectoryUser user, DateTime accExp);

        /// <summary>
        /// Unlocks the account
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool UnLockAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Unsets the Account Expiration Date
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool UnSetAccoutExpirationFor(ActiveDirectoryUser user);

        #endregion

        #region CRUD Operations

        /// <summary>
        /// Creates an Active Directory User
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>[ActiveDirectoryUser] created</returns>
        ActiveDirectoryUser CreateAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Creates an Active Directory user with an initial password
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="initialPassword">Password to set.</param>
        /// <returns>True if successful</returns>
        ActiveDirectoryUser CreateEnabledAccountFor(ActiveDirectoryUser user, string initialPassword);
        
        /// <summary>
        /// Deletes an Active Directory User
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool DeleteAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Queries Active Directory for a user based of the distinguished name
        /// </summary>
        /// <remarks>
        /// Unless you call to set the property PropertiesToLoad, this method will not default to LDAP://&lt;DistinguishedName&gt; 
        /// and pull from the global catalog port!  However, you can make the call to the global catalog, and only 5 fields
        /// will be transfered to the DirectoryEntry.  Like below
        /// 
        /// sAMAccountName
        /// userAccountControl
        /// lastLogon
        /// pwdLastSet
        /// Mail 
        /// 
        /// </remarks>
        /// <param name="user"></param>
        /// <returns></returns>
        ActiveDirectoryUser FindAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Moves an Active Directory User account to a new LDAP path
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <param name="newLocation">New Path to move the user to.</param>
        /// <returns>True if successful</returns>
        bool MoveAccountFor(ActiveDirectoryUser user, string newLocation);

        /// <summary>
        /// Renames an Active Direcotry user
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <returns>True if successful</returns>
        bool RenameAccountFor(ActiveDirectoryUser user);

        /// <summary>
        /// Updates the user account in Active Directory
        /// </summary>
        /// <param name="user">Active Directory User</param>
        /// <exception cref="ActiveDirectoryAccountMissingException">Exception to indicate that the account cannot be updated as it does not exist in Active Directory</exception>
        /// <returns></returns>
        ActiveDirectoryUser UpdateAccountFor(ActiveDirectoryUser user);

        #endregion

        #region Utility Methods


        /// <summary>
        /// Provides a centralized method for constructing a representation of users account options
        /// </summary>
        ActiveDirectoryAccountOptions AccountOptionsWith(string userPrimaryKeyValue, bool searchPDC);

        /// <summary>
        /// Provides a centralized method for contacting AD user identified by primary key
        /// </summary>
        DirectoryEntry FindUserEntryWith(string primaryKeyValue, bool searchPDC);

        
        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Retrieves the Account Expiration date
        /// </summary>
        /// <param name="userEntry">Directory entry of the user</param>
        /// <returns>The Account Expiration Date if exists as a [DateTime?], null value if not date not set</returns>
        DateTime? AccountExpirationFor(DirectoryEntry userEntry);

        /// <summary>
        /// Retrieves the date the password of the account expires.
        /// </summary>
        /// <param name="userEntry">Directory entry of the user</param>
        /// <returns>[DateTime?] nullable value that holds the password expiration date</returns>
        DateTime? PasswordExpirationDateFor(DirectoryEntry userEntry);

        /// <summary>
        /// Utilized adsPropertyList object to determine the number of bad password attempts made against our account.
        /// </summary>
        /// <param name="userEntry">Directory entry of the user</param>
        /// <returns>the int from the bad password counter</returns>
        int BadPasswordCountFor(DirectoryEntry userEntry);
        

        /// <summary>
        /// Determines if the user's account is locked out
        /// </summary>
        /// <param name="userEntry">Directory entry of the user</param>
        /// <returns>True if account is locked out</returns>
        bool IsAccountLockedFor(DirectoryEntry userEntry);

        /// <summary>
        /// Determines if the CAN'T Change Password flag is set.
        /// </summary>
        /// <param name="userEntry">Directory entry of the user</param>
        /// <returns>True if set</returns>
        bool IsPasswordCannotChangeSetFor(DirectoryEntry userEntry);

        /// <summary>
        /// Wrapper of the [ADSI] Account control. Allows for bitwise operations to determine settings. Some flags may display
        /// One value is accurate till set differently.  EXAMPLE= ADS_UF_ACCOUNTDISABLED (0x2) Account is currrently disabled, at page load
        /// if a change is not made the value will continue to display until changes are made. Following one of three flags: 
        /// ADS_UF_NORMAL_ACCOUNT (0x200) or ADS_UF_ACCOUNT_DISABLED (0x2) or ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED (0x80)
        /// </summary>
        AdsUserFlags AccountControlAttributeFor(DirectoryEntry userEntry);

        #endregion
    }
}
