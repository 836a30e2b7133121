#region Namespaces

using System;

#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Defines the ADSI properties with respect to user account
    /// </summary>
    public interface IActiveDirectoryAccountOptions
    {
        #region Properties

        /// <summary>
        /// Gets the value indicating the [ADSI] Account Expiration Date
        /// </summary>
        DateTime? AccountExpiration { get; }

        /// <summary>
        /// Gets the current flag settings [ADSI] UserAccount Control. Return value will
        /// be a combination of flags.
        /// </summary>
        AdsUserFlags AccountControlOptions { get; }

        /// <summary>
        /// Gets the number of bad password attempts made for this account
        /// </summary>
        int BadPasswordCount { get; }

        /// <summary>
        /// Determines is the Account is set to use the DES encryption types for this account. 
        /// </summary>
        bool IsDESEncryptionUsed { get; }

        /// <summary>
        /// Determines if the User Account is disabled 
        /// </summary>
        bool IsDisabled { get; }
        
        /// <summary>
        /// Determines if the account is set to Not Require Kerberos Pre-Authentication
        /// </summary>
        bool IsKerbosPreauthenticationNotRequired { get; }

        /// <summary>
        /// Gets if the account is currently locked out
        /// </summary>
        bool IsLockedOut { get; }

        /// <summary>
        /// Determines if the account is set to not allow the user to change the password.
        /// </summary>
        bool IsNotAllowedToChangePassword { get; }
        
        /// <summary>
        /// Determines if the Account password is set to not expire
        /// </summary>
        bool IsPasswordSetToNeverExpire { get; }

        /// <summary>
        /// Determines if the account stores the password using a reversible encryption type.
        /// </summary>
        bool IsPasswordStoredUsingReversibleEncryption { get; }

        /// <summary>
        /// Determines if the Account is Sensitive and Cannot be Delegated
        /// </summary>
        bool IsSensitiveAndCannotBeDelegated { get; }

        /// <summary>
        /// Dtermines is the Account is require a smart card for interactive login.
        /// </summary>
        bool IsSmartCardRequiredForInterativeLogon { get; }

        /// <summary>
        /// Determines is the Account is Trusted for Delegation
        /// </summary>
        bool IsTrustedForDelegation { get; }
       
        /// <summary>
        /// Gets the date the password expires
        /// </summary>
        DateTime? PasswordExpiration { get; }

        #endregion
    }
}
