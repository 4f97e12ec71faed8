/*
 * Exercises Zone 1 on the phone and tablet layouts through AppRun: power, volume, inputs and the
 * menu keys, plus the timing of held buttons and of the volume slider. Several tests loop over
 * both layouts with per-layout view ids, so one body checks the same behaviour on each. Clicks and
 * touches go in through run.Run or AppRun.Touch, and the messages sent come back through run.Sent.
 * run.Processor.Set plays changes the processor reports on its own. The timing tests compare
 * Stopwatch readings with counts of sent messages, so their ranges leave room for scheduling
 * delay.
 */
namespace Remote.Tests
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Android.Views;
    using Android.Widget;
    using Remote_Droid;
    using Xunit;

    /// <summary>
    /// Zone 1 power, volume, inputs and menu on the phone and tablet displays; and the repeat
    /// timer, throttle gate and volume slider mapping they rest on.
    /// </summary>
    public class Zone1Tests
    {
        /// <summary>
        /// Enabled state of a view by id, so WaitFor can poll whole groups of controls.
        /// </summary>
        private static bool Enabled(AppRun run, string idName)
        {
            return run.Host.Find<View>(idName).Enabled;
        }

        /// <summary>
        /// The drawable resource id an image button shows, compared against Resource.Drawable
        /// constants.
        /// </summary>
        private static int Image(AppRun run, string idName)
        {
            return run.Host.Find<ImageButton>(idName).ImageResource;
        }

        [Fact]
        public void PowerButtonSendsFromTheReportedStateAndZone1FollowsIt()
        {
            foreach (bool tablet in new[] { false, true })
            {
                using (AppRun run = new AppRun(tablet))
                {
                    // The two layouts name the power button and volume field differently. controls
                    // lists the views that must be disabled while zone 1 is off and enabled while
                    // it is on.
                    string power = tablet ? "Power" : "btnPowerOn", volume = tablet ? "txtInfoVolume" : "txtVolume";
                    string[] controls = tablet ? new[] { "Volume_Up", "Mute", "Volume_Slider", "btnInput1", "btnv2MenuUp" }
                        : new[] { "btnVolumeUp", "btnMute", "btnInput1", "btnMenuUp" };
                    int on = tablet ? Resource.Drawable.button_power_on : Resource.Drawable.PowerOnBtn;
                    int off = tablet ? Resource.Drawable.button_power_off : Resource.Drawable.PowerOffBtn;
                    run.Run("tab Zone 1");
                    Assert.True(run.Shows(volume, "-40.0"));
                    Assert.True(run.Host.WaitFor(() => Image(run, power) == on));

                    // Power was on, so the click sends power_off. The volume blanks and every
                    // listed control disables, while the power button stays enabled to switch zone
                    // 1 back on.
                    run.Run("click " + power);
                    Assert.True(run.Shows(volume, string.Empty));
                    Assert.Single(run.Sent("power_off"));
                    Assert.True(run.Host.WaitFor(() => Image(run, power) == off));
                    Assert.True(run.Host.WaitFor(() => controls.All(c => !Enabled(run, c))));
                    Assert.True(Enabled(run, power));

                    run.Run("click " + power);
                    Assert.True(run.Shows(volume, "-40.0"));
                    Assert.True(run.Host.WaitFor(() => Image(run, power) == on));
                    Assert.True(run.Host.WaitFor(() => controls.All(c => Enabled(run, c))));

                    // Switched off on the processor itself: the button follows the report.
                    run.Processor.Set("power", "Off");
                    Assert.True(run.Host.WaitFor(() => Image(run, power) == off));
                    // The click follows the reported Off rather than the app's own last command.
                    // It sends a second power_on and no further power_off.
                    run.Run("click " + power);
                    Assert.True(run.Shows(volume, "-40.0"));
                    Assert.Equal(2, run.Sent("power_on").Count);
                    Assert.Single(run.Sent("power_off"));
                }
            }
        }

        [Fact]
        public void VolumeStepsMuteAndSliderShowInTheInfoPanel()
        {
            using (AppRun run = new AppRun(false))
            {
                // On the phone each step is 1 dB: -40 up to -39, then two down to -41. Mute
                // replaces the number with Mute.
                run.Run("tab Zone 1", "click btnVolumeUp");
                Assert.True(run.Shows("txtVolume", "-39.0"));
                run.Run("click btnVolumeDown", "click btnVolumeDown");
                Assert.True(run.Shows("txtVolume", "-41.0"));
                run.Run("click btnMute");
                Assert.True(run.Shows("txtVolume", "Mute"));
            }
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1", "click Volume_Up");
                Assert.True(run.Shows("txtInfoVolume", "-39.0"));
                Assert.True(run.Host.WaitFor(() => Image(run, "Mute") == Resource.Drawable.unmute_button));
                // 80 maps to -96 + 80 * 107 / 100 = -10.4, which the field shows as -10.5.
                run.Run("slide Volume_Slider 53 80");
                Assert.True(run.Shows("txtInfoVolume", "-10.5"));
                run.Run("click Mute");
                Assert.True(run.Shows("txtInfoVolume", "Mute"));
                Assert.True(run.Host.WaitFor(() => Image(run, "Mute") == Resource.Drawable.mute_button));
                run.Run("click Mute");
                Assert.True(run.Shows("txtInfoVolume", "-10.5"));
                Assert.True(run.Host.WaitFor(() => Image(run, "Mute") == Resource.Drawable.unmute_button));
            }
        }

        [Fact]
        public void InputsSelectTheSourceAndTheTabletShowsNamesAvailabilityAndTheCurrentOne()
        {
            using (AppRun run = new AppRun(false))
            {
                // Input 7 is Phono on the phone, and the arrows step from Tuner up to Blu-ray and
                // back.
                run.Run("tab Zone 1", "click btnInput7");
                Assert.True(run.Shows("txtInput", "Phono"));
                run.Run("click btnInputTuner");
                Assert.True(run.Shows("txtInput", "Tuner"));
                run.Run("click btnInputUp");
                Assert.True(run.Shows("txtInput", "Blu-ray"));
                run.Run("click btnInputDown");
                Assert.True(run.Shows("txtInput", "Tuner"));
            }
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtInfoInput", "Blu-ray"));
                // Names in button order: index 0 is btnTunerInput and 1 to 8 are btnInput1 to
                // btnInput8. That makes btnInput1 Blu-ray, the starting input, which is
                // highlighted.
                string[] names = "Tuner Blu-ray Cable Game Media CD TV Phono Aux".Split(' ');
                Assert.All(Enumerable.Range(0, 9), i => Assert.True(run.Shows(i == 0 ? "btnTunerInput" : "btnInput" + i, names[i])));
                Assert.True(run.Colours("btnInput1", "input_color"));

                run.Run("click btnInput3");
                Assert.True(run.Shows("txtInfoInput", "Game"));
                Assert.True(run.Colours("btnInput3", "input_color"));
                Assert.True(run.Colours("btnInput1", "button_unselected_color"));
                // Up steps from input 3 to input 4, Game to Media, and the highlight moves with
                // it.
                run.Run("click btnInputUp");
                Assert.True(run.Shows("txtInfoInput", "Media"));
                Assert.True(run.Colours("btnInput4", "input_color"));

                // The processor makes input 7 unavailable, and input 8 available under a new name.
                run.Processor.Set("input_7", "Phono", false);
                // Input 7 disables while input 6 stays enabled, so the report touches one button
                // only.
                Assert.True(run.Host.WaitFor(() => !Enabled(run, "btnInput7")));
                Assert.True(Enabled(run, "btnInput6"));
                run.Processor.Set("input_8", "Turntable", true);
                Assert.True(run.Shows("btnInput8", "Turntable"));
                Assert.True(run.Host.WaitFor(() => Enabled(run, "btnInput8")));
                run.Run("click btnInput8");
                Assert.True(run.Shows("txtInfoInput", "Turntable"));
                Assert.True(run.Colours("btnInput8", "input_color"));
            }
        }

        [Fact]
        public void MenuKeysSendTheirCommandsAndArrowsRepeatWhileHeld()
        {
            foreach (bool tablet in new[] { false, true })
            {
                using (AppRun run = new AppRun(tablet))
                {
                    string m = tablet ? "btnv2Menu" : "btnMenu";
                    run.Run("tab Zone 1", "click " + m + "Up", "click " + m + "Down", "click " + m + "Left", "click " + m + "Enter");
                    // press holds Right without a release, so it repeats until at least three
                    // right messages arrive.
                    run.Run("click " + (tablet ? "Menu" : "btnMenu"), "click " + (tablet ? "Info" : "btnInfo"), "press " + m + "Right");
                    Assert.True(run.Host.WaitFor(() => run.Sent("right").Count >= 3));
                    run.Run("release " + m + "Right");
                    // The count at release is the baseline. Waiting on the other keys gives time
                    // for a late repeat, and the last assertion requires that none came.
                    int held = run.Sent("right").Count;
                    foreach (string command in new[] { "up", "down", "left", "enter", "menu", "info" })
                    {
                        Assert.True(run.Host.WaitFor(() => run.Sent(command).Count == 1), command);
                    }
                    Assert.Equal(held, run.Sent("right").Count);
                }
            }
        }

        [Fact]
        public void HeldStepIsSentAtOnceThenRepeatsFromHalfASecondEveryTenthUntilReleaseOrAnError()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                List<long> times = new List<long>();
                Stopwatch watch = Stopwatch.StartNew();
                // A Down with no Up holds the button. The loop polls every 5 ms for 1.2 s and logs
                // the elapsed time once for each new volume message.
                AppRun.Touch(run.Host.Find<View>("btnVolumeUp"), MotionEventActions.Down);
                while (watch.ElapsedMilliseconds < 1200)
                {
                    run.Host.Wait(5);
                    for (int n = run.Sent("volume").Count; times.Count < n; )
                    {
                        times.Add(watch.ElapsedMilliseconds);
                    }
                }
                AppRun.Touch(run.Host.Find<View>("btnVolumeUp"), MotionEventActions.Up);
                // 50 ms after the Up the count must then stay fixed for another 400 ms, so no
                // repeat outlives the release.
                run.Host.Wait(50);
                int held = run.Sent("volume").Count;
                run.Host.Wait(400);
                Assert.Equal(held, run.Sent("volume").Count);

                // The first step comes at once and the second after about 500 ms; then one comes
                // every 100 ms (600, 700 and on to 1100 or 1200), 7 to 10 in all.
                Assert.InRange(times[0], 0, 150);
                Assert.InRange(times[1], 450, 700);
                // Repeats every 0.1 s from then until the release at 1.2 s.
                Assert.InRange(times.Count, 7, 10);
                // The mean gap from the second to the last step, (last - second) / (count - 2),
                // must lie between 80 and 130 ms.
                Assert.InRange((times.Last() - times[1]) / (times.Count - 2), 80, 130);

                // The connection goes while held: the first failed repeat alerts once and ends it.
                AppRun.Touch(run.Host.Find<View>("btnVolumeUp"), MotionEventActions.Down);
                run.Host.Wait(650);
                ((MiviLio.MiviLio)run.Host.Activity).HaltSubscribedDevices();
                run.Run("wait 700");
                int sent = run.Sent("volume").Count;
                // Before the failure ends the repeat, two to four more volume messages are
                // counted.
                Assert.InRange(sent, held + 2, held + 4);
                Assert.Equal("Send Command Error", Assert.Single(run.Host.Activity.Dialogs).Title);
                run.Run("wait 300", "release btnVolumeUp");
                // There is still one dialog after the release, so the failure alerts once, not
                // once per repeat.
                Assert.Single(run.Host.Activity.Dialogs);
                Assert.Equal(sent, run.Sent("volume").Count);
            }
        }

        [Fact]
        public void SliderSendsSetVolumeMappedOntoTheRangeAtMostOncePerTenthWhileDragging()
        {
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtInfoVolume", "-40.0"));
                SeekBar slider = run.Host.Find<SeekBar>("Volume_Slider");
                // -40 dB sits at (96 - 40) * 100 / 107 = 52.3 on the 0..100 slider.
                Assert.True(run.Host.WaitFor(() => slider.Progress == 52));

                Stopwatch watch = Stopwatch.StartNew();
                // Down at 52, then one Move for each value from 53 to 100, 10 ms apart, roughly
                // half a second of dragging.
                AppRun.Touch(run.Host.Find<View>("Volume_Slider"), MotionEventActions.Down, 52);
                for (int progress = 53; progress <= 100; progress++)
                {
                    run.Host.Wait(10);
                    AppRun.Touch(run.Host.Find<View>("Volume_Slider"), MotionEventActions.Move, progress);
                }
                run.Host.Wait(20);
                int dragged = run.Sent("set_volume").Count;
                long elapsed = watch.ElapsedMilliseconds;
                AppRun.Touch(run.Host.Find<View>("Volume_Slider"), MotionEventActions.Up, 100);
                // At least three sends during the drag, and at most one per 100 ms elapsed plus
                // two.
                Assert.InRange(dragged, 3, elapsed / 100 + 2);
                // The release sends where the thumb stopped, at once: 100 maps to 11 dB.
                Assert.Contains("value=\"11\"", run.Sent("set_volume").Last());
                Assert.True(run.Shows("txtInfoVolume", "11.0"));

                // Sliding back to 0 gives the bottom of the range, -96 dB.
                run.Run("slide Volume_Slider 100 0");
                Assert.Contains("value=\"-96\"", run.Sent("set_volume").Last());
                Assert.True(run.Shows("txtInfoVolume", "-96.0"));

                run.Processor.Set("volume", "-42.5");
                // A reported -42.5 dB moves the thumb to (96 - 42.5) * 100 / 107 = 50.
                Assert.True(run.Host.WaitFor(() => slider.Progress == 50));
            }
        }
    }
}
