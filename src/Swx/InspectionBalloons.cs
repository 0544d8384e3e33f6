/*
 * Places numbered balloon notes beside dimensions and geometric tolerances on every sheet of a
 * drawing, and records which annotation got which number in an XML record kept with the document.
 * AddInspectionBalloons reads that record and its deleted list, walks sheets, views, dimensions
 * and then GTols, and skips any item already recorded or marked deleted. It places balloons
 * through AddInspBalloon and writes the combined record through StoreInspectionDims.
 * RemoveAllBalloons deletes every note carrying the marker tag, and SetInspBalloonDeleted adds
 * entries to the deleted list so later runs skip them. Both writers wait on the add-in's
 * ReadingSheetData and CheckingSheetOrder flags and hold ReadingSheetData while writing.
 */
using DimIQ.SwxMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DimIQ.Swx
{
    internal static class InspectionBalloons
    {
        /// <summary>
        /// Returns without change when there is no layer manager or the layer already exists, so
        /// repeated calls add the layer at most once.
        /// </summary>
        public static void AddInspLayerIfMissing(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string layerName)
        {
            SolidWorks.Interop.sldworks.LayerMgr swLayerMgr = swDwg.GetLayerManager();
            if (swLayerMgr == null) { return; }
            if (swLayerMgr.GetLayer(layerName) != null) { return; }
            swLayerMgr.AddLayer(layerName, "Dim IQ Inspection Balloons", 255, 7, 1);
        }


        /// <summary>
        /// Adds balloons and returns number of insp balloons added
        /// </summary>
        public static int AddInspectionBalloons(SwAddin swAddin, SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string layerName, bool inspectionDimsOnly, bool omitBasic, bool omitRef, bool resetOrder)
        {
            // This holds only this run's additions. They are appended to the record at the end.
            List<InspBalloon> newDimList = new List<InspBalloon>();

            // The add-in's cached drawing data is passed by ref so the read can refresh it; the
            // same cache is handed to every later read and write in this class.
            DrawingData drawingdata = ThirdPartyStorage.ReadXMLDrawingData(swDwg, ref swAddin._xmlDrawingData);
            List<InspBalloon> inspectionDimList = new List<InspBalloon>();
            // A record with no stored array becomes an empty list, so the lookups below and
            // GetNextBalloonNum work on first use.
            if (drawingdata.InspectionDims != null)
                inspectionDimList = drawingdata.InspectionDims.ToList();

            // Entries here were balloons removed by the user; an item matching one is never
            // ballooned again, even after a reset.
            List<InspBalloon> balloonDeletedList = new List<InspBalloon>();
            if (drawingdata.DeletedInspBalloons != null)
                balloonDeletedList = drawingdata.DeletedInspBalloons.ToList();


            // Numbering continues after the highest stored number, e.g. stored items "1", "2" and
            // "5" give 6, so gaps left by deletions are not refilled.
            int balloonNum = GetNextBalloonNum(inspectionDimList);
            // Removal keeps the stored record (preserveDimIds is true) and the deleted list still
            // applies. Clearing the local list makes every other item count as new, numbered from
            // 1, and the stored record is replaced by this run's entries.
            if (resetOrder == true)
            {
                balloonNum = 1;
                RemoveAllBalloons(swAddin, swDwg, true);
                inspectionDimList = new List<InspBalloon>();
            }

                //Save current sheet name state
            SolidWorks.Interop.sldworks.DrawingDoc swDrawing = (SolidWorks.Interop.sldworks.DrawingDoc)swDwg;
            // Each sheet is activated in turn below, so the starting sheet's name is kept to
            // restore it afterwards.
            string CurrentSheetName = ((SolidWorks.Interop.sldworks.Sheet)swDrawing.GetCurrentSheet()).GetName();
            string[] sheetNames = (string[])swDrawing.GetSheetNames();


            // Kept so the return value can report how many numbers this run used.
            int startingBalloonNum = balloonNum;

            // Only the first sheet, and only when it is already current, skips activation; the
            // else branch clears the flag so it applies once. With sheets A, B, C and A current,
            // only B and C are activated; with B current, A and B are both activated.
            Boolean skipActivatingBackInitialSheet = false;
            int sheetCount = 1;
            foreach (string sheetName in sheetNames)
            {
                if (sheetCount == 1 && CurrentSheetName == sheetName)
                {
                    skipActivatingBackInitialSheet = true;
                }
                if (skipActivatingBackInitialSheet == false)
                {
                    swDrawing.ActivateSheet(sheetName);
                }
                else
                {
                    skipActivatingBackInitialSheet = false;
                }

                SolidWorks.Interop.sldworks.View swView;

                // In the SolidWorks API the first view of a drawing is the sheet itself, so
                // annotations placed directly on the sheet are handled before those of the drawing
                // views.
                swView = (SolidWorks.Interop.sldworks.View)swDrawing.GetFirstView();

                while (!(swView is null))
                {
                    swDwg.SelectByName(0, swView.Name);

                    // The view position is the reference point: items to its right get balloons
                    // pushed further right, items to its left get balloons pushed left.
                    double[] viewPos = (double[])swView.Position;

                    SolidWorks.Interop.sldworks.DisplayDimension swDispDim = (SolidWorks.Interop.sldworks.DisplayDimension)swView.GetFirstDisplayDimension();

                    while (!(swDispDim is null))
                    {
                        SolidWorks.Interop.sldworks.Dimension swDim = (SolidWorks.Interop.sldworks.Dimension)swDispDim.GetDimension();

                        if (swDim != null)
                        {
                            // Dimensions whose value is exactly zero are never ballooned.
                            if (swDim.Value != 0)
                            {

                                SolidWorks.Interop.sldworks.Annotation swAnn = (SolidWorks.Interop.sldworks.Annotation)swDispDim.GetAnnotation();

                                SolidWorks.Interop.sldworks.DisplayData swDispData = (SolidWorks.Interop.sldworks.DisplayData)swDispDim.GetDisplayData();

                                // Only the first text position is used to size the offset from the
                                // annotation.
                                double[] textPos = (double[])swDispData.GetTextPositionAtIndex(0);

                                // The result is the balloon's sheet position, taken from the
                                // annotation position, its text position, the view position and
                                // the dimension's direction and type.
                                double[] dimPos = GetInspBalloonPosition((double[])swAnn.GetPosition(), textPos, viewPos, swDim, (SolidWorks.Interop.swconst.swDimensionType_e)swDispDim.Type2);


                                // Items are matched by annotation name, sheet name and view name
                                // together, so renaming a sheet or view makes its items count as
                                // new.
                                InspBalloon existingBalloon = inspectionDimList.FirstOrDefault(x => x.ItemName == swAnn.GetName() && x.SheetName == sheetName && x.ViewName == swView.Name);
                                InspBalloon deletedBalloon = balloonDeletedList.FirstOrDefault(x => x.ItemName == swAnn.GetName() && x.SheetName == sheetName && x.ViewName == swView.Name);

                                // Any one of the three options is enough to skip a dimension;
                                // these filters apply to dimensions only, not to GTols.
                                bool omit = false;
                                //Handle checkbox options for adding balloon
                                if (inspectionDimsOnly==true && swDispDim.Inspection==false)
                                    omit = true;
                                if (omitBasic==true && swDim.GetToleranceType()==(int)SolidWorks.Interop.swconst.swTolType_e.swTolBASIC)
                                    omit = true;
                                if (omitRef==true &&  swDispDim.ShowParenthesis==true)
                                    omit = true;

                                if (existingBalloon == null && deletedBalloon == null && omit == false)
                                {
                                    // The balloon's text is its number, which is how
                                    // GetSelectedBalloonNum and GetNextBalloonNum read it back
                                    // later.
                                    AddInspBalloon(swDwg, dimPos, balloonNum.ToString(), layerName);
                                    newDimList.Add(new InspBalloon
                                    {
                                        BalloonNum = balloonNum,
                                        Item = balloonNum.ToString(),
                                        ItemName = swAnn.GetName(),
                                        SheetName = sheetName,
                                        ViewName = swView.Name
                                    });
                                    // The number rises only when a balloon is placed, so numbers
                                    // run without gaps in traversal order: sheet order, then view
                                    // order, dimensions before GTols within each view.
                                    balloonNum += 1;
                                }

                            }
                        }

                        swDispDim = (SolidWorks.Interop.sldworks.DisplayDimension)swDispDim.GetNext();
                    }


                    //Add GTols to drawing
                    if (swView.GetGTols() is object[] gTolList)
                    {
                        foreach (SolidWorks.Interop.sldworks.Gtol swGTol in gTolList)
                        {
                            SolidWorks.Interop.sldworks.Annotation gTolAnn = (SolidWorks.Interop.sldworks.Annotation)swGTol.GetAnnotation();
                            // GTols use the overload that estimates the frame's width instead of
                            // reading a text position.
                            double[] gTolPos = GetInspBalloonPosition((double[])gTolAnn.GetPosition(), swGTol, viewPos);
                            
                            InspBalloon existingGtolBalloon = inspectionDimList.FirstOrDefault(x => x.ItemName == gTolAnn.GetName() && x.SheetName == sheetName && x.ViewName == swView.Name);
                            InspBalloon deletedGtolBalloon = balloonDeletedList.FirstOrDefault(x => x.ItemName == gTolAnn.GetName() && x.SheetName == sheetName && x.ViewName == swView.Name);

                            // GTols are filtered only by the existing and deleted lists; none of
                            // the dimension options apply.
                            if (existingGtolBalloon == null && deletedGtolBalloon == null)
                            {
                                AddInspBalloon(swDwg, gTolPos, balloonNum.ToString(), layerName);
                                newDimList.Add(new InspBalloon
                                {
                                    BalloonNum = balloonNum,
                                    Item = balloonNum.ToString(),
                                    ItemName = gTolAnn.GetName(),
                                    SheetName = sheetName,
                                    ViewName = swView.Name
                                });
                                balloonNum += 1;
                            }
                        }
                    }

                    swView = (SolidWorks.Interop.sldworks.View)swView.GetNextView();
                }
                sheetCount += 1;
            }

            //Activate back to ORIGINAL starting view
            if (((SolidWorks.Interop.sldworks.Sheet)swDrawing.GetCurrentSheet()).GetName() != CurrentSheetName)
            {
                swDrawing.ActivateSheet(CurrentSheetName);
            }

            // A reset stores even when nothing was added, as its balloons were all removed. The
            // deleted list read above is stored back, so deletions are remembered.
            if (newDimList.Count > 0 || resetOrder == true)
            {
                // Stored entries come first and new ones follow; after a reset the stored part is
                // empty, so only this run's entries are written.
                StoreInspectionDims(swAddin, swDwg, inspectionDimList.Concat(newDimList).ToList(), balloonDeletedList);
            }

            // Equals the number of entries added to newDimList, since each one raised balloonNum
            // by one.
            return balloonNum - startingBalloonNum;
        }

        /// <summary>
        /// True only when the layer exists and the stored record lists at least one balloon; the
        /// balloon notes themselves are not looked for in the drawing.
        /// </summary>
        public static bool BalloonsAndLayerExist(SwAddin swAddin, SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string layerName)
        {
            SolidWorks.Interop.sldworks.LayerMgr swLayerMgr = swDwg.GetLayerManager();
            if (swLayerMgr == null) { return false; }
            if (swLayerMgr.GetLayer(layerName) == null) { return false; }


            DrawingData drawingdata = ThirdPartyStorage.ReadXMLDrawingData(swDwg, ref swAddin._xmlDrawingData);
            List<InspBalloon> inspectionDimList = new List<InspBalloon>();
            if (drawingdata.InspectionDims != null)
                inspectionDimList = drawingdata.InspectionDims.ToList();

            if (inspectionDimList.Count() == 0) { return false; }


            return true;

        }



        /// <summary>
        /// Parses each stored Item with Convert.ToInt16 and returns the maximum plus one, or 1 for
        /// an empty list; a non-numeric Item throws FormatException and one above 32767 throws
        /// OverflowException.
        /// </summary>
        private static int GetNextBalloonNum(List<InspBalloon> existingInspectionDimList)
        {
            int iInspection = 1;

            if (existingInspectionDimList.Count > 0)
            {
                iInspection = existingInspectionDimList.Max(x => Convert.ToInt16(x.Item)) + 1;
            }

            return iInspection;
        }

        /// <summary>
        /// Moves the balloon away from the annotation by the distance between the annotation
        /// position and its text, plus a 0.006 gap. For example, with IsVertical false, annotation
        /// (0.10, 0.05), text (0.12, 0.06) and view x of 0.08, the offsets are 0.02 and 0.01,
        /// giving (0.126, 0.066).
        /// </summary>
        static double[] GetInspBalloonPosition(double[] dimPos, double[] textPos, double[] viewPos, SolidWorks.Interop.sldworks.Dimension swDim, SolidWorks.Interop.swconst.swDimensionType_e dimType)
        {
            var balloonPos = new double[2];

            double textPosOffsetX = Math.Abs(dimPos[0] - textPos[0]);
            double textPosOffsetY = Math.Abs(dimPos[1] - textPos[1]);
            double offsetGap = 0.006;

            // Ordinate dimensions under this test keep their x and move up or down away from the
            // view position; every other case moves sideways away from the view and always upward.
            if (IsVertical(swDim) == true)
            {
                if (dimType == SolidWorks.Interop.swconst.swDimensionType_e.swOrdinateDimension ||
                    dimType == SolidWorks.Interop.swconst.swDimensionType_e.swHorOrdinateDimension)
                {
                    balloonPos[0] = dimPos[0];

                    if (dimPos[1] > viewPos[1])
                    {
                        balloonPos[1] = dimPos[1] + textPosOffsetY + offsetGap;
                    }
                    else
                    {
                        balloonPos[1] = dimPos[1] - textPosOffsetY - offsetGap;
                    }
                }
                else
                {
                    if (dimPos[0] > viewPos[0])
                    {
                        balloonPos[0] = dimPos[0] + textPosOffsetX + offsetGap;
                    }
                    else
                    {
                        balloonPos[0] = dimPos[0] - textPosOffsetX - offsetGap;
                    }

                    balloonPos[1] = dimPos[1] + textPosOffsetY + offsetGap;
                }
            }
            else
            {
                if (dimPos[0] > viewPos[0])
                {
                    balloonPos[0] = dimPos[0] + textPosOffsetX + offsetGap;
                }
                else
                {
                    balloonPos[0] = dimPos[0] - textPosOffsetX - offsetGap;
                }

                balloonPos[1] = dimPos[1] + textPosOffsetY + offsetGap;
            }
            return balloonPos;
        }

        /// <summary>
        /// Returns false for a null dimension or a null direction.
        /// </summary>
        static bool IsVertical(SolidWorks.Interop.sldworks.Dimension swDim)
        {
            if (swDim == null)
                return false;

            SolidWorks.Interop.sldworks.MathVector swDirection = swDim.DimensionLineDirection;

            if (swDirection == null)
                return false;

            double[] dir = (double[])swDirection.ArrayData;

            // True when the x component of the dimension line direction rounds to ±1. Default
            // rounding is to even, so 0.6 and -0.8 give true while exactly 0.5 rounds to 0 and
            // gives false.
            return Math.Abs(Math.Round(dir[0], 0)) == 1;
        }

        /// <summary>
        /// Estimates the frame's width as 0.006 per non-empty value plus 0.010 per non-empty
        /// symbol, both read from frame 1 only. For example, two values and one symbol give 0.022;
        /// with the 0.005 gap the balloon sits 0.027 beside the annotation, at the same height.
        /// </summary>
        static double[] GetInspBalloonPosition(double[] gTolPos, SolidWorks.Interop.sldworks.Gtol gTolDim, double[] viewPos)
        {
            var balloonPos = new double[2];
            double offsetGap = 0.005;

            object[] frameValues = (object[])gTolDim.GetFrameValues(1);
            int valueCount = frameValues.Count(s => !string.IsNullOrEmpty(s.ToString()));
            object[] frameSymbols = (object[])gTolDim.GetFrameSymbols3(1);
            int fcfSymbolCount = frameSymbols.Count(s => !string.IsNullOrEmpty(s.ToString()));

            double textPosOffsetX = valueCount * 0.006 + fcfSymbolCount * 0.010;

            // As with dimensions, the side is chosen by comparing the annotation's x with the view
            // position.
            if (gTolPos[0] > viewPos[0])
            {
                balloonPos[0] = gTolPos[0] + textPosOffsetX + offsetGap;
            }
            else
            {
                balloonPos[0] = gTolPos[0] - textPosOffsetX - offsetGap;
            }

            balloonPos[1] = gTolPos[1];

            return balloonPos;
        }

        /// <summary>
        /// Creates the note, turns it into a balloon, tags it, moves it to the computed position
        /// and puts it on the given layer; if no note is returned, none of these steps run.
        /// </summary>
        static void AddInspBalloon(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, double[] balloonPos, string text, string layerName)
        {
            SolidWorks.Interop.sldworks.Note swNote = (SolidWorks.Interop.sldworks.Note)swDwg.InsertNote(text);

            if (swNote == null) { return; }

            // The style and size arguments are passed as they stand.
            swNote.SetBalloon(1, 2);

            // This tag is how balloons are recognised later. RemoveAllBalloons needs an exact
            // match, while GetSelectedBalloonNum accepts any tag containing it.
            swNote.TagName = "DimIQ";

            SolidWorks.Interop.sldworks.Annotation swAnn = (SolidWorks.Interop.sldworks.Annotation)swNote.GetAnnotation();

            // The note is moved after insertion, so the computed position, not the insertion
            // point, decides where the balloon sits.
            swAnn.SetPosition2(balloonPos[0], balloonPos[1], 0);

            swAnn.Layer = layerName;
        }


        /// <summary>
        /// Walks the selection from index 1, skipping entries that cannot be fetched or are not
        /// notes. It returns the text of the first note whose tag contains the marker, parsed with
        /// Convert.ToInt16. Returns 0 when none match; non-numeric text in a tagged note throws.
        /// </summary>
        public static int GetSelectedBalloonNum(SolidWorks.Interop.sldworks.ModelDoc2 swDwg)
        {
            SolidWorks.Interop.sldworks.SelectionMgr swSelMgr = swDwg.SelectionManager;

            int selCnt = swSelMgr.GetSelectedObjectCount();

            for (int i = 1; i <= selCnt; i++)
            {
                object swObject = null;

                try
                {
                    swObject = swSelMgr.GetSelectedObject6(i, -1);
                }
                catch
                {
                    // skip
                }

                if (swObject == null)
                    continue;

                SolidWorks.Interop.sldworks.Note swNote = null;

                try
                {
                    swNote = (SolidWorks.Interop.sldworks.Note)swObject;
                }
                catch
                {
                    // skip
                }

                if (swNote == null)
                    continue;

                if (swNote.TagName.Contains("DimIQ") == true)
                {
                    return Convert.ToInt16(swNote.GetText());
                }
            }


            return 0;
        }

        /// <summary>
        /// Walks sheets the same way as AddInspectionBalloons and deletes every note in every view
        /// whose tag equals the marker exactly, returning how many were deleted. Unless
        /// preserveDimIds is true, the stored record is then cleared, deleted list included.
        /// </summary>
        public static int RemoveAllBalloons(SwAddin swAddin, SolidWorks.Interop.sldworks.ModelDoc2 swDwg, bool preserveDimIds = false)
        {
            SolidWorks.Interop.sldworks.Note swNote = null;
            SolidWorks.Interop.sldworks.Note swNoteTemp = null;

            int iDeleted = 0;

            //Save current sheet name state
            SolidWorks.Interop.sldworks.DrawingDoc swDrawing = (SolidWorks.Interop.sldworks.DrawingDoc)swDwg;
            string CurrentSheetName = ((SolidWorks.Interop.sldworks.Sheet)swDrawing.GetCurrentSheet()).GetName();
            string[] sheetNames = (string[])swDrawing.GetSheetNames();



            Boolean skipActivatingBackInitialSheet = false;
            int sheetCount = 1;
            foreach (string sheetName in sheetNames)
            {

                if (sheetCount == 1 && CurrentSheetName == sheetName)
                {
                    skipActivatingBackInitialSheet = true;
                }
                if (skipActivatingBackInitialSheet == false)
                {
                    swDrawing.ActivateSheet(sheetName);
                }
                else
                {
                    skipActivatingBackInitialSheet = false;
                }

                

                // An exception stops the rest of the current sheet only; the loop moves on to the
                // next sheet and the count keeps the deletions made so far.
                try
                {
                    SolidWorks.Interop.sldworks.View swView;

                    swView = (SolidWorks.Interop.sldworks.View)swDrawing.GetFirstView();

                    if (!(swView is null))
                    {

                        do
                        {
                            swNote = (SolidWorks.Interop.sldworks.Note)swView.GetFirstNote();

                            if (!(swNote is null))
                            {


                                do
                                {
                                    // Cleared on each pass so that a note left in place advances
                                    // through its own GetNext.
                                    swNoteTemp = null;

                                    SolidWorks.Interop.sldworks.Annotation swAnn = (SolidWorks.Interop.sldworks.Annotation)swNote.GetAnnotation();

                                    if (swNote.TagName == "DimIQ")
                                    {
                                        // Selecting without appending makes the note the only
                                        // selection, so EditDelete removes just this note.
                                        swAnn.Select(false);
                                        // The next note is fetched before deletion, since the
                                        // deleted note can no longer be asked for it. For notes N1
                                        // (tagged) and N2 (untagged), N1 is deleted and N2 is
                                        // taken from the saved link; N2 then advances to null and
                                        // the loop ends.
                                        swNoteTemp = (SolidWorks.Interop.sldworks.Note)swNote.GetNext();
                                        swNote = null;
                                        swDwg.EditDelete();

                                        iDeleted += 1;
                                    }



                                    if (swNoteTemp == null)
                                    {
                                        if (swNote != null)
                                        {
                                            swNote = (SolidWorks.Interop.sldworks.Note)swNote.GetNext();
                                        }
                                    }
                                    else
                                    {
                                        swNote = swNoteTemp;
                                    }
                                }
                                while (!(swNote is null));
                            }
                            swView = (SolidWorks.Interop.sldworks.View)swView.GetNextView();
                        }
                        while (!(swView is null));
                    }
                }
                catch (System.Exception)
                {
                }

                sheetCount += 1;
            }


            //Activate back to ORIGINAL starting view
            if (((SolidWorks.Interop.sldworks.Sheet)swDrawing.GetCurrentSheet()).GetName() != CurrentSheetName)
            {
                swDrawing.ActivateSheet(CurrentSheetName);
            }

            if (preserveDimIds == false)
            {
                // Passing null for both lists writes empty arrays, so later runs number from 1 and
                // no longer skip deleted items.
                StoreInspectionDims(swAddin, swDwg, null, null);
            }

            return iDeleted;
        }


        /// <summary>
        /// Adds every stored entry with the given number to the deleted list and writes the record
        /// back; the entries stay in the stored list too, and calling twice adds them twice. Errors
        /// are swallowed, and the busy flag is cleared in finally.
        /// </summary>
        public static void SetInspBalloonDeleted(SwAddin swAddin, SolidWorks.Interop.sldworks.ModelDoc2 swDwg, int deletedBalloonNum)
        {
            //Avoid race condition when accessing xml blob (overwrites deleted balloons otherwise)
            do { Application.DoEvents(); } while (swAddin.ReadingSheetData == true || swAddin.CheckingSheetOrder == true);
            // The wait loop pumps messages until neither flag is set, then this flag is raised so
            // other readers wait in turn.
            swAddin.ReadingSheetData = true;
            try
            {
                DrawingData drawingdata = ThirdPartyStorage.ReadXMLDrawingData(swDwg, ref swAddin._xmlDrawingData);

                List<InspBalloon> inspectionDimList = drawingdata.InspectionDims?.ToList() ?? new List<InspBalloon>();

                List<InspBalloon> deletedBalloonList = drawingdata.DeletedInspBalloons?.ToList() ?? new List<InspBalloon>();

                foreach (InspBalloon balloon in inspectionDimList)
                {
                    // Every stored entry with this number is matched, and duplicates are kept. These
                    // entries are added to the deleted list.
                    if (balloon.BalloonNum == deletedBalloonNum)
                    {
                        deletedBalloonList.Add(balloon);
                    }
                }

                drawingdata.DeletedInspBalloons = deletedBalloonList.ToArray();

                string xml = XmlData.SerializeXMLDrawingData(drawingdata);

                ThirdPartyStorage.WriteDataToDictionary(swDwg, xml, ref swAddin._xmlDrawingData);
            }
            catch (System.Exception)
            {

            }
            finally
            {
                swAddin.ReadingSheetData = false;
            }
        }

        /// <summary>
        /// Writes the given lists as the stored record under the same busy-flag wait as
        /// SetInspBalloonDeleted; errors are swallowed and the flag is always cleared.
        /// </summary>
        static private void StoreInspectionDims(SwAddin swAddin, SolidWorks.Interop.sldworks.ModelDoc2 swDwg, List<InspBalloon> inspectionDimList, List<InspBalloon> deletedBalloonList)
        {
            //Avoid race condition when accessing xml blob (overwrites deleted balloons otherwise)
            do { Application.DoEvents(); } while (swAddin.ReadingSheetData == true || swAddin.CheckingSheetOrder == true);
            swAddin.ReadingSheetData = true;
            try
            {
                // Both lists are written whole, so nothing of the stored record needs reading.
                DrawingData drawingdata = new DrawingData();

                if (inspectionDimList != null)
                {
                    // The list is the whole record and replaces the stored one. A null list instead
                    // clears the stored balloons.
                    drawingdata.InspectionDims = inspectionDimList.ToArray();
                }
                else
                {
                    drawingdata.InspectionDims = new InspBalloon[0];
                }

                // A null deleted list is written as empty, which is how RemoveAllBalloons forgets
                // earlier deletions.
                drawingdata.DeletedInspBalloons = deletedBalloonList?.ToArray() ?? new InspBalloon[0];

                string xml = XmlData.SerializeXMLDrawingData(drawingdata);

                ThirdPartyStorage.WriteDataToDictionary(swDwg, xml, ref swAddin._xmlDrawingData);
            }
            catch (System.Exception)
            {

            }
            finally
            {
                swAddin.ReadingSheetData = false;
            }
        }



        /// <summary>
        /// Returns quietly when the document, layer manager or layer is missing; otherwise the
        /// layer is made visible whatever its current state.
        /// </summary>
        public static void SetLayerVisible(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string layerName)
        {
            if (swDwg == null) return;

            var layerMgr = swDwg.GetLayerManager();
            if (layerMgr == null) return;

            var layer = layerMgr.GetLayer(layerName);
            if (layer == null) return;

            layer.Visible = true;
        }


        /// <summary>
        /// Flips the layer's visibility, so two calls restore the original state; missing pieces
        /// make it return quietly.
        /// </summary>
        public static void ToggleLayerVisibility(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string layerName)
        {
            if (swDwg == null) return;

            var layerMgr = swDwg.GetLayerManager();
            if (layerMgr == null) return;

            var layer = layerMgr.GetLayer(layerName);
            if (layer == null) return;

            bool visible = layer.Visible;
            layer.Visible = !visible;
        }

    }
}
