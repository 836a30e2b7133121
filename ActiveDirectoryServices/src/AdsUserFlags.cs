/*
 * Bit values for a user account control setting, combined with | and tested with &. Every member
 * except None is a single bit, so each mix of members has its own value.
 */
#region NameSpaces

using System;

#endregion

namespace ActiveDirectoryServices
{
    [Flags]
    public enum AdsUserFlags
    {
        /// <summary>
        /// Zero means no bit is set; because of [Flags], ToString prints None for it.
        /// </summary>
        None = 0,
        Script = 0X0001,
        AccountDisabled = 0x0002,
        HomeDirectoryRequired = 0X0008,
        AccountLockedOut = 0X0010,
        PasswordNotRequired = 0X0020,
        PasswordCannotChange = 0X0040,
        EncryptedTextPasswordAllowed = 0X0080,
        TempDuplicateAccount = 0x0100,
        NormalAccount = 0X0200,
        InterDomainTrustAccount = 0X0800,
        WorkstationTrustAccount = 0X1000,
        ServerTrustAccount = 0X2000,
        PasswordDoesNotExpire = 0X10000,
        MnsLogonAccount = 0X20000,
        SmartCardRequired = 0X40000,
        TrustedForDelegation = 0X80000,
        AccountNotDelegated = 0X100000,
        UseDesKeyOnly = 0x200000,
        DontRequirePreauth = 0x400000,
        PasswordExpired = 0x800000,
        TrustedToAuthenticateForDelegation = 0x1000000,
        NoAuthDataRequired = 0x2000000
    }
}
