/*
 * Checks zone 2 and the tuner on both layouts, and the rules for when their fields are filled or
 * blank. The first two tests pick a per-layout id array once and drive it by index through Click,
 * which clicks and asserts the resulting text with a message naming the button, the field and the
 * actual text. Image reads a button's drawable as a resource entry name, so image checks compare
 * names. The last two tests stay on the tablet and only play processor reports, checking the
 * fields after each one; TunerDetails does this for the four tuner fields.
 */
namespace Remote.Tests
{
    using System.Globalization;
    using System.Linq;
    using Android.Views;
    using Android.Widget;
    using Xunit;

    /// <summary>
    /// Zone 2 and the tuner, and the rules they rest on: fields blank while their zone is off,
    /// tuner details only while a zone that is on has the tuner selected.
    /// </summary>
    public class Zone2TunerTests
    {
        /// <summary>
        /// Turns the button's image resource id into its Drawable entry name, so both layouts'
        /// images compare as names.
        /// </summary>
        private static string Image(AppRun run, string idName)
        {
            return run.Host.Activity.Resources.GetResourceEntryName(run.Host.Find<ImageButton>(idName).ImageResource, "Drawable");
        }

        private static void Click(AppRun run, string idName, string showId, string text)
        {
            run.Run("click " + idName);
            Assert.True(run.Shows(showId, text), idName + ": " + showId + " shows \"" + run.Text(showId) + "\", not \"" + text + "\"");
        }

        [Fact]
        public void Zone2PowerInputVolumeAndTabletSliderReachTheProcessorAndShow()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A phone language that writes a decimal comma: the values sent and read keep their point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                foreach (bool tablet in new[] { false, true })
                {
                    using (AppRun run = new AppRun(tablet))
                    {
                        // power, input up, input down, volume up, volume down, input text, volume text
                        string[] id = tablet
                            ? new[] { "imgBtnZ2Power", "imgBtnZ2InputUp", "imgBtnZ2InputDown", "imgBtnZ2VolumeUp", "imgBtnZ2VolumeDown", "txtZ2Input", "txtZ2Volume" }
                            : new[] { "btn_z2_pwr", "btn_z2_input_up", "btn_z2_input_down", "btn_z2_volume_up", "btn_z2_volume_down", "txt_z2_input_state", "txt_z2_volume" };
                        run.Run(tablet ? new[] { "tab Zone 1", "click btnv2MenuZone2" } : new[] { "tab Zone 2" });
                        // Zone 2 starts off, with its power button enabled and its volume up
                        // disabled.
                        Assert.True(run.Host.Find<ImageButton>(id[0]).Enabled);
                        Assert.False(run.Host.Find<ImageButton>(id[3]).Enabled);

                        // Power on fills in the zone 2 volume, -50.0, and the Tuner input.
                        Click(run, id[0], id[6], "-50.0");
                        Assert.True(run.Shows(id[5], "Tuner"));
                        Assert.True(run.Host.WaitFor(() => Image(run, id[0]) == (tablet ? "ic_zone2_on_b" : "radioz2on")));
                        Assert.True(run.Host.WaitFor(() => run.Host.Find<ImageButton>(id[3]).Enabled));
                        Click(run, id[1], id[5], "Blu-ray");
                        Click(run, id[2], id[5], "Tuner");
                        Click(run, id[3], id[6], "-49.0");
                        Click(run, id[4], id[6], "-50.0");
                        if (tablet)
                        {
                            // A quick drag from the thumb: the release sends the last position the throttle held back.
                            SeekBar bar = run.Host.Find<SeekBar>("SliderVolume");
                            // The slider shares zone 1's mapping. -50 dB sits at (96 - 50) * 100 /
                            // 107 = 43, and 70 maps to -96 + 70 * 107 / 100 = -21.1. That is sent
                            // with its point despite de-DE, and the field shows -21.0.
                            AppRun.Touch(bar, MotionEventActions.Down, 43);
                            AppRun.Touch(bar, MotionEventActions.Move, 60);
                            AppRun.Touch(bar, MotionEventActions.Move, 70);
                            AppRun.Touch(bar, MotionEventActions.Up, 70);
                            Assert.True(run.Shows(id[6], "-21.0"));
                            Assert.Contains("value=\"-21.1\"", run.Sent("zone2_set_volume").Last());
                        }
                        // Power off blanks the volume and leaves Off recorded at the processor.
                        Click(run, id[0], id[6], string.Empty);
                        Assert.Equal("Off", run.Processor.Get("zone2_power"));
                        Assert.True(run.Host.WaitFor(() => Image(run, id[0]) == (tablet ? "ic_zone2_off" : "radioz2off")));
                    }
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TunerBandChannelSeekAndFrequencyReachTheProcessorAndShow()
        {
            foreach (bool tablet in new[] { false, true })
            {
                using (AppRun run = new AppRun(tablet))
                {
                    // band, channel up, channel down, seek up, seek down, frequency up, frequency down, channel text
                    string[] id = tablet
                        ? new[] { "zone1_pressbtnAMFM", "zone1_fbtnChannelUp", "zone1_btnChannelDown", "zone1_fbtnSeekUp", "zone1_btnSeekDown", "zone1_fbtnFrequencyUp", "zone1_btnFrequencyDown", "txt_channel_out" }
                        : new[] { "btnTunerAmFm", "btnTunerChannelUp", "btnTunerChannelDown", "btnTunerSeekUp", "btnTunerSeekDown", "btnTunerFreqUp", "btnTunerFreqDown", "txtTunerChannel" };
                    // The tuner is made the zone 1 source before the tab opens, because tuner
                    // details show only while a zone that is on has it selected.
                    run.Processor.Set("source", "Tuner");
                    run.Run(tablet ? new[] { "tab Zone 1", "click btnv2MenuTuner" } : new[] { "tab Tuner" });
                    Assert.True(run.Shows(id[7], "98.5 MHz"));

                    // The band button toggles FM 98.5 MHz to AM 1010 kHz and back. On the tablet
                    // its image follows the band; on the phone the image check is skipped.
                    Click(run, id[0], id[7], "1010 kHz");
                    Assert.True(!tablet || run.Host.WaitFor(() => Image(run, id[0]) == "zone1_screen_radio_glyph_AM"));
                    Click(run, id[0], id[7], "98.5 MHz");
                    Assert.True(!tablet || run.Host.WaitFor(() => Image(run, id[0]) == "zone1_screen_radio_glyph_FM"));
                    // Seek and channel go from 98.5 up to 101.1 MHz and back, and a frequency step
                    // moves 0.1 MHz.
                    Click(run, id[3], id[7], "101.1 MHz");
                    Click(run, id[4], id[7], "98.5 MHz");
                    Click(run, id[5], id[7], "98.6 MHz");
                    Click(run, id[6], id[7], "98.5 MHz");
                    Click(run, id[1], id[7], "101.1 MHz");
                    Click(run, id[2], id[7], "98.5 MHz");
                    // Each pair of clicks gives two messages under one command name, up and down
                    // counted together; zone1_band counts both band clicks.
                    foreach (string command in new[] { "zone1_band", "seek", "frequency", "channel" })
                    {
                        Assert.Equal(2, run.Sent(command).Count);
                    }
                }
            }
        }

        [Fact]
        public void Zone1AndZone2FieldsShowBlankWhileTheirZoneIsOff()
        {
            using (AppRun run = new AppRun(true))
            {
                // Zone 1 fields and, at the same index, what each shows while zone 1 is on.
                string[] zone1 = { "txtInfoInput", "txtInfoMode", "txtInfoVolume", "txtInfoAudioInput", "txtInfoVideoFormat", "txt_Center_Volume" };
                string[] values = { "Blu-ray", "Auto", "-40.0", "HDMI 1", "2160p24", "0.0" };
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtInfoVolume", "-40.0"));
                Assert.Equal(new[] { string.Empty, string.Empty }, new[] { run.Text("txtZ2Input"), run.Text("txtZ2Volume") });

                // A zone 2 value notified while zone 2 is off stays blank (a zone 1 change shows it arrived).
                run.Processor.Set("zone2_volume", "-30.0");
                run.Processor.Set("volume", "-20.5");
                Assert.True(run.Shows("txtInfoVolume", "-20.5"));
                Assert.Equal(string.Empty, run.Text("txtZ2Volume"));
                run.Processor.Set("zone2_power", "On");
                // The value notified while zone 2 was off is kept and shows once zone 2 is on.
                Assert.True(run.Shows("txtZ2Volume", "-30.0"));
                Assert.True(run.Shows("txtZ2Input", "Tuner"));

                // Zone 1 off blanks zone 1's fields, also for values notified while off; zone 2 keeps its own.
                run.Processor.Set("power", "Off");
                foreach (string field in zone1)
                {
                    Assert.True(run.Shows(field, string.Empty), field + " shows \"" + run.Text(field) + "\"");
                }
                // A zone 1 volume notified while zone 1 is off must stay hidden; the zone 2 change
                // after it marks that both have arrived.
                run.Processor.Set("volume", "-10.0");
                run.Processor.Set("zone2_volume", "-35.0");
                Assert.True(run.Shows("txtZ2Volume", "-35.0"));
                Assert.Equal(string.Empty, run.Text("txtInfoVolume"));

                run.Processor.Set("zone2_power", "Off");
                Assert.True(run.Shows("txtZ2Volume", string.Empty));
                Assert.True(run.Shows("txtZ2Input", string.Empty));
                // Back on, zone 1 shows its values again, with the volume notified while off,
                // -10.0, in place of -40.0.
                run.Processor.Set("power", "On");
                values[2] = "-10.0";
                for (int i = 0; i < zone1.Length; i++)
                {
                    Assert.True(run.Shows(zone1[i], values[i]), zone1[i] + " shows \"" + run.Text(zone1[i]) + "\"");
                }
            }
        }

        [Fact]
        public void TunerDetailsShowOnlyWhileAZoneThatIsOnHasTheTunerSelected()
        {
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtInfoVolume", "-40.0"));
                // zone 1 on with Blu-ray, zone 2 off with the tuner
                TunerDetails(run, false);
                // Details show while zone 1 is on with the tuner, or zone 2 is on with the tuner.
                // Each step below changes one of these four conditions and checks the result.
                run.Processor.Set("zone2_power", "On");
                TunerDetails(run, true);
                run.Processor.Set("zone2_input", "Blu-ray");
                TunerDetails(run, false);
                // Zone 1 now has the tuner while zone 2 has Blu-ray, so zone 1 alone brings the
                // details back.
                run.Processor.Set("source", "Tuner");
                TunerDetails(run, true);
                run.Processor.Set("power", "Off");
                TunerDetails(run, false);
                // Zone 1 is off, so zone 2 alone brings them back.
                run.Processor.Set("zone2_input", "Tuner");
                TunerDetails(run, true);
                run.Processor.Set("zone2_power", "Off");
                TunerDetails(run, false);
            }
        }

        /// <summary>
        /// The tablet's tuner details (and its tuner buttons' state) for station 98.5 MHz, or blank.
        /// </summary>
        private static void TunerDetails(AppRun run, bool shown)
        {
            // Field ids and, at the same index, the values they hold for the station.
            string[] id = { "txt_channel_out", "txt_signal", "txt_program", "txt_RDS" };
            string[] values = { "98.5 MHz", "Stereo", "KROK", "Classic rock all day" };
            for (int i = 0; i < id.Length; i++)
            {
                string expected = shown ? values[i] : string.Empty;
                Assert.True(run.Shows(id[i], expected), id[i] + " shows \"" + run.Text(id[i]) + "\", not \"" + expected + "\"");
            }
            // The band button is enabled exactly when the details are shown.
            Assert.True(run.Host.WaitFor(() => run.Host.Find<ImageButton>("zone1_pressbtnAMFM").Enabled == shown, 3000));
        }
    }
}
