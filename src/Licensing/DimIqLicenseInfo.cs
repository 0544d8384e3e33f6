/*
 * Plain data carried between licence validation and the add-in: the trial and purchase state with
 * days remaining and the server response, a newly created key with its message, and the pair of
 * stored trial and purchase keys.
 */
using ProductLicensing;

namespace DimIQ.Licensing
{
    /// <summary>
    /// In SwAddin only Error becomes an error toast; Warning becomes a warning toast.
    /// </summary>
    public enum NotifyType { Warning, Error }

    /// <summary>
    /// The state of the licence and trial after validation, with the notification to show the user.
    /// </summary>
    public class DimIqLicenseInfo
    {
        public bool ActiveTrial { get; set; }
        public int TrialDaysRemaining { get; set; }
        public bool ActivePurch { get; set; }
        public int PurchDaysRemaining { get; set; }
        public ProductLicense.LicenseResponseInfo LicenseResponseInfo { get; set; }
        /// <summary>
        /// SwAddin shows a toast only when this title is not null or empty.
        /// </summary>
        public string NotifyTitle { get; set; }
        public string NotifyMessage { get; set; }
        public string NotifyClickDestination { get; set; }
        public NotifyType NotifyType { get; set; }
    }

    public class NewLicenseInfo
    {
        public string LicenseKey { get; set; }
        public bool KeyCreated { get; set; }
        public string NotifyTitle { get; set; }
        public string NotifyMessage { get; set; }
    }

    public class LicenseKeys
    {
        public string TrialKey { get; set; }
        public string PurchKey { get; set; }
    }
}
