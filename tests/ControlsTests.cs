namespace Remote.Tests
{
    using Android.Views;
    using Android.Widget;
    using Launcher;
    using MiviLio;
    using Remote_Droid;
    using Xunit;

    /// <summary>
    /// Job 17: the app's own controls.
    /// </summary>
    public class ControlsTests
    {
        private static string Colour(Host host, TextView view)
        {
            return host.Activity.Resources.GetColorName(view.TextColor.Value);
        }

        private static void Touch(View view, MotionEventActions action, float x)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, SeekBar.TrackHeight / 2, 0));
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
                button.Enabled = false;
                Assert.Equal("text_disabled", Colour(host, button));

                // Hiding disables and leaves the colour as it was.
                button.Enabled = true;
                button.Hidden = true;
                Assert.Equal(ViewStates.Invisible, button.Visibility);
                Assert.False(button.Enabled);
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
                bar.Progress = 50;
                Touch(bar, MotionEventActions.Down, bar.PositionOf(10));
                Touch(bar, MotionEventActions.Move, bar.PositionOf(20));
                Touch(bar, MotionEventActions.Up, bar.PositionOf(20));
                Assert.Equal(50, bar.Progress);

                Touch(bar, MotionEventActions.Down, bar.PositionOf(50));
                Touch(bar, MotionEventActions.Move, bar.PositionOf(75));
                Touch(bar, MotionEventActions.Up, bar.PositionOf(75));
                Assert.Equal(75, bar.Progress);
            }
        }

        [Fact]
        public void SliderTouchListenerPassesOnlyDragsThatStartOnTheThumb()
        {
            using (Host host = new Host(false))
            {
                SeekBar bar = new SeekBar(host.Activity, null);
                bar.SetOnTouchListener(new SliderTouchListener());
                bar.Progress = 50;
                Touch(bar, MotionEventActions.Down, bar.PositionOf(90));
                Touch(bar, MotionEventActions.Move, bar.PositionOf(80));
                Touch(bar, MotionEventActions.Up, bar.PositionOf(80));
                Assert.Equal(50, bar.Progress);

                Touch(bar, MotionEventActions.Down, bar.PositionOf(50));
                Touch(bar, MotionEventActions.Move, bar.PositionOf(30));
                Touch(bar, MotionEventActions.Up, bar.PositionOf(30));
                Assert.Equal(30, bar.Progress);
            }
        }
    }
}
