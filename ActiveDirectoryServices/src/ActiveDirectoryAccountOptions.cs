/*
 * Loads the account state of one directory user lazily through an IUserService and exposes it as
 * read-only properties. Each getter that returns a cached field first calls LoadOptions, which
 * runs Refresh only while nothing is loaded yet. Refresh looks up the user entry by key value and
 * PDC flag, reads every attribute through the service, disposes the entry and marks the object
 * loaded. The flag properties test single bits of AccountControlOptions, so they trigger the same
 * load. Calling Refresh directly reloads every value from the directory.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace ActiveDirectoryServices {
	[Serializable]
	public class ActiveDirectoryAccountOptions : IActiveDirectoryAccountOptions {
		#region Instance Variables

		private string i_UserPrimaryKeyValue;
		private bool i_SearchPDC;
		private IUserService i_ActiveDirectoryUserServices;
		private bool i_IsLoaded;
		private DateTime? i_AccountExpiration;
		private DateTime? i_PasswordExpiration;
		private int i_BadPasswordCount;
		private bool? i_IsLockedOut;
		private AdsUserFlags i_AccountControlOptions;
		private bool? i_IsNotAllowedToChangePassword;
		#endregion

		#region Methods

		public void Refresh() {
			// The using block disposes the directory entry only after all six attribute reads have
			// taken their values from it.
			using (DirectoryEntry userEntry = this.ActiveDirectoryUserServices.FindUserEntryWith(this.UserPrimaryKeyValue, this.SearchPDC)) {
				this.i_AccountExpiration = this.ActiveDirectoryUserServices.AccountExpirationFor(userEntry);
				this.i_PasswordExpiration = this.ActiveDirectoryUserServices.PasswordExpirationDateFor(userEntry);
				this.i_BadPasswordCount = this.ActiveDirectoryUserServices.BadPasswordCountFor(userEntry);
				this.i_IsLockedOut = this.ActiveDirectoryUserServices.IsAccountLockedFor(userEntry);
				this.i_IsNotAllowedToChangePassword = this.ActiveDirectoryUserServices.IsPasswordCannotChangeSetFor(userEntry);
				this.i_AccountControlOptions = this.ActiveDirectoryUserServices.AccountControlAttributeFor(userEntry);
				// The flag is set only after every read has succeeded, so if any service call
				// throws, the flag stays false and the next getter tries the whole load again.
				this.IsLoaded = true;
			}
		}

		#endregion

		#region Properties

		public DateTime? AccountExpiration {
			get {
				LoadOptions();
				return this.i_AccountExpiration;
			}
		}

		public DateTime? PasswordExpiration {
			get {
				LoadOptions();
				return this.i_PasswordExpiration;
			}
		}

		public int BadPasswordCount {
			get {
				LoadOptions();
				return this.i_BadPasswordCount;
			}
		}

		public bool IsLockedOut {
			get {
				LoadOptions();
				// Casting the nullable field throws InvalidOperationException if the service
				// returned null for the lock state.
				return (bool) this.i_IsLockedOut;
			}
		}

		public bool IsNotAllowedToChangePassword {
			get {
				LoadOptions();
				return (bool) this.i_IsNotAllowedToChangePassword;
			}
		}

		public AdsUserFlags AccountControlOptions {
			get {
				LoadOptions();
				return this.i_AccountControlOptions;
			}
		}

		public bool IsDESEncryptionUsed {
			get {
				// A flag property is true only when its bit is set in the loaded value; for
				// example, a value holding AccountDisabled and PasswordDoesNotExpire makes
				// IsDisabled and IsPasswordSetToNeverExpire true and this property false.
				return ((this.AccountControlOptions & AdsUserFlags.UseDesKeyOnly) == AdsUserFlags.UseDesKeyOnly);
			}
		}

		public bool IsDisabled {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.AccountDisabled) == AdsUserFlags.AccountDisabled);
			}
		}

		public bool IsKerbosPreauthenticationNotRequired {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.DontRequirePreauth) == AdsUserFlags.DontRequirePreauth);
			}
		}

		public bool IsPasswordSetToNeverExpire {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.PasswordDoesNotExpire) == AdsUserFlags.PasswordDoesNotExpire);
			}
		}

		public bool IsPasswordStoredUsingReversibleEncryption {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.EncryptedTextPasswordAllowed) == AdsUserFlags.EncryptedTextPasswordAllowed);
			}
		}

		public bool IsSensitiveAndCannotBeDelegated {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.AccountNotDelegated) == AdsUserFlags.AccountNotDelegated);
			}
		}

		public bool IsSmartCardRequiredForInterativeLogon {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.SmartCardRequired) == AdsUserFlags.SmartCardRequired);
			}
		}

		public bool IsTrustedForDelegation {
			get {
				return ((this.AccountControlOptions & AdsUserFlags.TrustedForDelegation) == AdsUserFlags.TrustedForDelegation);
			}
		}

		/// <summary>
		/// Refresh runs on first access only; later reads return the cached fields until Refresh is
		/// called explicitly.
		/// </summary>
		private void LoadOptions() {
			if (!IsLoaded) {
				Refresh();
			}
		}

		private string UserPrimaryKeyValue {
			get {
				return i_UserPrimaryKeyValue;
			}
			set {
				i_UserPrimaryKeyValue = value;
			}
		}

		private bool SearchPDC {
			get {
				return i_SearchPDC;
			}
			set {
				i_SearchPDC = value;
			}
		}

		private IUserService ActiveDirectoryUserServices {
			get {
				return i_ActiveDirectoryUserServices;
			}
			set {
				i_ActiveDirectoryUserServices = value;
			}
		}

		private bool IsLoaded {
			get {
				return i_IsLoaded;
			}
			set {
				i_IsLoaded = value;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Shared by both public constructors; the user service is assigned afterwards by whichever
		/// public constructor was called.
		/// </summary>
		private ActiveDirectoryAccountOptions(string userPrimaryKeyValue, bool searchPDC) {
			this.IsLoaded = false;
			this.UserPrimaryKeyValue = userPrimaryKeyValue;
			this.SearchPDC = searchPDC;
		}

		/// <summary>
		/// Builds its own UserService from the raw connection strings, so the lookup uses whatever
		/// servers those strings describe.
		/// </summary>
		public ActiveDirectoryAccountOptions(string userPrimaryKeyValue, bool searchPDC, List<string> connnectionStrings) : this(userPrimaryKeyValue, searchPDC) {
			this.ActiveDirectoryUserServices = new UserService(connnectionStrings);
		}

		/// <summary>
		/// Uses a caller-supplied service, which lets callers substitute their own IUserService
		/// implementation.
		/// </summary>
		public ActiveDirectoryAccountOptions(string userPrimaryKeyValue, bool searchPDC, IUserService userService)
			: this(userPrimaryKeyValue, searchPDC) {
			this.ActiveDirectoryUserServices = userService;
		}
		#endregion
	}
}
