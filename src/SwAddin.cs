/*
 * Hooks the add-in into the host. On connect it validates the licence, shows any licence message
 * and tries a trial when nothing is active. It then follows the active document, so that a delete
 * in the current drawing first records which balloon is going. The add, remove and toggle commands
 * are passed to InspectionBalloons for that same drawing on one fixed layer. _swDrawing is the
 * shared state: WatchDrawing keeps at most one delete handler on it, and every command works on
 * it. ConnectToSW must run before any command, because AddInspectionBalloons reads the licence
 * info it sets.
 */
using DimIQ.Licensing;
using DimIQ.Swx;
using Notification.Wpf;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swpublished;

namespace DimIQ
{
    /// <summary>
    /// The add-in class the host loads. It checks the licence on connecting, records balloons the
    /// user deletes, and runs the inspection balloon commands on the active drawing.
    /// </summary>
    public class SwAddin : ISwAddin
    {
        /// <summary>
        /// Used as the application name for the licence lookup and as the toast title.
        /// </summary>
        public string APPNAME = "Dim IQ";
        /// <summary>
        /// Every balloon goes on this layer, and the tests use the same constant.
        /// </summary>
        public const string INSPLAYERNAME = "DimIQ Inspection Balloons";

        /// <summary>
        /// Null until ConnectToSW runs, and AddInspectionBalloons dereferences it.
        /// </summary>
        public DimIqLicenseInfo DimIqLicenseInfo;
        public string _xmlDrawingData;
        public bool ReadingSheetData;
        public bool CheckingSheetOrder;

        private SldWorks _swApp;
        private DrawingDoc _swDrawing;

        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            _swApp = (SldWorks)ThisSW;

            DimIqLicenseInfo = DimIqLicenseManager.ValidateLicenseKey(DimIqLicenseManager.GetLicenseKeys(APPNAME), true, APPNAME);
            if (!string.IsNullOrEmpty(DimIqLicenseInfo.NotifyTitle))
            {
                NotificationType type = DimIqLicenseInfo.NotifyType == NotifyType.Error ? NotificationType.Error : NotificationType.Warning;
                HelperMethods.ShowToast(DimIqLicenseInfo.NotifyTitle, DimIqLicenseInfo.NotifyMessage, type);
            }
            // With neither a purchased licence nor a trial active, a trial is attempted; this
            // instance is passed so the trial code can reach the add-in.
            if (!DimIqLicenseInfo.ActivePurch && !DimIqLicenseInfo.ActiveTrial)
                DimIqLicenseManager.CreateTrialIfValid(this);

            // Subscribes first and then calls once by hand, so a drawing that is already active
            // when the add-in loads is hooked too, since no change event comes for it.
            _swApp.ActiveModelDocChangeNotify += OnActiveModelDocChange;
            OnActiveModelDocChange();
            return true;
        }

        public bool DisconnectFromSW()
        {
            _swApp.ActiveModelDocChangeNotify -= OnActiveModelDocChange;
            // Passing null removes the delete handler from the last drawing, so that drawing stops
            // calling into this instance.
            WatchDrawing(null);
            _swApp = null;
            return true;
        }

        private int OnActiveModelDocChange()
        {
            // An active document that is not a drawing, or no document at all, becomes null; this
            // unhooks the previous drawing and leaves the commands with no drawing.
            WatchDrawing(_swApp.ActiveDoc as DrawingDoc);
            return 0;
        }

        private void WatchDrawing(DrawingDoc swDrawing)
        {
            // The handler comes off the old drawing before the switch, so a drawing that becomes
            // active again is not notified twice.
            if (_swDrawing != null)
                _swDrawing.DeleteSelectionPreNotify -= OnDeleteSelectionPreNotify;
            _swDrawing = swDrawing;
            if (_swDrawing != null)
                _swDrawing.DeleteSelectionPreNotify += OnDeleteSelectionPreNotify;
        }

        private int OnDeleteSelectionPreNotify()
        {
            // This runs before the host deletes the selection, while the balloon is still
            // selected; 0 means the selection is not a balloon, so nothing is recorded.
            int balloonNum = InspectionBalloons.GetSelectedBalloonNum(_swDrawing);
            if (balloonNum > 0)
                InspectionBalloons.SetInspBalloonDeleted(this, _swDrawing, balloonNum);
            return 0;
        }

        public int AddInspectionBalloons(bool inspectionDimsOnly, bool omitBasic, bool omitRef, bool resetOrder)
        {
            // Without a purchased or trial licence, the command places nothing and returns 0 after
            // showing the limit warning.
            if (!DimIqLicenseInfo.ActivePurch && !DimIqLicenseInfo.ActiveTrial)
            {
                HelperMethods.ShowToast(APPNAME, StandardMessages.InspBalloonLimit, NotificationType.Warning);
                return 0;
            }
            // The layer is made sure to exist and then made visible before any balloon is placed
            // on it.
            InspectionBalloons.AddInspLayerIfMissing(_swDrawing, INSPLAYERNAME);
            InspectionBalloons.SetLayerVisible(_swDrawing, INSPLAYERNAME);
            // Returns how many balloons were placed; a repeat add without reset on a fully
            // ballooned drawing gives 0.
            return InspectionBalloons.AddInspectionBalloons(this, _swDrawing, INSPLAYERNAME, inspectionDimsOnly, omitBasic, omitRef, resetOrder);
        }

        public int RemoveInspectionBalloons()
        {
            return InspectionBalloons.RemoveAllBalloons(this, _swDrawing);
        }

        public void ToggleInspectionBalloons()
        {
            InspectionBalloons.ToggleLayerVisibility(_swDrawing, INSPLAYERNAME);
        }

        /// <summary>
        /// The enable state of the remove and toggle commands: 1 when the active drawing holds
        /// balloons on the balloon layer, else 0.
        /// </summary>
        public int EnableBalloonCommands()
        {
            return InspectionBalloons.BalloonsAndLayerExist(this, _swDrawing, INSPLAYERNAME) ? 1 : 0;
        }
    }
}
