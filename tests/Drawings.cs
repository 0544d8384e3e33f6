using DimIQ.SwxMethods;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DimIQ.Tests
{
    /// <summary>
    /// Opens the example's drawing in the stand-in host and reads back what the add-in did to it.
    /// </summary>
    static class Drawings
    {
        public static DrawingDoc Open(SldWorks swApp = null)
        {
            return (swApp ?? new SldWorks()).OpenDrawing(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drawing.xml"));
        }

        /// <summary>
        /// Each balloon as "number sheet/view x y layer", in sheet, view and note order.
        /// </summary>
        public static string[] Balloons(DrawingDoc drawing)
        {
            return (from sheet in drawing.Sheets
                    from view in sheet.Views
                    from note in view.Notes
                    where note.TagName == "DimIQ"
                    select string.Format(CultureInfo.InvariantCulture, "{0} {1}/{2} {3:0.####} {4:0.####} {5}", note.Text, sheet.Name, view.Name, note.Annotation.Position[0], note.Annotation.Position[1], note.Annotation.Layer)).ToArray();
        }

        /// <summary>
        /// The stored record's balloon numbers with their item names.
        /// </summary>
        public static string[] Record(DrawingDoc drawing, Func<DrawingData, InspBalloon[]> list)
        {
            string xml = null;
            return (list(ThirdPartyStorage.ReadXMLDrawingData(drawing, ref xml)) ?? new InspBalloon[0]).Select(b => b.BalloonNum + " " + b.ItemName).ToArray();
        }

        public static void ClearSettings()
        {
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\DordaFen\\Dim IQ", false);
        }
    }
}
