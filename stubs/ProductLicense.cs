// Stand-in for the licence client and the licence server behind it, which cannot be had here.
// It always refuses: no key is valid, none is created or activated, whatever is passed in.
using System;

namespace ProductLicensing
{
    public class ProductLicense
    {
        public class LicenseResponseInfo
        {
            public bool LicenseValid { get; set; }
            public string LicenseKey { get; set; }
            public DateTime ExpiryDate { get; set; }
            public string TransactionID { get; set; }
            public string LicenseResponseMessage { get; set; }
        }

        public LicenseResponseInfo LicenseAction(WordPressLicenseManagerNETClient.Consts.Action action, string serverUrl, string verificationKey, string licenseKey,
            string info1, string info2, string info3, int count, string info4, string info5, string info6)
        {
            return Refusal();
        }

        public LicenseResponseInfo GenerateNewLicenseKey(string serverUrl, string verificationKey, string creationKey, string appName, string email,
            int expiryInDays, string transactionId, string companyInfo)
        {
            return Refusal();
        }

        public LicenseResponseInfo CheckLicense(string serverUrl, string verificationKey, string appName, string licenseKey)
        {
            return Refusal();
        }

        private static LicenseResponseInfo Refusal()
        {
            return new LicenseResponseInfo { LicenseValid = false, LicenseResponseMessage = "No licence server can be reached from this build, so the request was refused." };
        }
    }
}

namespace WordPressLicenseManagerNETClient.Consts
{
    public enum Action { Activate, Deactivate }
}
