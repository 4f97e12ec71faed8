/*
 * Checks the app's custom controls on their own, each built on a bare phone Host whose activity
 * gives them context and colour resources. The colour test steps TextButton through Enabled,
 * Highlighted and Hidden and reads the colour's resource name back. The slider tests send Down,
 * Move and Up touches through AppRun.Touch and check that only drags begun at the thumb's position
 * change the progress.
 */
namespace Remote.Tests
{
    using Android.Views;
    using Android.Widget;
    using Launcher;
    using MiviLio;
    using Remote_Droid;
    using Xunit;

    /// <summary>
    /// The app's own controls.
    /// </summary>
    public class ControlsTests
    {
        /// <summary>
        /// Looks the view's current text colour up in the activity's colour resources, so
        /// assertions compare names such as text_normal instead of colour values.
        /// </summary>
        private static string Colour(Host host, TextView view)
        {
            return host.Activity.Resources.GetColorName(view.TextColor.Value);
        }

        [Fact]
        public void TextButtonColoursFollowHiddenHighlightedAndDisabled()
        {
            using (Host host = new Host(false))
            {
                TextButton button = new TextButton(host.Activity, null);
                button.Enabled = true;
                button.Highlighted = true;
                Assert.Equal("text_highlighted", Colour(host, button));
                button.Highlighted = false;
                Assert.Equal("text_normal", Colour(host, button));
                button.Highlighted = true;
                // Highlighted is still true, so the expected text_disabled shows that disabled
                // takes precedence over highlighted.
                button.Enabled = false;
                Assert.Equal("text_disabled", Colour(host, button));

                // Hiding disables and leaves the colour as it was.
                button.Enabled = true;
                button.Hidden = true;
                Assert.Equal(ViewStates.Invisible, button.Visibility);
                Assert.False(button.Enabled);
                // Changing Highlighted while hidden must not repaint the text: the colour stays
                // text_highlighted from before hiding.
                button.Highlighted = false;
                Assert.Equal("text_highlighted", Colour(host, button));
                button.Hidden = false;
                Assert.Equal(ViewStates.Visible, button.Visibility);
                Assert.False(button.Enabled);
            }
        }

        [Fact]
        public void NoSkipSeekBarMovesOnlyForDragsThatStartOnTheThumb()
        {
            using (Host host = new Host(false))
            {
                NoSkipSeekBar bar = new NoSkipSeekBar(host.Activity, null);
                // The thumb sits at 50 and the drag starts at 10, away from it, so the whole drag
                // is expected to be ignored.
                bar.Progress = 50;
                AppRun.Touch(bar, MotionEventActions.Down, 10);
                AppRun.Touch(bar, MotionEventActions.Move, 20);
                AppRun.Touch(bar, MotionEventActions.Up, 20);
                Assert.Equal(50, bar.Progress);

                // This drag starts at the thumb, 50, so the bar follows it to 75.
                AppRun.Touch(bar, MotionEventActions.Down, 50);
                AppRun.Touch(bar, MotionEventActions.Move, 75);
                AppRun.Touch(bar, MotionEventActions.Up, 75);
                Assert.Equal(75, bar.Progress);

                // A drag from the thumb that is lifted past the track's end still ends tracking.
                int stops = 0;
                bar.StopTrackingTouch += (s, e) => stops++;
                AppRun.Touch(bar, MotionEventActions.Down, 75);
                AppRun.Touch(bar, MotionEventActions.Move, 120);
                AppRun.Touch(bar, MotionEventActions.Up, 120);
                // The lift at 120 is outside the range, and the bar is expected to clamp to its
                // maximum, 100.
                Assert.Equal(100, bar.Progress);
                Assert.Equal(1, stops);
            }
        }

        [Fact]
        public void SliderTouchListenerPassesOnlyDragsThatStartOnTheThumb()
        {
            using (Host host = new Host(false))
            {
                SeekBar bar = new SeekBar(host.Activity, null);
                // A plain SeekBar gets the thumb-only rule from this listener rather than from a
                // subclass, so the same three cases are repeated with it.
                bar.SetOnTouchListener(new SliderTouchListener());
                bar.Progress = 50;
                AppRun.Touch(bar, MotionEventActions.Down, 90);
                AppRun.Touch(bar, MotionEventActions.Move, 80);
                AppRun.Touch(bar, MotionEventActions.Up, 80);
                Assert.Equal(50, bar.Progress);

                AppRun.Touch(bar, MotionEventActions.Down, 50);
                AppRun.Touch(bar, MotionEventActions.Move, 30);
                AppRun.Touch(bar, MotionEventActions.Up, 30);
                Assert.Equal(30, bar.Progress);

                // A drag from the thumb that is lifted past the track's start still ends tracking.
                int stops = 0;
                bar.StopTrackingTouch += (s, e) => stops++;
                AppRun.Touch(bar, MotionEventActions.Down, 30);
                AppRun.Touch(bar, MotionEventActions.Move, -20);
                AppRun.Touch(bar, MotionEventActions.Up, -20);
                // The move to -20 is expected to clamp progress to its minimum, 0.
                Assert.Equal(0, bar.Progress);
                Assert.Equal(1, stops);
            }
        }
    }
}
