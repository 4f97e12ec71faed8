/*
 * Drives the app through AppRun for the settings panels: trims, surround modes, dim and loudness,
 * and speaker presets. The first AppRun argument picks the phone layout (false) or the tablet
 * layout (true), as the tabs each run opens show. Each test opens a tab with a Run command, then
 * clicks or drags controls. It checks the text a field shows, the colour a button takes, and the
 * messages run.Sent records under a command name. run.Processor.Set plays a change the processor
 * reports on its own, so the tests also check that the screen follows values it did not send.
 * Flick feeds a scripted drag to the tablet trim sliders.
 */
namespace Remote.Tests
{
    using System.Globalization;
    using System.Linq;
    using Android.Views;
    using Android.Widget;
    using Remote_Droid;
    using Xunit;

    /// <summary>
    /// Trims, modes, dim and loudness, speaker presets.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// The ten direct mode buttons of the tablet's Mode panel, checked together for visibility;
        /// a button left out here goes unchecked.
        /// </summary>
        static readonly string[] s_directModes = { "btn_mode_auto", "btn_mode_stereo", "btn_mode_all_stereo", "btn_mode_surround",
            "btn_mode_direct", "btn_mode_dolby", "btn_mode_dts", "btn_mode_ref_stereo", "btn_mode_movie", "btn_mode_music" };

        /// <summary>
        /// A quick drag from the thumb: a down, a move halfway, a move to the end and the lift,
        /// all within one throttle period, so only the release can send the end value.
        /// </summary>
        static void Flick(SeekBar bar, int from, int to)
        {
            MotionEventActions[] actions = { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Move, MotionEventActions.Up };
            // Progress for each phase; for 50 to 75 this gives 50, 62 (the integer division of 125
            // by 2), 75, 75. The Up repeats the end value so the release reports where the thumb
            // stopped.
            int[] progress = { from, (from + to) / 2, to, to };
            for (int i = 0; i < actions.Length; i++)
            {
                AppRun.Touch(bar, actions[i], progress[i]);
            }
        }

        [Fact]
        public void PhoneTrimButtonsStepEachChannelAndShowItsValue()
        {
            // A phone run, because only the phone has a Settings tab; the tablet opens these
            // panels from Zone 1.
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Settings");
                // Trims start at 0.0 and each click moves one channel by 0.5 dB, so two Surround
                // up clicks reach 1.0.
                Assert.True(run.Shows("txtCenterTrim", "0.0"));
                run.Run("click btnCenterUp", "click btnSubwooferDn", "click btnSurroundUp", "click btnSurroundUp", "click btnBacksDn");
                Assert.True(run.Shows("txtCenterTrim", "0.5"));
                Assert.True(run.Shows("txtSubwooferTrim", "-0.5"));
                Assert.True(run.Shows("txtSurroundTrim", "1.0"));
                Assert.True(run.Shows("txtBacksTrim", "-0.5"));
                // The back trim at -0.5 dB goes out as value -1, in half-decibel steps. Single
                // also proves that one click sent one back message.
                Assert.Contains("value=\"-1\"", run.Sent("back").Single());
            }
        }

        /// <summary>
        /// Tablet trims: control version 1 maps the sliders onto -12..12 dB, 2.0 onto -24..24
        /// half steps (twice the level); "None" parks a channel's slider at the middle, disabled.
        /// </summary>
        [Theory]
        [InlineData("1.0", "1.0", 54, "6")]
        [InlineData("2.0", "0.5", 52, "12")]
        public void TabletTrimSlidersMapByControlVersionAndNoneParksThem(string version, string step, int stepProgress, string sent)
        {
            // The culture is saved so the finally block restores it for later tests; tests run one
            // at a time, so no other test sees the change meanwhile.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A phone language that writes a decimal comma: the processor's values keep their point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (AppRun run = new AppRun(true, version))
                {
                    run.Run("tab Zone 1", "click btnv2MenuTrims");
                    Assert.True(run.Shows("txt_Center_Volume", "0.0"));
                    SeekBar center = run.Host.Find<SeekBar>("sliderVolume_Center");
                    SeekBar subwoofer = run.Host.Find<SeekBar>("sliderVolume_Subwoofer");
                    SeekBar back = run.Host.Find<SeekBar>("sliderVolume_Back");

                    // The slider spans 24 dB over 0..100. Version 1.0 steps 1.0 dB, so the thumb
                    // lands at 50 + 100 / 24 = 54.2, read back as 54. Version 2.0 steps 0.5 dB, so
                    // it lands at 50 + 50 / 24 = 52.1, read back as 52.
                    run.Run("click trim_Subwoofer_up_btn");
                    Assert.True(run.Shows("txt_Subwoofer_Volume", step));
                    Assert.True(run.Host.WaitFor(() => subwoofer.Progress == stepProgress, 3000));

                    // 50 to 75 is a quarter of 24 dB, that is 6.0 dB. Version 1.0 sends it as 6
                    // and 2.0 sends it as 12 half steps, and under de-DE the text keeps its point.
                    Flick(center, 50, 75);
                    Assert.True(run.Shows("txt_Center_Volume", "6.0"));
                    Assert.Contains("value=\"" + sent + "\"", run.Sent("center_trim_set").Last());
                    Assert.Equal(75, center.Progress);

                    // A reported -6.0 dB places the thumb at 50 - 6 * 100 / 24 = 25 for both
                    // versions, since the processor's value is in decibels either way.
                    run.Processor.Set("back", "-6.0");
                    Assert.True(run.Host.WaitFor(() => back.Progress == 25, 3000));
                    // None is shown as text, and it parks the back slider at 50 and disables it.
                    run.Processor.Set("back", "None");
                    Assert.True(run.Shows("txt_Backs_Volume", "None"));
                    Assert.True(run.Host.WaitFor(() => back.Progress == 50 && !back.Enabled, 3000));
                    // A slide on the disabled slider leaves it at 50 and sends no back_trim_set
                    // message.
                    run.Run("slide sliderVolume_Back 50 75");
                    Assert.Equal(50, back.Progress);
                    Assert.Empty(run.Sent("back_trim_set"));
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// On the phone, up and down step through the modes from Auto to Stereo and back. The
        /// chosen mode's button turns text_highlighted and the one it replaced turns text_normal.
        /// </summary>
        [Fact]
        public void ModeUpDownMovieAndMusicShowAndHighlightTheSelection()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Settings");
                Assert.True(run.Shows("txt_mode", "Auto"));
                run.Run("click btn_mode_up");
                Assert.True(run.Shows("txt_mode", "Stereo"));
                Assert.True(run.Colours("btn_mode_stereo", "text_highlighted"));
                Assert.True(run.Colours("btn_mode_auto", "text_normal"));
                run.Run("click btn_mode_down");
                Assert.True(run.Shows("txt_mode", "Auto"));
                // Each recorded mode message becomes 1 if it holds value 1 and -1 otherwise, so
                // the expected pair proves exactly two sends, up before down.
                Assert.Equal(new[] { "1", "-1" }, run.Sent("mode").Select(p => p.Contains("value=\"1\"") ? "1" : "-1"));

                // btn_music and btn_mode_movie move the highlight between the Music and Movie
                // buttons, and only one of the two is lit at a time.
                run.Run("click btn_music");
                Assert.True(run.Colours("btn_mode_music", "text_highlighted"));
                Assert.True(run.Colours("btn_mode_movie", "text_normal"));
                run.Run("click btn_mode_movie");
                Assert.True(run.Colours("btn_mode_movie", "text_highlighted"));
                Assert.True(run.Colours("btn_mode_music", "text_normal"));
            }
        }

        [Fact]
        public void DirectModeButtonsHideOnVersion1AndFollowAvailabilityOn2()
        {
            // With control version 1.0 the up arrow stays visible while every direct mode button
            // is invisible.
            using (AppRun run = new AppRun(true, "1.0"))
            {
                run.Run("tab Zone 1", "click btnv2MenuMode");
                Assert.True(run.Shows("txt_mode", "Auto"));
                Assert.Equal(ViewStates.Visible, run.Host.Find<View>("btn_mode_up").Visibility);
                Assert.All(s_directModes, id => Assert.Equal(ViewStates.Invisible, run.Host.Find<TextButton>(id).Visibility));
            }
            // With the default control version the direct mode buttons show, and whether each is
            // enabled follows what the processor allows.
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1", "click btnv2MenuMode");
                Assert.True(run.Shows("txt_mode", "Auto"));
                // One of the names the Dolby button stands for lights it, also when the panels
                // enable their buttons again after a restart.
                run.Processor.Set("selected_mode", "Dolby Plus");
                Assert.True(run.Colours("btn_mode_dolby", "text_highlighted"));
                run.Run("stop", "restart");
                Assert.True(run.Colours("btn_mode_dolby", "text_highlighted"));
                Assert.All(s_directModes, id => Assert.Equal(ViewStates.Visible, run.Host.Find<TextButton>(id).Visibility));
                TextButton dolby = run.Host.Find<TextButton>("btn_mode_dolby");
                TextButton dts = run.Host.Find<TextButton>("btn_mode_dts");
                // A Dolby stream allows no dts mode, a DTS stream no Dolby mode.
                Assert.True(run.Host.WaitFor(() => dolby.Enabled && !dts.Enabled, 3000));
                // After the source changes to Media, the enabled pair swaps.
                run.Processor.Set("source", "Media");
                Assert.True(run.Host.WaitFor(() => dts.Enabled && !dolby.Enabled, 3000));
                run.Run("click btn_mode_dts");
                Assert.True(run.Shows("txt_mode", "dts"));
                Assert.True(run.Colours("btn_mode_dts", "text_highlighted"));
            }
        }

        [Fact]
        public void DimAndLoudnessButtonsSendAndShowTheValue()
        {
            // Each button toggles once, Bright to Dim and Off to On, with exactly one message
            // each.
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Settings");
                Assert.True(run.Shows("txtDim", "Bright"));
                Assert.True(run.Shows("txtLoudness", "Off"));
                run.Run("click btnDim", "click btnLoudness");
                Assert.True(run.Shows("txtDim", "Dim"));
                Assert.True(run.Shows("txtLoudness", "On"));
                Assert.Single(run.Sent("dim"));
                Assert.Single(run.Sent("loudness"));
            }
        }

        [Fact]
        public void SpeakerPresetsSwitchAndShowOrHighlightTheCurrentOne()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Settings");
                Assert.True(run.Shows("txtPreset", "Preset 1"));
                run.Run("click btnPreset");
                Assert.True(run.Shows("txtPreset", "Preset 2"));
            }
            // On the tablet the selected preset or Dirac button takes input_color and the one it
            // replaced turns button_unselected_color; only the Dirac click is counted, once.
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1", "click btnv2MenuPresets");
                Assert.True(run.Colours("btnPreset1", "input_color"));
                run.Run("click btnDirac");
                Assert.True(run.Colours("btnDirac", "input_color"));
                Assert.True(run.Colours("btnPreset1", "button_unselected_color"));
                run.Run("click btnPreset2");
                Assert.True(run.Colours("btnPreset2", "input_color"));
                Assert.True(run.Colours("btnDirac", "button_unselected_color"));
                Assert.Single(run.Sent("dirac"));
                // A preset without a button highlights none.
                run.Processor.Set("speaker_preset", "Preset 3");
                Assert.True(run.Colours("btnPreset2", "button_unselected_color"));
            }
        }
    }
}
