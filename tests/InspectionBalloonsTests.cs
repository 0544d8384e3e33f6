/*
 * xUnit tests that drive InspectionBalloons directly on a freshly opened copy of the example
 * drawing. They check the balloons' numbers, positions and layer and the stored record of placed
 * and deleted balloons. They also check how the three filter options and the reset flag change
 * which items get numbered.
 */
using DimIQ.Swx;
using SolidWorks.Interop.sldworks;
using System.Linq;
using Xunit;

namespace DimIQ.Tests
{
    public class InspectionBalloonsTests
    {
        const string Layer = SwAddin.INSPLAYERNAME;

        /// <summary>
        /// Adds the layer first, as SwAddin.AddInspectionBalloons does, but skips the licence check
        /// and does not set the layer visible, so these tests need no licence.
        /// </summary>
        static int Add(SwAddin addin, DrawingDoc drawing, bool inspectionDimsOnly = false, bool omitBasic = false, bool omitRef = false, bool resetOrder = false)
        {
            InspectionBalloons.AddInspLayerIfMissing(drawing, Layer);
            return InspectionBalloons.AddInspectionBalloons(addin, drawing, Layer, inspectionDimsOnly, omitBasic, omitRef, resetOrder);
        }

        [Fact]
        public void AddsNumberedBalloonsOnEverySheetAtTheirPositions()
        {
            var addin = new SwAddin();
            DrawingDoc drawing = Drawings.Open();
            // Sheet2 is made current so the check below can show that ballooning every sheet
            // leaves the current sheet where it was.
            drawing.ActivateSheet("Sheet2");

            // The drawing yields seven items, numbered 1 to 7 in sheet, then view, then item
            // order: five in Drawing View1, one in View2 and one in View3 on Sheet2.
            Assert.Equal(7, Add(addin, drawing));

            string[] expected =
            {
                "1 Sheet1/Drawing View1 0.216 0.108 " + Layer,
                "2 Sheet1/Drawing View1 0.089 0.131 " + Layer,
                "3 Sheet1/Drawing View1 0.266 0.216 " + Layer,
                "4 Sheet1/Drawing View1 0.18 0.216 " + Layer,
                "5 Sheet1/Drawing View1 0.227 0.05 " + Layer,
                "6 Sheet1/Drawing View2 0.239 0.091 " + Layer,
                "7 Sheet2/Drawing View3 0.25 0.089 " + Layer,
            };
            Assert.Equal(expected, Drawings.Balloons(drawing));
            Assert.Equal("Sheet2", ((Sheet)drawing.GetCurrentSheet()).GetName());

            // A second add without reset finds every item already ballooned and adds 0.
            Assert.Equal(0, Add(addin, drawing));
            Assert.Equal(7, Drawings.Balloons(drawing).Length);

            // With resetOrder all seven are placed again with the same numbers and positions, and
            // the record holds seven entries, not fourteen.
            Assert.Equal(7, Add(addin, drawing, resetOrder: true));
            Assert.Equal(expected, Drawings.Balloons(drawing));
            Assert.Equal(7, Drawings.Record(drawing, d => d.InspectionDims).Length);
        }

        [Fact]
        public void OptionsLeaveOutTheirDimensions()
        {
            // Each call opens a fresh drawing so one run's balloons do not affect the next, and it
            // returns "name@view" with the number cut off.
            string[] Items(bool inspectionDimsOnly, bool omitBasic, bool omitRef)
            {
                DrawingDoc drawing = Drawings.Open();
                Add(new SwAddin(), drawing, inspectionDimsOnly, omitBasic, omitRef);
                return Drawings.Record(drawing, d => d.InspectionDims).Select(b => b.Substring(b.IndexOf(' ') + 1)).ToArray();
            }

            string[] all = Items(false, false, false);
            // With inspectionDimsOnly, five of the seven items remain, still in drawing order.
            Assert.Equal(new[] { "D1@Drawing View1", "D3@Drawing View1", "DetailItem1@Drawing View1", "D1@Drawing View2", "D1@Drawing View3" }, Items(true, false, false));
            // omitBasic drops only D3 and omitRef drops only D4, leaving the others in their
            // original order.
            Assert.Equal(all.Where(item => item != "D3@Drawing View1"), Items(false, true, false));
            Assert.Equal(all.Where(item => item != "D4@Drawing View1"), Items(false, false, true));
        }

        [Fact]
        public void RemovesAllBalloonsAndEmptiesTheRecord()
        {
            var addin = new SwAddin();
            DrawingDoc drawing = Drawings.Open();
            // BalloonsAndLayerExist needs both parts: it is false with no layer, still false with
            // the layer but no balloons, and true only after adding.
            Assert.False(InspectionBalloons.BalloonsAndLayerExist(addin, drawing, Layer));
            InspectionBalloons.AddInspLayerIfMissing(drawing, Layer);
            Assert.False(InspectionBalloons.BalloonsAndLayerExist(addin, drawing, Layer));
            Add(addin, drawing);
            Assert.True(InspectionBalloons.BalloonsAndLayerExist(addin, drawing, Layer));

            // All seven balloons go; the first view's one note that is not a balloon stays, as the
            // Single check shows.
            Assert.Equal(7, InspectionBalloons.RemoveAllBalloons(addin, drawing));

            Assert.Empty(Drawings.Balloons(drawing));
            Assert.Single(drawing.Sheets[0].Views[0].Notes);
            Assert.Empty(Drawings.Record(drawing, d => d.InspectionDims));
            Assert.False(InspectionBalloons.BalloonsAndLayerExist(addin, drawing, Layer));
        }

        [Fact]
        public void DeletedBalloonsAreNotAddedAgain()
        {
            var addin = new SwAddin();
            DrawingDoc drawing = Drawings.Open();
            Add(addin, drawing);

            // Selecting the plain note first checks that GetSelectedBalloonNum gives 0 for
            // something that is not a balloon.
            drawing.Sheets[0].Views[0].Notes[0].Annotation.Select(false);
            Assert.Equal(0, InspectionBalloons.GetSelectedBalloonNum(drawing));
            foreach (string number in new[] { "3", "5" })
            {
                drawing.Sheets[0].Views[0].Notes.First(n => n.Text == number).Annotation.Select(false);
                // No add-in is connected here, so each deletion is recorded by hand before
                // EditDelete, as SwAddin's pre-delete handler would do.
                InspectionBalloons.SetInspBalloonDeleted(addin, drawing, InspectionBalloons.GetSelectedBalloonNum(drawing));
                drawing.EditDelete();
            }
            // Balloons 3 and 5 were D4 and DetailItem1 in Drawing View1.
            Assert.Equal(new[] { "3 D4@Drawing View1", "5 DetailItem1@Drawing View1" }, Drawings.Record(drawing, d => d.DeletedInspBalloons));

            // The reset add skips the two deleted items: five balloons numbered 1 to 5 with no
            // gap, with D5 moving up to number 3.
            Assert.Equal(5, Add(addin, drawing, resetOrder: true));
            Assert.Equal(new[] { "1 D1@Drawing View1", "2 D3@Drawing View1", "3 D5@Drawing View1", "4 D1@Drawing View2", "5 D1@Drawing View3" },
                Drawings.Record(drawing, d => d.InspectionDims));
            // The deleted list survives a reset, so a second reset gives five again, and an add
            // without reset then gives 0.
            Assert.Equal(5, Add(addin, drawing, resetOrder: true));
            Assert.Equal(0, Add(addin, drawing));
        }
    }
}
