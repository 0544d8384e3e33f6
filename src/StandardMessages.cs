/*
 * Holds the fixed user-facing text for the drawing checks and licensing, and builds the few
 * messages that need runtime values. Strings ending in "Tip" describe check options. Strings
 * beginning "The following" are headings that come before a list of detected items. The remaining
 * strings are license, trial and usage-limit notices. The class keeps no state, so its members can
 * be used in any order.
 */
using System;
using System.Linq;

namespace DimIQ
{
    /// <summary>
    /// Static holder with public const fields. C# copies const values into any assembly that
    /// references them, so changed text reaches another assembly only after it is rebuilt.
    /// </summary>
    public static class StandardMessages
    {
        /// <summary>
        /// Tip strings are returned verbatim, so any wording change here is exactly what users see.
        /// </summary>
        public const string AutoCheckTip = "Automatically check drawings and notify on save";
        public const string AutoZoomTip = "Automatically zoom the current sheet to fit when the drawing is saved.";
        public const string SpellCheckTip = "Notify of spelling errors on any drawing annotations";
        public const string BalloonsMissingTip = "Notify if any items do not have a corresponding balloon on the drawing";
        public const string BalloonOverridesTip = "Notify if a balloon does not contain an item number, which could indicate that the value has been manually overridden";
        public const string ItemSequenceTip = "Notify if any item numbers are skipped in the table sequence";
        public const string DatumsDanglingTip = "Notify if any datum tags are dangling (i.e. not attached to a drawing entity)";
        public const string DatumSequenceTip = "Notify if a datum letter is skipped, resulting in a non-consecutive datum letter sequence";
        public const string DimensionOverridesTip = "Notify if any dimension has been overriddeen or has been modified and is no longer parametrically linked";
        public const string MissingRefDatumsTip = "Notify if datum referenced in any feature control frame has not been defined any drawing sheet";
        public const string OrphanedDatumTip = "Notify if a specified datum is not referenced in any feature control frame";
        /// <summary>
        /// This tip, FullCheckTip, MoreDangling, MoreTolThreshold and DrawingCheckIncomplete all
        /// describe the case where only some sheets were activated and checked, so keep their
        /// wording consistent.
        /// </summary>
        public const string DanglingDimsTip = "Notify of dangling dimensions (multi-sheet drawings requires Full Check)";
        public const string HiddenDimsTip = "Notify if hidden drawing dimensions are found";
        public const string HiddenViewsTip = "Notify if hidden drawing views are found";
        public const string ViewScaleTip = "Notify if any drawing view scale is not linked to the sheet or parent view scale";
        public const string FlatPatternTip = "Only show view scale notifications for offending flat pattern views";
        public const string FullCheckTip = "Some checks, such as tolerance limits and dangling dimensions, require activation of all sheets to fully execute";
        /// <summary>
        /// The explicit \r\n forces a line break at this point of the text on every platform.
        /// </summary>
        public const string ResetSequenceTip = "If balloons have been removed from features that do not need inspection, check this box and\r\nre-run 'Add Inspection Ballons' to re-apply the balloons sequentially";
        public const string AutoCheckLimit = "You have reached the limit for automatic drawing checks. To check the drawing for issues manually, open the DimIQ drawing check window.";
        /// <summary>
        /// Heading strings carry no colon, line break or item text of their own, so any separator
        /// and the listed items come from wherever they are displayed.
        /// </summary>
        public const string SpellingErrors = "The following spelling errors were found";
        public const string BalloonOverrides = "The following balloons have been overridden and are not linked to any bom items";
        public const string MissingBalloons = "The following balloons were not found";
        public const string DrawingCheckIncomplete = "Some drawing sheets have not yet been checked. Click here to activate and check these sheets now.";
        public const string DanglingDatums = "The following datum symbols are not attached to any drawing entities (i.e. dangling)";
        public const string DanglingDatumTargets = "The following datum targets are not attached to any drawing entities (i.e. dangling)";
        public const string MissingRefDatums = "The following referenced datums have not been defined";
        public const string OrphanedDatums = "The following datums have not been referenced by any GTol";
        public const string OrphanedDatumTargets = "No matching datums were found for the following datum targets";
        public const string SkippedTableItem = "The following item # is missing from the sequence";
        public const string SkippedDatumLetter = "The following datum letter is missing from the sequence";
        public const string SkippedViewLetter = "The following detail/section view letter is missing from the sequence";
        public const string DimOverrides = "The following dimensions have been modified or overridden";
        public const string HiddenDims = "The following hidden dimensions were found";
        public const string ThreasholdTols = "The following dimension tolerances may be excessively tight for the selected component tolerance class";
        public const string HiddenViews = "The following hidden views were found";
        public const string MismatchScaleViews = "The following drawing views are not set to use sheet scale";
        public const string ReadOnlyTols = "Standard tolerance notifications are based on ISO 2768-1. To modify tolerance limits, upgrade to Dim IQ Premium";
        public const string MoreDangling = "Not all sheets have been checked, and additional dangling dimensions may exist.";
        public const string MoreTolThreshold = "Not all sheets have been checked, and additional tightly toleranced dimensions may exist.";
        public const string LicenseExpired = "Your license has expired.";
        public const string LicenseCheckError = "Unable to contact license server";
        public const string FreeTrial = "We hope you enjoy your free trial of Dim IQ!";
        public const string TrialCreationError = "Unable to create trial license. Please try again later.";
        public const string CheckLimit = "You have reached the drawing check limit for the day. Click to upgrade to Dim IQ Premium.";
        public const string InspBalloonLimit = "To add Inspection balloons, a valid license is required. Click here to purchase Dim IQ premium for unlimited usage without restrictions.";

        //Messages (may be parameterized for other software as required)
        const string AboutInfo = @" would not be possible without amazing work from the following developers who shared their work for everyone's benefit:

MahApps Metro by Pat Example, Robin Sample, Casey Placeholder, Morgan Demo, Taylor Specimen & Jordan Mockup

Newtonsoft JSON by Quinn Fictional

Notification.Wpf by Riley Invented";

        #region Messages
        /// <summary>
        /// Plain concatenation, so "App" gives "App would not be possible...". A null appName is
        /// treated as empty and leaves the leading space.
        /// </summary>
        public static string GetAboutInfo(string appName)
        {
            return appName + AboutInfo;
        }

        /// <summary>
        /// The count is formatted as a plain integer, so 5 gives "...expires in 5 days. Click
        /// here...".
        /// </summary>
        public static string TrialExpiringMessage(int days)
        {
            return string.Format("Your free trial of Dim IQ expires in {0} days. Click here to purchase Dim IQ premium for unlimited usage without restrictions.", days);
        }

        /// <summary>
        /// The placeholder order differs from the parameter order: {0} takes appName and {1} takes
        /// days. For example, (30, "App") gives "Your App license will expire in 30 days...".
        /// </summary>
        public static string LicenseExpiringMessage(int days, string appName)
        {
            return string.Format("Your {0} license will expire in {1} days. Click here to visit product-vendor.example to continue enjoying this product.", appName, days);
        }

        /// <summary>
        /// Builds a summary with one line for each category that has a count above zero, always in
        /// the order table, datums, dimensions, spelling, views. Spelling is a flag, so its line
        /// shows no count. For example, (2, 0, 3, true, 0) gives the header, a blank line, then "-
        /// Table Issues: 2", "- Dimension Issues: 3" and "- Spelling Errors". If every count is
        /// zero or below and the flag is false, only the header and its trailing line break come
        /// back.
        /// </summary>
        public static string FoundIssuesMessage(int issueCountTable, int issueCountDatums, int issueCountDims, bool spellingIssues, int issueCountViews)
        {
            // The header ends with a line break and each entry starts with one, so a blank line
            // separates the header from the first entry.
            string message = "The following drawing issues were detected:" + Environment.NewLine;
            if (issueCountTable > 0)
            {
                message += string.Format("{0}- Table Issues: {1}", Environment.NewLine, issueCountTable);
            }
            if (issueCountDatums > 0)
            {
                message += string.Format("{0}- Datum Symbol & Target Issues: {1}", Environment.NewLine, issueCountDatums);
            }
            if (issueCountDims > 0)
            {
                message += string.Format("{0}- Dimension Issues: {1}", Environment.NewLine, issueCountDims);
            }
            if (spellingIssues)
            {
                message += Environment.NewLine + "- Spelling Errors";
            }
            if (issueCountViews > 0)
            {
                message += string.Format("{0}- View Issues: {1}", Environment.NewLine, issueCountViews);
            }
            // Every entry is added with a leading line break, so the result never ends in a
            // newline once at least one entry is present.
            return message;
        }
        #endregion

    }
}
