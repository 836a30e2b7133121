/*
 * Unit tests for ActiveDirectoryAccountOptions that swap its IUserService for a Rhino Mocks mock,
 * so no directory server is contacted. Each test records canned answers for every service call
 * through one helper, switches to playback, and then reads properties of the options object,
 * expecting each value to match what the mock returned. The options object is built in SetUp
 * before anything is recorded, yet the tests read its values only in playback, so they expect it
 * to fetch from the service at first read rather than in its constructor. TestRefresh adds a
 * second record-and-playback round to show that values stay as first read until Refresh is called.
 */
#region Namespaces

using System;
using System.Globalization;
using NUnit.Framework;
using Rhino.Mocks;
using System.DirectoryServices;

#endregion

namespace ActiveDirectoryServices
{
    /// <summary>
    /// NUnit calls SetUp before every test, so each test works on its own repository, mock and
    /// options object, and no expectation carries over.
    /// </summary>
    [TestFixture()]
    public class ActiveDirectoryAccountOptionsTests
    {
        #region Constants

        /// <summary>
        /// DateTime.Parse reads these with the invariant culture, so they are read month first
        /// whatever the current culture of the machine.
        /// </summary>
        private readonly DateTime ACCOUNT_EXPIRATION_DATE = DateTime.Parse("4/1/2010", CultureInfo.InvariantCulture);
        /// <summary>
        /// Differs from ACCOUNT_EXPIRATION_DATE by one month, so TestRefresh can tell the value
        /// read before Refresh from the one read after it.
        /// </summary>
        private readonly DateTime ACCOUNT_EXPIRATION_DATE_CHANGE = DateTime.Parse("5/1/2010", CultureInfo.InvariantCulture);
        /// <summary>
        /// 12/31/2010 has no valid reading with the day first, so it is parsed with the invariant
        /// culture to keep fixture setup independent of the machine's culture.
        /// </summary>
        private readonly DateTime PASSWORD_EXPIRATION_DATE = DateTime.Parse("12/31/2010", CultureInfo.InvariantCulture);

        /// <summary>
        /// Nonzero so the test can tell a passed-through count from the 0 that every other test
        /// records.
        /// </summary>
        private const int BAD_PASSWORD_COUNT = 4;

        #endregion

        #region Members

        /// <summary>
        /// Returned from FindUserEntryWith and used as the argument of every other recorded
        /// expectation, so those calls match only when the options object passes back an entry
        /// equal to this one.
        /// </summary>
        private DirectoryEntry i_UserEntry;
        /// <summary>
        /// Holds the record and playback state of the mock; it is replaced in each SetUp.
        /// </summary>
        private MockRepository i_Mocks;
        private IUserService i_MockUserService;
        private ActiveDirectoryAccountOptions i_UserOptions;

        #endregion

        #region SetupAndTeardown

        [SetUp()]
        public void SetUpActiveDirectoryAccountOptionsTests()
        {
            UserEntry = new DirectoryEntry();
            Mocks = new MockRepository();
            // CreateMock gives a strict mock, which throws in playback on any call that was not
            // recorded, so the helper has to record every call the options object might make.
            MockUserService = Mocks.CreateMock<IUserService>();
         
            // The key "000000000" and false must equal the arguments the helper records for
            // FindUserEntryWith, or the lookup would not match in playback.
            UserOptions = new ActiveDirectoryAccountOptions("000000000", false, MockUserService);

        }

        /// <summary>
        /// Nothing to release, since SetUp replaces every field before the next test.
        /// </summary>
        [TearDown()]
        public void TearDownActiveDirectoryAccountOptionsTests()
        {

        }

        #endregion

        #region Tests

        [Test()]
        public void TestRefresh()
        {
            // In record mode, calls on the mock are captured as expectations instead of running;
            // leaving the using block ends recording.
            using (Mocks.Record())
            {
                // DateTime.MinValue, 0, false and NormalAccount fill the values this test does not
                // check.
                SetupMockUserServiceCalls(ACCOUNT_EXPIRATION_DATE, DateTime.MinValue, 0, false, false, AdsUserFlags.NormalAccount);
            }
            // Leaving the playback block verifies the recorded expectations; with Repeat.Any, none
            // of them requires a call.
            using (Mocks.Playback())
            {
                // AccountExpiration is a DateTime?, so == is lifted and is true only when a value
                // is present and equals the recorded date.
                Assert.IsTrue(UserOptions.AccountExpiration == ACCOUNT_EXPIRATION_DATE);
            }
            // BackToRecord clears this mock's expectations and returns it to record mode, so the
            // second round can record a different expiration date for the same calls.
            Mocks.BackToRecord(MockUserService);
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(ACCOUNT_EXPIRATION_DATE_CHANGE, DateTime.MinValue, 0, false, false, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                // The test expects the date read in the first playback to be kept, so the newly
                // recorded value stays hidden until Refresh runs.
                Assert.IsFalse(UserOptions.AccountExpiration == ACCOUNT_EXPIRATION_DATE_CHANGE);
                // Refresh has to query the service again; this time it gets
                // ACCOUNT_EXPIRATION_DATE_CHANGE from the second recording.
                UserOptions.Refresh();
                Assert.IsTrue(UserOptions.AccountExpiration == ACCOUNT_EXPIRATION_DATE_CHANGE);
            }
        }

        [Test()]
        public void TestAccountExpiration()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(ACCOUNT_EXPIRATION_DATE, DateTime.MinValue, 0, false, false, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.AccountExpiration == ACCOUNT_EXPIRATION_DATE);
            }
        }

        [Test()]
        public void TestIsLockedOut()
        {
            using (Mocks.Record())
            {
                // The recorded flags hold only NormalAccount, without AccountLockedOut, so the
                // test expects IsLockedOut to follow the IsAccountLockedFor answer.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, true, false, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.IsLockedOut);
            }
        }

        [Test()]
        public void TestIsNotAllowedToChangePassword()
        {
            using (Mocks.Record())
            {
                // The flags hold only NormalAccount, without PasswordCannotChange (0x40), so the
                // test expects the property to follow the IsPasswordCannotChangeSetFor answer.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.IsNotAllowedToChangePassword);
            }
        }

        [Test()]
        public void TestIsDESEncryptionUsed()
        {
            using (Mocks.Record())
            {
                // Only UseDesKeyOnly is recorded, so every other flag property must read false;
                // the tests below repeat this pattern with a single flag each.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.UseDesKeyOnly);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsDisabled()
        {
            using (Mocks.Record())
            {
                // AccountDisabled is 0x2 and shares no bit with the other checked flags, so only
                // IsDisabled may turn true.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.AccountDisabled);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsTrue(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsKerbosPreauthenticationNotRequired()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.DontRequirePreauth);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsTrue(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsPasswordSetToNeverExpire()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.PasswordDoesNotExpire);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsTrue(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsPasswordStoredUsingReversibleEncryption()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.EncryptedTextPasswordAllowed);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsTrue(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsSensitiveAndCannotBeDelegated()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.AccountNotDelegated);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsTrue(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsSmartCardRequiredForInterativeLogon()
        {
            using (Mocks.Record())
            {
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.SmartCardRequired);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsTrue(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsFalse(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestIsTrustedForDelegation()
        {
            using (Mocks.Record())
            {
                // TrustedForDelegation (0x80000) and AccountNotDelegated (0x100000) are separate
                // bits, so setting one must leave IsSensitiveAndCannotBeDelegated false.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, 0, false, true, AdsUserFlags.TrustedForDelegation);
            }
            using (Mocks.Playback())
            {
                Assert.IsFalse(UserOptions.IsDESEncryptionUsed);
                Assert.IsFalse(UserOptions.IsDisabled);
                Assert.IsFalse(UserOptions.IsKerbosPreauthenticationNotRequired);
                Assert.IsFalse(UserOptions.IsPasswordSetToNeverExpire);
                Assert.IsFalse(UserOptions.IsPasswordStoredUsingReversibleEncryption);
                Assert.IsFalse(UserOptions.IsSensitiveAndCannotBeDelegated);
                Assert.IsFalse(UserOptions.IsSmartCardRequiredForInterativeLogon);
                Assert.IsTrue(UserOptions.IsTrustedForDelegation);
            }
        }

        [Test()]
        public void TestBadPasswordCount()
        {
            using (Mocks.Record())
            {
                // Lockout and cannot-change are false here, so only the count differs from the
                // neutral answers.
                SetupMockUserServiceCalls(DateTime.MinValue, DateTime.MinValue, BAD_PASSWORD_COUNT, false, false, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.BadPasswordCount == BAD_PASSWORD_COUNT);
            }
        }

        [Test()]
        public void TestPasswordExpiration()
        {
            using (Mocks.Record())
            {
                // The account expiration is left at DateTime.MinValue, so the check fails if the
                // two expiration properties read from the wrong service call.
                SetupMockUserServiceCalls(DateTime.MinValue, PASSWORD_EXPIRATION_DATE, 0, false, false, AdsUserFlags.NormalAccount);
            }
            using (Mocks.Playback())
            {
                Assert.IsTrue(UserOptions.PasswordExpiration == PASSWORD_EXPIRATION_DATE);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Records one answer for each per-entry service call the options object can make, all
        /// keyed to UserEntry. Repeat.Any lets each call run any number of times, including none,
        /// so a test may read one property or read several repeatedly. The DateTime arguments
        /// convert implicitly to the DateTime? that the service returns.
        /// </summary>
        private void SetupMockUserServiceCalls(DateTime AccountExpiration, DateTime PasswordExpirationDate, int BadPasswordCount, bool IsAccountLocked, bool IsPasswordCannotChange, AdsUserFlags adsUserFlags)
        {
            // This is the call that hands UserEntry to the options object; the expectations after
            // it match only calls made with that entry.
            Expect.On(MockUserService).Call(MockUserService.FindUserEntryWith("000000000", false)).Return(UserEntry).Repeat.Any();
            Expect.On(MockUserService).Call(MockUserService.AccountExpirationFor(UserEntry)).Return(AccountExpiration).Repeat.Any();
            Expect.On(MockUserService).Call(MockUserService.PasswordExpirationDateFor(UserEntry)).Return(PasswordExpirationDate).Repeat.Any();
            Expect.On(MockUserService).Call(MockUserService.BadPasswordCountFor(UserEntry)).Return(BadPasswordCount).Repeat.Any();
            Expect.On(MockUserService).Call(MockUserService.IsAccountLockedFor(UserEntry)).Return(IsAccountLocked).Repeat.Any();
            Expect.On(MockUserService).Call(MockUserService.IsPasswordCannotChangeSetFor(UserEntry)).Return(IsPasswordCannotChange).Repeat.Any();
            // The flags value is returned as is, so a test can pass a single bit or a combination
            // made with |.
            Expect.On(MockUserService).Call(MockUserService.AccountControlAttributeFor(UserEntry)).Return(adsUserFlags).Repeat.Any();
        }

        #endregion

        #region Properties

        public DirectoryEntry UserEntry
        {
            get { return i_UserEntry; }
            set { i_UserEntry = value; }
        }

        private MockRepository Mocks
        {
            get { return i_Mocks; }
            set { i_Mocks = value; }
        }

        private IUserService MockUserService
        {
            get { return i_MockUserService; }
            set { i_MockUserService = value; }
        }

        /// <summary>
        /// The object under test, built in SetUp with the mocked service.
        /// </summary>
        private ActiveDirectoryAccountOptions UserOptions
        {
            get { return i_UserOptions; }
            set { i_UserOptions = value; }
        }

        #endregion
    }
}
