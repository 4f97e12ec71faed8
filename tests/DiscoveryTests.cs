/*
 * Checks discovery against Processor objects listening on loopback addresses: the picker lists the
 * processors that answer the app's ping, Refresh repeats discovery, and only the selected
 * processor gets subscription, update and control packets. Values reach the screen only after the
 * processor answers or notifies, so the tests wait on displayed text with Shows or WaitFor. Where
 * the point is that nothing arrives, they use a fixed Wait instead.
 */
namespace Remote.Tests
{
    using System.Linq;
    using System.Net;
    using Android.Widget;
    using Device;
    using Launcher;
    using Xunit;

    /// <summary>
    /// Processors on the subnet fill the picker; the selected one's values show and follow its
    /// notifications.
    /// </summary>
    public class DiscoveryTests
    {
        /// <summary>
        /// Joins every spinner item in order with ", ", so an empty picker gives an empty string
        /// and three processors of one name give "Theater, Theater 2, Theater 3".
        /// </summary>
        private static string Entries(Host host)
        {
            Spinner picker = host.Find<Spinner>("devicePicker");
            return string.Join(", ", Enumerable.Range(0, picker.Count).Select(i => picker.GetItemAtPosition(i).ToString()));
        }

        [Fact]
        public void ProcessorsWithOneNameAreListedApart()
        {
            using (AppRun run = new AppRun(false, "2.0", "Theater", "127.0.0.2", "127.0.0.3", "127.0.0.4"))
            {
                // Three processors are named Theater: one keeps the bare name and the others are
                // told apart by a number starting at 2.
                Assert.Equal("Theater, Theater 2, Theater 3", Entries(run.Host));
            }
        }

        [Fact]
        public void WithNoneThePickerStaysEmptyAndRefreshFindsOneStartedLater()
        {
            using (Host host = new Host(false))
            {
                Assert.Equal(string.Empty, Entries(host));
                // Finding no processor is not an error: the picker stays empty and no dialog
                // opens.
                Assert.Empty(host.Activity.Dialogs);
                using (Processor processor = new Processor(IPAddress.Parse("127.0.0.2"), "Den"))
                {
                    processor.Start();
                    host.Run("click buttonRefresh");
                    Assert.Equal("Den", Entries(host));
                    // Refresh also selects the newly found processor, which then gets a
                    // subscription packet; the wait covers that packet arriving after the click
                    // returns.
                    Assert.True(host.WaitFor(() => processor.Received.Any(p => p.Contains("<prirovoSubscription>"))));
                    host.Stop();
                }
            }
        }

        [Fact]
        public void WhenTheSelectedProcessorIsGoneRefreshLeavesNoneSelectedAndTapsSendNothing()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                run.Run("tab Main");
                run.Processor.Stop();
                run.Run("click buttonRefresh");
                Assert.Equal(string.Empty, Entries(run.Host));
                // Back on the network but not discovered again: it must get nothing.
                run.Processor.Start();
                // The count is taken once the old processor answers again; an unchanged count
                // after the power tap shows the app no longer addresses it.
                int packets = run.Processor.Received.Count;
                run.Run("tab Zone 1", "click btnPowerOn");
                run.Host.Wait(300);
                Assert.Empty(run.Host.Activity.Dialogs);
                Assert.Equal(packets, run.Processor.Received.Count);
            }
        }

        [Fact]
        public void WhenRefreshFindsOnlyAnotherProcessorTapsSendNothing()
        {
            using (AppRun run = new AppRun(false))
            using (Processor den = new Processor(IPAddress.Parse("127.0.0.3"), "Den"))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                run.Run("tab Main");
                run.Processor.Stop();
                den.Start();
                run.Run("click buttonRefresh");
                Assert.Equal("Den", Entries(run.Host));
                run.Run("tab Zone 1", "click btnPowerOn");
                run.Host.Wait(300);
                Assert.Empty(run.Host.Activity.Dialogs);
                // Den was found and listed but not selected, so neither control nor update packets
                // may reach it.
                Assert.DoesNotContain(den.Received, p => p.Contains("<prirovoControl>") || p.Contains("<prirovoUpdate>"));
            }
        }

        [Fact]
        public void AfterARestartRefreshFollowsTheRediscoveredProcessor()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                run.Run("stop", "restart", "tab Main", "click buttonRefresh", "tab Zone 1");
                // The refreshed panels show zone 1 off until the processor notifies it on again.
                run.Processor.Set("power", "Off");
                run.Processor.Set("power", "On");
                run.Processor.Set("volume", "-20.5");
                Assert.True(run.Shows("txtVolume", "-20.5"));
            }
        }

        [Fact]
        public void SelectedProcessorsValuesShowAndFollowItsNotifications()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1");
                // -40.0 is the processor's volume before any Set, shown on first selection.
                Assert.True(run.Shows("txtVolume", "-40.0"));
                Assert.True(run.Shows("txtInput", "Blu-ray"));
                run.Processor.Set("volume", "-20.5");
                Assert.True(run.Shows("txtVolume", "-20.5"));
            }
        }

        [Fact]
        public void ReselectingAsksForAnUpdateAndAnotherProcessorsValuesAreIgnored()
        {
            using (AppRun run = new AppRun(false, "2.0", "Theater", "127.0.0.2", "127.0.0.3"))
            {
                // Either may answer the ping first; the first listed is selected as the app starts.
                Processor first = run.Processors.Single(p => p.Received.Any(r => r.Contains("<prirovoSubscription>")));
                Processor second = run.Processors.Single(p => p != first);
                // The value is set before picking, so the -30.0 must reach the app through the
                // selection itself, not through a notification sent after it.
                second.Set("volume", "-30.0");
                run.Run("pick devicePicker Theater 2", "tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-30.0"));
                run.Run("tab Main", "pick devicePicker Theater", "tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                // Reselecting the first processor asks it for an update that includes
                // selected_mode but does not subscribe it a second time.
                Assert.Single(first.Received, p => p.Contains("<prirovoSubscription>"));
                Assert.Contains(first.Received, p => p.Contains("<prirovoUpdate>") && p.Contains("<selected_mode />"));

                // The second processor is no longer selected, so its notification must leave the
                // shown -40.0 in place.
                second.Set("volume", "-10.0");
                run.Host.Wait(300);
                Assert.Equal("-40.0", run.Text("txtVolume"));
            }
        }
    }
}
