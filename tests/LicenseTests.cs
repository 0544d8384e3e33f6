/*
 * Covers key storage, key validation, refused key creation, cloud logging of trial activations and
 * message text for a fixed app name. The tests share stored settings, so the constructor clears
 * them before each test. The assertions pin down what callers can expect: which key validation
 * checks first, which notify fields it fills and how empty counts are left out of messages.
 */
using DimIQ.AppSettingsDB;
using DimIQ.Licensing;
using System;
using System.Threading.Tasks;
using Xunit;

namespace DimIQ.Tests
{
    public class LicenseTests
    {
        const string App = "Dim IQ";

        /// <summary>
        /// xUnit builds a new instance for each test, so clearing here means every test starts with
        /// no stored keys; otherwise keys saved by one test would break the null-key checks in the
        /// others.
        /// </summary>
        public LicenseTests()
        {
            Drawings.ClearSettings();
        }

        [Fact]
        public void StoredKeysAreReadBackApart()
        {
            // The bool picks the slot: true stores the trial key and false the purchased key, and
            // reading both back shows that neither write overwrites the other.
            DimIqLicenseManager.SetLicenseKey(App, "trial-key", true);
            DimIqLicenseManager.SetLicenseKey(App, "purchased-key", false);

            LicenseKeys keys = DimIqLicenseManager.GetLicenseKeys(App);

            Assert.Equal("trial-key", keys.TrialKey);
            Assert.Equal("purchased-key", keys.PurchKey);
        }

        [Fact]
        public void ValidationOfNoKeyTrialKeyAndPurchasedKey()
        {
            DimIqLicenseInfo none = DimIqLicenseManager.ValidateLicenseKey(new LicenseKeys(), true, App);
            Assert.False(none.ActiveTrial || none.ActivePurch);
            Assert.Null(none.NotifyTitle);

            // With only a trial key, validation fills the notify fields as an error whose message
            // is copied from the response message.
            DimIqLicenseInfo trial = DimIqLicenseManager.ValidateLicenseKey(new LicenseKeys { TrialKey = "trial-key" }, true, App);
            Assert.False(trial.ActiveTrial);
            Assert.Equal("License Error", trial.NotifyTitle);
            Assert.Equal(trial.LicenseResponseInfo.LicenseResponseMessage, trial.NotifyMessage);
            Assert.NotEmpty(trial.NotifyMessage);
            Assert.Equal(NotifyType.Error, trial.NotifyType);

            // With both keys present, the response reports the purchased key, so that key is the
            // one checked.
            DimIqLicenseInfo purchased = DimIqLicenseManager.ValidateLicenseKey(new LicenseKeys { TrialKey = "trial-key", PurchKey = "purchased-key" }, true, App);
            Assert.False(purchased.ActivePurch || purchased.ActiveTrial);
            Assert.False(purchased.LicenseResponseInfo.LicenseValid);
            Assert.Equal("purchased-key", purchased.LicenseResponseInfo.LicenseKey);
        }

        [Fact]
        public async Task TrialKeyIsRefusedAndActivationsAreRecordedByEmail()
        {
            NewLicenseInfo trial = DimIqLicenseManager.CreateTrialKey(App, "1.0", "someone@example.com");
            // Refused creation stores nothing, as the null trial key read back shows.
            Assert.False(trial.KeyCreated);
            Assert.Equal("Dim IQ Trial Activation Error", trial.NotifyTitle);
            Assert.Null(DimIqLicenseManager.GetLicenseKeys(App).TrialKey);

            // A new GUID address means no earlier run has logged this e-mail, so the first check
            // must be false.
            string email = Guid.NewGuid() + "@example.com";
            // HasUserPreviouslyActivatedTrial takes no e-mail argument, so the address is stored
            // as the UserEmail setting for it to use.
            AppSettings.SetRegValue("UserEmail", email, false);
            Assert.False(await CloudAppSettings.HasUserPreviouslyActivatedTrial());
            await CloudAppSettings.LogTrialActivationAsync(App, email);
            Assert.True(await CloudAppSettings.HasUserPreviouslyActivatedTrial());
        }

        [Fact]
        public void PurchasedKeyIsRefused()
        {
            NewLicenseInfo purchased = DimIqLicenseManager.CreatePurchasedKey(App, 365, "T-1", "buyer@example.com");

            Assert.False(purchased.KeyCreated);
            Assert.Equal("Purchased license could not be activated.", purchased.NotifyTitle);
            Assert.Null(DimIqLicenseManager.GetLicenseKeys(App).PurchKey);
        }

        [Fact]
        public void MessagesListFoundIssuesAndFillPlaceholders()
        {
            string nl = Environment.NewLine;
            // Zero counts leave their line out: here the second count is 0, so only table,
            // dimension, spelling and view lines appear.
            Assert.Equal("The following drawing issues were detected:" + nl + nl + "- Table Issues: 2" + nl + "- Dimension Issues: 3" + nl + "- Spelling Errors" + nl + "- View Issues: 1",
                StandardMessages.FoundIssuesMessage(2, 0, 3, true, 1));
            // When no count is positive and the flag is false, only the header and one newline
            // remain.
            Assert.Equal("The following drawing issues were detected:" + nl, StandardMessages.FoundIssuesMessage(0, -1, 0, false, 0));
            Assert.StartsWith("Your Dim IQ license will expire in 5 days.", StandardMessages.LicenseExpiringMessage(5, App));
        }
    }
}
