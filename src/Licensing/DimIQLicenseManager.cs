/*
 * Creates, activates, deactivates and checks license and trial keys through ProductLicense calls
 * to a license server, and stores created keys under a per-application subkey of the current
 * user's registry hive. CreateTrialIfValid first awaits a cloud check for an earlier trial, which
 * fills the shared _hasUserPreviouslyActivatedTrial flag. Only then may it create a trial key,
 * prompting for an email when none is saved. ValidateLicenseKey takes keys such as those read by
 * GetLicenseKeys and prefers the purchased key over the trial key. It hands the server response to
 * SetNotifyMessageBasedOnResponse, which fills the active flags, days remaining and any
 * notification text.
 */
using DimIQ.AppSettingsDB;
using DimIQ.Trial;
using Microsoft.Win32;
using Notification.Wpf;
using ProductLicensing;
using System;
using System.Linq;
using System.Threading.Tasks;
using WordPressLicenseManagerNETClient.Consts;
using Action = WordPressLicenseManagerNETClient.Consts.Action;

namespace DimIQ.Licensing
{
    /// <summary>
    /// All state is static, so every caller in the process shares the same trial flag and server
    /// settings.
    /// </summary>
    public static class DimIqLicenseManager
    {
        #region fields
        /// <summary>
        /// These are registry value names under the application's subkey; GetLicenseKeys reads and
        /// SetLicenseKey writes these same two names, so they must change together.
        /// </summary>
        private const string TRIALKEY = "TrialLicenseKey";
        private const string LICENSEKEY = "LicenseKey";

        /// <summary>
        /// The server address and verification key are passed to every ProductLicense call in this
        /// class, and the creation key is also passed to both key-generation calls.
        /// </summary>
        private static string licenseServerURL = "https://dordafen.ca/";
        private static string verificationKey = "YOUR_VERIFICATION_KEY";
        private static string creationtKey = "YOUR_CREATION_KEY";

        /// <summary>
        /// HasUserPreviouslyActivatedTrial writes this flag and CreateTrialIfValid reads it after
        /// its await; because it starts false, a read before the cloud check finished would allow a
        /// trial.
        /// </summary>
        private static bool _hasUserPreviouslyActivatedTrial = false;
        #endregion fields

        /// <summary>
        /// Use this method to activate a purchased license.
        /// </summary>
        /// <param name="licenseKey">The license key that's in the text of the textbox.</param>
        public static void ActivateLicense(string licenseKey)
        {
            //Activate license
            ProductLicense productLicense = new ProductLicense();
            // Only the action, server, verification key and license key carry values; the
            // remaining arguments are passed empty or zero.
            productLicense.LicenseAction(Action.Activate, licenseServerURL, verificationKey, licenseKey, "", "", "", 0, "", "", "");
        }

        /// <summary>
        /// Use this method to deactivate a purchased license.
        /// </summary>
        /// <param name="licenseKey">The license key that's in the text of the textbox.</param>
        public static void DeactivateLicense(string licenseKey)
        {
            //Deactivate license
            ProductLicense productLicense = new ProductLicense();
            // This has the same call shape as ActivateLicense and differs only in the action.
            productLicense.LicenseAction(Action.Deactivate, licenseServerURL, verificationKey, licenseKey, "", "", "", 0, "", "", "");
        }

        /// <summary>
        /// Callers regain control at the first await, so ActiveTrial is set later; it is
        /// overwritten only when no earlier trial was found, otherwise it keeps its existing value.
        /// </summary>
        public static async void CreateTrialIfValid(SwAddin swAddin)
        {
            // Task.Run unwraps the inner task, so execution continues only after the cloud result
            // is stored in the flag; the returned int is ignored.
            await Task.Run(() => HasUserPreviouslyActivatedTrial());

            if (!_hasUserPreviouslyActivatedTrial)
                swAddin.DimIqLicenseInfo.ActiveTrial = CreateTrial(swAddin.APPNAME);
        }

        /// <summary>
        /// Returns true only when the server created a trial key; a blank email after the prompt,
        /// or a refused request, yields false.
        /// </summary>
        private static bool CreateTrial(string appName)
        {
            bool keyCreated = false;
            string userEmail = AppSettings.GetRegValueString("UserEmail", false);

            // EMAIL EMPTY OR NULL?
            if (userEmail == "" || userEmail == null)
            {
                // The dialog is modal, so the textbox is read only after the user closes it.
                PromptUserEmail promptUserEmail = new PromptUserEmail();
                promptUserEmail.ShowDialog();

                userEmail = promptUserEmail.EmailTextbox.Text;

                // Only a non-empty entry is saved, so a user who leaves it blank is prompted again
                // on the next attempt.
                if (userEmail != "" && userEmail != null)
                    AppSettings.SetRegValue("UserEmail", userEmail, false);
            }

            if (userEmail != "" && userEmail != null)
            {
                string installedVersion = CheckVersion.FindInstalledVersion(appName);
                // On success CreateTrialKey has already written the key to the registry as the
                // trial value.
                NewLicenseInfo _secureInfo = CreateTrialKey(appName, installedVersion, userEmail);

                if (_secureInfo.KeyCreated)
                {
                    HelperMethods.ShowToast("Dim IQ Trial", "We hope you enjoy your free trial of Dim IQ!", NotificationType.Information);

                    // Logging runs in the background and is not awaited, so a logging failure does
                    // not stop the trial from being reported as created.
                    _ = Task.Run(() => CloudAppSettings.LogTrialActivationAsync(appName, userEmail));

                    keyCreated = true;
                }
                else
                {
                    // This toast uses fixed text; the title and message that CreateTrialKey sets
                    // on failure are not shown here.
                    HelperMethods.ShowToast("License Creation Error", "Unable to create trial license. Please try again later.", NotificationType.Error);
                }
            }

            return keyCreated;
        }

        /// <summary>
        /// The cloud answer is stored in the shared flag instead of being returned; the constant 1
        /// only gives Task.Run a value to await.
        /// </summary>
        public static async Task<int> HasUserPreviouslyActivatedTrial()
        {
            _hasUserPreviouslyActivatedTrial = await CloudAppSettings.HasUserPreviouslyActivatedTrial();
            return 1;
        }

        /// <summary>
        /// Requests a 30-day key; on success the key is saved as the trial registry value and
        /// KeyCreated is set, otherwise only the title and message are filled for the caller.
        /// </summary>
        public static NewLicenseInfo CreateTrialKey(string appName, string installedVersion, string userEmail)
        {
            NewLicenseInfo _secureInfo = new();

            try
            {
                ProductLicense productLicense = new();
                int expiryInHowManyDays = 30;

                // The string TRIAL occupies the argument position that CreatePurchasedKey fills
                // with uniqueTransactionID, and the company-info position is left empty.
                ProductLicense.LicenseResponseInfo licenseResponse = productLicense.GenerateNewLicenseKey(licenseServerURL, verificationKey, creationtKey, appName, userEmail, expiryInHowManyDays, "TRIAL", "");

                if (licenseResponse.LicenseValid)
                {
                    _secureInfo.LicenseKey = licenseResponse.LicenseKey;

                    // SAVE LICENSE TO REGISTRY
                    SetLicenseKey(appName, _secureInfo.LicenseKey, true);
                    // This is set only after the registry write, so if SetLicenseKey throws, the
                    // exception propagates and no result is returned.
                    _secureInfo.KeyCreated = true;
                }
                else
                {
                    // USE DEFAULT RESPONSE MESSAGES
                    _secureInfo.NotifyTitle = appName + " Trial Activation Error";
                    _secureInfo.NotifyMessage = "Contact support@dordafen.ca for assistance";
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the stack trace, so callers must handle server or registry
                // exceptions themselves.
                throw;
            }

            return _secureInfo;
        }

        /// <summary>
        /// Creates a key with the given lifetime, saves it as the purchased value, then activates
        /// it at once; on a failed response nothing is saved or activated.
        /// </summary>
        public static NewLicenseInfo CreatePurchasedKey(string appName, int expiryInHowManyDays, string uniqueTransactionID = "", string contactEmail = "", string companyInfo = "")
        {
            NewLicenseInfo _secureInfo = new();

            try
            {
                ProductLicense productLicense = new();

                // contactEmail fills the same position as the user email in the trial request, and
                // companyInfo the last position.
                ProductLicense.LicenseResponseInfo licenseResponse = productLicense.GenerateNewLicenseKey(licenseServerURL, verificationKey, creationtKey, appName, contactEmail, expiryInHowManyDays, uniqueTransactionID, companyInfo);

                if (licenseResponse.LicenseValid)
                {
                    _secureInfo.LicenseKey = licenseResponse.LicenseKey;

                    // SAVE LICENSE TO REGISTRY
                    SetLicenseKey(appName, _secureInfo.LicenseKey, false);

                    // IMMEDIATELY ACTIVATE LICENSE BEFORE PASSING TO CLIENT
                    productLicense.LicenseAction(Action.Activate, licenseServerURL, verificationKey, _secureInfo.LicenseKey, "", "", "", 0, "", "", "");

                    _secureInfo.KeyCreated = true;
                }
                else
                {
                    // USE DEFAULT RESPONSE MESSAGES
                    _secureInfo.NotifyTitle = "Purchased license could not be activated.";
                    _secureInfo.NotifyMessage = "Contact support@dordafen.ca for assistance";
                }
            }
            catch (Exception)
            {
                throw;
            }

            return _secureInfo;
        }

        /// <summary>
        /// Grabs both license objects from user registry
        /// </summary>
        /// <param name="appName">
        /// The name of the application to query.
        /// </param>
        public static LicenseKeys GetLicenseKeys(string appName)
        {
            try
            {
                LicenseKeys _licenseKeys = new();

                // Reading here and writing in SetLicenseKey both use the 64-bit view of
                // HKEY_CURRENT_USER under the same path, so a key written there is found here.
                string baseRegKey = "SOFTWARE\\DordaFen\\" + appName;
                var hklm = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                var key = hklm.OpenSubKey(baseRegKey);

                // If the subkey does not exist yet, the object is returned as constructed instead
                // of throwing.
                if (key != null)
                {
                    // The cast yields null when a value is absent, and a value stored with a
                    // non-string type would throw InvalidCastException.
                    _licenseKeys.TrialKey = (string)key.GetValue(TRIALKEY);
                    _licenseKeys.PurchKey = (string)key.GetValue(LICENSEKEY);
                }

                return _licenseKeys;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public static void SetLicenseKey(string appName, string licenseKey, bool trial)
        {
            try
            {
                string baseRegKey = "SOFTWARE\\DordaFen\\" + appName;
                var hklm = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                // CreateSubKey opens the subkey for writing and creates it if absent, so the first
                // save also creates the path.
                var key = hklm.CreateSubKey(baseRegKey);

                // Each call sets only one value, leaving the other stored key in place.
                if (trial)
                    key.SetValue(TRIALKEY, licenseKey);
                else
                    key.SetValue(LICENSEKEY, licenseKey);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary> 
        /// Call helper method ValidateLicenseKey FIRST, then depending on SECURELICENSEINFO response, update menu or let user know they need to activate a license.
        /// </summary>
        /// <param name="licenseKeys">
        /// Object containing both trial and purchased license keys.
        /// </param>
        /// <param name="notifyUser">
        /// True or False to activate notification within validation.
        /// </param>
        /// <param name="appName">
        /// The name of the application calling this method.
        /// </param>
        /// <returns>
        /// Status and error information for license and/or trial.
        /// </returns>
        public static DimIqLicenseInfo ValidateLicenseKey(LicenseKeys licenseKeys, bool notifyUser, string appName)
        {
            // Every return path hands back this object, and its flags and counts are reset before
            // any server call, so a failed check reads as inactive.
            DimIqLicenseInfo dimIqNoteLicenseInfo = new();
            // When no purchased key is stored, this fresh response decides the branch below, so
            // the trial path is reached only if its default LicenseValid is false.
            ProductLicense.LicenseResponseInfo dimIQNoteResponse = new();

            try
            {
                dimIqNoteLicenseInfo.ActiveTrial = false;
                dimIqNoteLicenseInfo.TrialDaysRemaining = 0;
                dimIqNoteLicenseInfo.ActivePurch = false;
                dimIqNoteLicenseInfo.PurchDaysRemaining = 0;

                ProductLicense productLicense = new();

                if (licenseKeys.PurchKey != "" && licenseKeys.PurchKey != null)
                {
                    dimIQNoteResponse = productLicense.CheckLicense(licenseServerURL, verificationKey, appName, licenseKeys.PurchKey);
                    // Copying the key onto the response makes later checks of
                    // LicenseResponseInfo.LicenseKey see the purchased key, whatever the server
                    // returned.
                    dimIQNoteResponse.LicenseKey = licenseKeys.PurchKey;
                    dimIqNoteLicenseInfo.LicenseResponseInfo = dimIQNoteResponse;
                }

                // A stored purchased key that fails is reported as a purchased failure and the
                // trial key is not tried; with neither key, the object returns all inactive and
                // with no message.
                if (!dimIQNoteResponse.LicenseValid)
                {
                    if (licenseKeys.PurchKey != "" && licenseKeys.PurchKey != null)
                    {
                        //Check if the license is active or expired
                        SetNotifyMessageBasedOnResponse(ref dimIqNoteLicenseInfo, false, notifyUser, appName); return dimIqNoteLicenseInfo;
                    }
                    else if (licenseKeys.TrialKey != "" && licenseKeys.TrialKey != null)
                    {
                        // Unlike the purchased path, the trial response keeps the LicenseKey the
                        // server returned, which the last error branch of
                        // SetNotifyMessageBasedOnResponse tests.
                        ProductLicense.LicenseResponseInfo dimIQNoteTrialResponse = productLicense.CheckLicense(licenseServerURL, verificationKey, appName, licenseKeys.TrialKey);
                        dimIqNoteLicenseInfo.LicenseResponseInfo = dimIQNoteTrialResponse;

                        //Check if the license is active or expired
                        SetNotifyMessageBasedOnResponse(ref dimIqNoteLicenseInfo, true, notifyUser, appName);
                        return dimIqNoteLicenseInfo;
                    }

                    return dimIqNoteLicenseInfo;
                }
                else
                {                
                    string[] transactionIDs = null;
                    try
                    {
                        // TransactionID holds comma-separated tags, so for example "ENT,X" splits
                        // into ENT and X; a null value leaves transactionIDs null.
                        transactionIDs = dimIqNoteLicenseInfo.LicenseResponseInfo.TransactionID?.Split(new string[] { ",", }, StringSplitOptions.None);                       
                    }
                    catch (Exception) { }

                    // For this one application name, a valid purchased key counts only if its tags
                    // include ENT; otherwise validity is forced off before messages are set.
                    if (appName == "Versa Note" && (transactionIDs == null || !transactionIDs.Contains("ENT")))
                    {                        
                        dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseValid = false;
                        dimIqNoteLicenseInfo.ActivePurch = false;
                    }
                }

                //Check if the license is active or expired
                SetNotifyMessageBasedOnResponse(ref dimIqNoteLicenseInfo, false, notifyUser, appName);
                return dimIqNoteLicenseInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Earlier title and message are cleared first, so a call with notifyUser false leaves them
        /// empty while still updating the active flags and days remaining.
        /// </summary>
        private static void SetNotifyMessageBasedOnResponse(ref DimIqLicenseInfo dimIqNoteLicenseInfo, bool trialLicense, bool notifyUser, string appName)
        {
            dimIqNoteLicenseInfo.NotifyTitle = "";
            dimIqNoteLicenseInfo.NotifyMessage = "";

            if (dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseValid)
            {
                // The cast truncates toward zero, so 6.9 days left gives 6 and an expiry half a
                // day past gives 0, not -1.
                int daysToExpire = (int)(dimIqNoteLicenseInfo.LicenseResponseInfo.ExpiryDate - DateTime.Now).TotalDays;

                if (trialLicense)
                {
                    dimIqNoteLicenseInfo.ActiveTrial = true;
                    dimIqNoteLicenseInfo.TrialDaysRemaining = daysToExpire;

                    // Trials warn within a week and purchased licenses within 28 days; for example
                    // 7 days left warns for a trial, while 8 does not.
                    if (daysToExpire <= 7)
                    {
                        if (notifyUser)
                        {
                            dimIqNoteLicenseInfo.NotifyTitle = "Dim IQ Trial Ending Soon";
                            dimIqNoteLicenseInfo.NotifyMessage = StandardMessages.TrialExpiringMessage(daysToExpire);
                            dimIqNoteLicenseInfo.NotifyType = NotifyType.Warning;
                        }
                    }
                }
                else
                {                 
                    dimIqNoteLicenseInfo.ActivePurch = true;
                    dimIqNoteLicenseInfo.PurchDaysRemaining = daysToExpire;

                    if (daysToExpire <= 28)
                    {
                        if (notifyUser)
                        {
                            dimIqNoteLicenseInfo.NotifyTitle = "License Expiring";
                            dimIqNoteLicenseInfo.NotifyMessage = StandardMessages.LicenseExpiringMessage(daysToExpire, appName);
                            dimIqNoteLicenseInfo.NotifyType = NotifyType.Warning;
                        }
                    }
                }
            }
            else
            {
                // An invalid response with no message, or with one matching no case, leaves the
                // title and message empty and the active flags false.
                if (dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseResponseMessage != null)
                {
                    // Cases are checked in order and matched case-insensitively, so a message
                    // containing both phrases is treated as a server-contact failure, not as
                    // expiry.
                    if (dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseResponseMessage.ToLower().Contains("api secret key"))
                    {
                        if (notifyUser)
                        {
                            dimIqNoteLicenseInfo.NotifyTitle = "Unable to contact license server";
                            dimIqNoteLicenseInfo.NotifyMessage = "Click here to download the latest version of " + appName + " from dordafen.ca";
                            dimIqNoteLicenseInfo.NotifyClickDestination = "https://dordafen.ca/";
                            dimIqNoteLicenseInfo.NotifyType = NotifyType.Warning;
                        }

                        // Each branch returns even when notifyUser is false, so later cases are
                        // never tried.
                        return;
                    }
                    else if (dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseResponseMessage.ToLower().Contains("expired"))
                    {
                        if (notifyUser)
                        {
                            dimIqNoteLicenseInfo.NotifyTitle = "Your license has expired.";
                            dimIqNoteLicenseInfo.NotifyMessage = "Click here to visit dordafen.ca to purchase a license.";
                            dimIqNoteLicenseInfo.NotifyClickDestination = "https://dordafen.ca/";
                            dimIqNoteLicenseInfo.NotifyType = NotifyType.Error;
                        }

                        return;
                    }
                    else if (dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseKey == null)
                    {
                        // The raw server message is shown only when the response has no
                        // LicenseKey, which a failed purchased check never lacks because its key
                        // was copied onto the response.
                        if (notifyUser)
                        {
                            dimIqNoteLicenseInfo.NotifyTitle = "License Error";
                            dimIqNoteLicenseInfo.NotifyMessage = dimIqNoteLicenseInfo.LicenseResponseInfo.LicenseResponseMessage;
                            dimIqNoteLicenseInfo.NotifyType = NotifyType.Error;
                        }

                        return;
                    }
                }
            }
        }
    }
}
