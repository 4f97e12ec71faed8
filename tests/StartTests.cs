// The app's UDP ports are fixed, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Remote.Tests
{
    using System.Linq;
    using Android.Views;
    using Android.Widget;
    using Launcher;
    using Xunit;

    /// <summary>
    /// The app starts on the Main tab, and every tab opens with its panels.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The phone builds five tabs in a fixed order and selects Main first; each tab is then
        /// opened and checked for the views it must hold.
        /// </summary>
        [Fact]
        public void PhoneStartsOnMainAndEveryTabOpensWithItsPanels()
        {
            using (Host host = new Host(false))
            {
                Assert.Equal(new[] { "Main", "Zone 1", "Settings", "Zone 2", "Tuner" }, host.Activity.ActionBar.Tabs.Select(t => t.Text));
                Assert.Equal("Main", host.Activity.ActionBar.SelectedTab.Text);
                Assert.NotNull(host.Find<Spinner>("devicePicker"));
                // The version text is matched whole, so a change to either of its two lines fails
                // here.
                Assert.Equal("XMC Remote Version 1.0\nCopyright 2016 Contoso Devices Ltd and Prirovo Audio Corporation", host.Find<TextView>("version_text").Text);
                Assert.NotNull(host.Find<Button>("buttonRefresh"));

                host.Run("tab Zone 1");
                Assert.NotNull(host.Find<TextView>("txtVolume"));
                Assert.NotNull(host.Find<ImageButton>("btnInput7"));
                Assert.NotNull(host.Find<ImageButton>("btnPowerOn"));
                Assert.NotNull(host.Find<ImageButton>("btnMute"));
                Assert.NotNull(host.Find<ImageButton>("btnMenuEnter"));
                host.Run("tab Settings");
                // Opening Settings removes Zone 1's views, so the power button found a moment ago
                // is gone.
                Assert.Null(host.Find<ImageButton>("btnPowerOn"));
                Assert.NotNull(host.Find<TextView>("txtCenterTrim"));
                Assert.NotNull(host.Find<TextView>("txt_mode"));
                Assert.NotNull(host.Find<TextView>("txtDim"));
                Assert.NotNull(host.Find<TextView>("txtLoudness"));
                Assert.NotNull(host.Find<TextView>("txtPreset"));
                host.Run("tab Zone 2");
                Assert.NotNull(host.Find<TextView>("txt_z2_volume"));
                host.Run("tab Tuner");
                Assert.NotNull(host.Find<TextView>("txtTunerRDS"));
                host.Run("tab Main");
                Assert.NotNull(host.Find<Spinner>("devicePicker"));
            }
        }

        [Fact]
        public void TabletHasMainAndOneZone1ScreenWithEveryPanel()
        {
            using (Host host = new Host(true))
            {
                // The tablet has only Main and Zone 1; every other panel lives inside Zone 1.
                Assert.Equal(new[] { "Main", "Zone 1" }, host.Activity.ActionBar.Tabs.Select(t => t.Text));
                Assert.Contains("XMC Remote Version 1.0", host.Find<TextView>("version_text").Text);

                host.Run("tab Zone 1");
                // show returns the screen as text, which the loop searches by view name.
                string screen = host.Run("show");
                foreach (string view in new[] { "btnInput8", "Volume_Slider", "btnv2MenuTuner", "sliderVolume_Back", "btn_mode_dts",
                    "btnDirac", "txtInfoVideoSpace", "txt_RDS", "SliderVolume", "zone1_pressbtnAMFM", "rethinkFragment" })
                {
                    // Double spaces are removed first. A name then has to start a line and be
                    // followed by a space, so a name that only prefixes a longer one, or that sits
                    // later on a line, does not match.
                    Assert.Contains("\n" + view + " ", "\n" + screen.Replace("  ", string.Empty));
                }
                // The Inputs panel shows first; the others wait for their menu button.
                Assert.Equal(ViewStates.Visible, host.Find<TextView>("btnInput8").Parent.Visibility);
                // btnDirac's parent is the presets panel, hidden until its menu button is clicked.
                Assert.Equal(ViewStates.Invisible, host.Find<TextView>("btnDirac").Parent.Visibility);
            }
        }
    }
}
