/*
 * Checks the tablet menu's panels, the stop and restart lifecycle, and the alert dialogs. Each row
 * of s_panels names a menu button, a view inside its panel and a view of the info pane it shows.
 * AssertPanel walks all rows, so that only the given row's button is selected and only its panel
 * shown. The lifecycle tests count packets at the processors by root element and use PortFree to
 * probe whether the app still holds its UDP ports.
 */
namespace Remote.Tests
{
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using Android.Views;
    using Device;
    using Launcher;
    using Xunit;

    /// <summary>
    /// The tablet's panels, leaving and coming back to the app, and the error alerts.
    /// </summary>
    public class LifecycleTests
    {
        /// <summary>Menu button, a view of its panel, a view of the pane it shows.</summary>
        private static readonly string[][] s_panels =
        {
            new[] { "btnv2MenuPresets", "btnDirac", "txtInfoVolume" },
            new[] { "btnv2MenuTrims", "txt_Center_Volume", "txtInfoVolume" },
            new[] { "btnv2MenuTuner", "zone1_pressbtnAMFM", "txt_RDS" },
            // The processor's zone 2 listens to the tuner, so its panel shows the tuner pane.
            new[] { "btnv2MenuZone2", "txtZ2Volume", "txt_RDS" },
            new[] { "btnv2MenuMode", "btn_mode_dts", "txtInfoVolume" },
            new[] { "btnv2MenuInputs", "btnInput8", "txtInfoVolume" },
        };

        /// <summary>
        /// A view counts as shown only if it and every ancestor up the Parent chain are Visible, so
        /// a visible view inside a hidden panel gives false.
        /// </summary>
        private static bool Shown(View view)
        {
            for (; view != null; view = view.Parent)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Tells that only this menu button is selected and only its panel shown.</summary>
        private static void AssertPanel(Host host, string[] panel)
        {
            foreach (string[] other in s_panels)
            {
                // Rows are compared by reference, so the panel passed in must be a row of s_panels
                // itself, not an equal copy.
                Assert.Equal(other == panel, host.Find<View>(other[0]).Selected);
                Assert.Equal(other == panel, Shown(host.Find<View>(other[1])));
            }
        }

        private static int Packets(Processor processor, string root)
        {
            // Counts packets containing the plain opening tag of the root, such as
            // <prirovoSubscription>.
            return processor.Received.Count(p => p.Contains("<" + root + ">"));
        }

        /// <summary>Whether a socket may bind this port on the app's address, which the app's sockets hold while it runs.</summary>
        private static bool PortFree(int port)
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // With address reuse off, Bind fails while another socket holds the port, and that
                // SocketException is reported as the port not being free.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                try
                {
                    socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        [Fact]
        public void TabletMenuSwitchesPanelsAndTheLastComesBackAfterARestart()
        {
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtInfoVolume", "-40.0"));
                View rethink = run.Host.Find<ViewGroup>("rethinkFragment").GetChildAt(0);
                foreach (string[] panel in s_panels)
                {
                    run.Run("click " + panel[0]);
                    AssertPanel(run.Host, panel);
                    Assert.True(Shown(run.Host.Find<View>(panel[2])));
                    // The volume pane and the tuner pane are exclusive: exactly one of them is
                    // shown for each panel.
                    Assert.NotEqual(Shown(run.Host.Find<View>("txtInfoVolume")), Shown(run.Host.Find<View>("txt_RDS")));
                    Assert.False(Shown(rethink));
                }

                // The loop ended on Inputs, which is also the fallback, so Trims is clicked last
                // to show that the restart restores the last chosen panel.
                run.Run("click btnv2MenuTrims", "stop", "restart");
                AssertPanel(run.Host, s_panels[1]);
            }
        }

        [Fact]
        public void AnUnknownPanelNameFallsBackToInputs()
        {
            using (AppRun run = new AppRun(true))
            {
                run.Run("tab Zone 1", "click btnv2MenuMode");
                ((global::MiviLio.DataFragment)run.Host.Activity.FragmentManager.FindFragmentByTag("dataFragment")).CurrentPanelView = "Settings";
                // The restart meets an unknown saved panel name and must land on Inputs, not on
                // the Mode panel clicked before.
                run.Run("stop", "restart");
                AssertPanel(run.Host, s_panels[5]);
            }
        }

        [Fact]
        public void StopUnsubscribesAndReleasesSocketsAndRestartResubscribesTheSelectedProcessor()
        {
            using (AppRun run = new AppRun(false, "2.0", "Theater", "127.0.0.2", "127.0.0.3"))
            {
                run.Run("pick devicePicker Theater 2", "tab Zone 1");
                // Which processor is Theater 2 depends on which answered the ping first, so the
                // picked one is found by the address the activity reports as selected.
                IPAddress selected = ((global::MiviLio.MiviLio)run.Host.Activity).GetSelectedDevice().Address;
                Processor picked = run.Processors.Single(p => p.Address.Equals(selected));
                Processor other = run.Processors.Single(p => p != picked);
                Assert.True(run.Shows("txtVolume", "-40.0"));
                // Each processor holds exactly one subscription, the one selected at start and the
                // picked one, and the app holds port 7003.
                Assert.All(run.Processors, p => Assert.Equal(1, Packets(p, "prirovoSubscription")));
                Assert.False(PortFree(7003));

                run.Run("stop");
                Assert.All(run.Processors, p => Assert.Equal(1, Packets(p, "prirovoUnsubscribe")));
                // After stop, the app's sockets are closed: ports 7002 to 7004 on loopback can all
                // be bound.
                Assert.True(new[] { 7002, 7003, 7004 }.All(PortFree));
                picked.Set("volume", "-20.5");
                run.Host.Wait(200);
                Assert.Equal("-40.0", run.Text("txtVolume"));

                run.Run("restart");
                Assert.True(run.Shows("txtVolume", "-20.5"));
                // On restart the app shows the value set while it was stopped, and only the
                // selected processor is subscribed again.
                Assert.Equal(2, Packets(picked, "prirovoSubscription"));
                Assert.Equal(1, Packets(other, "prirovoSubscription"));
                picked.Set("volume", "-30.0");
                Assert.True(run.Shows("txtVolume", "-30.0"));
            }
        }

        [Fact]
        public void ARestartLeavesAProcessorStillSubscribedAlone()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("stop", "restart");
                Assert.Equal(2, Packets(run.Processor, "prirovoSubscription"));
                int packets = run.Processor.Received.Count;
                run.Run("restart");
                // A second restart without a stop sends nothing, since the processor is still
                // subscribed.
                Assert.Equal(packets, run.Processor.Received.Count);
            }
        }

        [Fact]
        public void ErrorAlertsShowAndAreDismissed()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Processor.Stop();
                // The processor no longer answers, so opening Zone 2 leads to the Update Request
                // Error alert.
                run.Run("tab Zone 2");
                Assert.True(run.Host.WaitFor(() => run.Host.Activity.Dialogs.Count > 0));
                Assert.Contains("alert: Update Request Error / Check network connection [OK]", run.Host.Screen());
                run.Run("dismiss");
                Assert.Empty(run.Host.Activity.Dialogs);
            }

            // A processor whose control port the app cannot send to: sending the packet throws.
            using (Processor processor = new Processor(IPAddress.Parse("127.0.0.2"), "Theater", controlPort: 0))
            {
                processor.Start();
                // A plain Host is started after the processor, so the app discovers it itself,
                // control port 0 included.
                using (Host host = new Host(false))
                {
                    host.Run("tab Zone 1");
                    host.Run("click btnPowerOn");
                    Assert.True(host.WaitFor(() => host.Activity.Dialogs.Count > 0));
                    Assert.Contains("alert: Send Command Error / Check network connection [OK]", host.Screen());
                    host.Run("dismiss");
                    Assert.Empty(host.Activity.Dialogs);
                }
            }
        }

        [Fact]
        public void OnlyAnErrorRaisesTheSendAlert()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1", "click btnMute");
                Assert.True(run.Shows("txtVolume", "Mute"));
                // Unanswered, the acknowledged command reports an empty string.
                run.Processor.Stop();
                run.Run("click btnMute");
                run.Host.Wait(200);
                // No alert opens, so the empty result of an unanswered command is not treated as
                // an error.
                Assert.Empty(run.Host.Activity.Dialogs);
            }
        }
    }
}
