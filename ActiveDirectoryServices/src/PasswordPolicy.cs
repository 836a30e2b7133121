#region Namespaces

using System;

#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// Enumeration for password policies
    /// </summary>
    [Flags]
    public enum PasswordPolicy
    {
        /// <summary>
        /// Requires Complex Passwords
        /// </summary>
        DOMAIN_PASSWORD_COMPLEX = 0x00000001,
        /// <summary>
        /// Allow Anonymous Pass change
        /// </summary>
        DOMAIN_PASSWORD_NO_ANON_CHANGE = 0x00000002,
        /// <summary>
        /// No Clear Text Change.
        /// </summary>
        DOMAIN_PASSWORD_NO_CLEAR_CHANGE = 0x00000004,
        /// <summary>
        /// Lockout affects administrators
        /// </summary>
        DOMAIN_LOCKOUT_ADMINS = 0x00000008,
        /// <summary>
        /// Stores as Cleat Text
        /// </summary>
        DOMAIN_PASSWORD_STORE_CLEARTEXT = 0x00000010,
        /// <summary>
        /// Refuse Password Change.
        /// </summary>
        DOMAIN_REFUSE_PASSWORD_CHANGE = 0x00000020
    }
}
