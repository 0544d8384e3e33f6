/*
 * Runs the add-in against an opened drawing after logging a trial activation for a fresh e-mail,
 * and expects no active license. It checks that the add-in's balloon command draws nothing, then
 * adds balloons through InspectionBalloons directly. Deleting one balloon records it, a second add
 * with the last flag set returns 6, then hiding and removing all balloons disables the commands.
 */
using DimIQ.AppSettingsDB;
using DimIQ.Swx;
using SolidWorks.Interop.sldworks;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DimIQ.Tests
{
    public class SwAddinTests
    {
        [Fact]
        public async Task StartRefusesBalloonsWithoutLicenceAndRunsTheBalloonCommands()
        {
            Drawings.ClearSettings();
            string email = Guid.NewGuid() + "@example.com";
            AppSettings.SetRegValue("UserEmail", email, false);
            await CloudAppSettings.LogTrialActivationAsync("Dim IQ", email);
            var swApp = new SldWorks();
            DrawingDoc drawing = Drawings.Open(swApp);
            var addin = new SwAddin();

            Assert.True(addin.ConnectToSW(swApp, 0));

            Assert.False(addin.DimIqLicenseInfo.ActivePurch || addin.DimIqLicenseInfo.ActiveTrial);
            // Without an active license the add-in's command returns 0 and leaves the drawing
            // empty.
            Assert.Equal(0, addin.AddInspectionBalloons(false, false, false, false));
            Assert.Empty(Drawings.Balloons(drawing));
            Assert.Equal(0, addin.EnableBalloonCommands());

            // The layer is created first, and InspectionBalloons is called directly, not through
            // the add-in command.
            InspectionBalloons.AddInspLayerIfMissing(drawing, SwAddin.INSPLAYERNAME);
            InspectionBalloons.AddInspectionBalloons(addin, drawing, SwAddin.INSPLAYERNAME, false, false, false, false);
            Assert.Equal(1, addin.EnableBalloonCommands());

            drawing.Sheets[0].Views[0].Notes.First(n => n.Text == "2").Annotation.Select(false);
            drawing.EditDelete();
            // A deleted balloon is recorded as its note text followed by its dimension name.
            Assert.Equal(new[] { "2 D3@Drawing View1" }, Drawings.Record(drawing, d => d.DeletedInspBalloons));
            Assert.Equal(6, InspectionBalloons.AddInspectionBalloons(addin, drawing, SwAddin.INSPLAYERNAME, false, false, false, true));
            Assert.Equal(new[] { "2 D3@Drawing View1" }, Drawings.Record(drawing, d => d.DeletedInspBalloons));

            addin.ToggleInspectionBalloons();
            Assert.False(drawing.Layers.Single().Visible);
            // Removal returns the count of balloons removed, after which the commands report 0
            // again.
            Assert.Equal(6, addin.RemoveInspectionBalloons());
            Assert.Equal(0, addin.EnableBalloonCommands());
            Assert.True(addin.DisconnectFromSW());
        }
    }
}
