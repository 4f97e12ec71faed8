namespace Remote.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Android.Views;
    using Android.Widget;
    using Device;
    using Launcher;

    /// <summary>
    /// Processor stand-ins on this machine and the app started beside them on a phone or tablet
    /// display; the app picks the first processor as it starts. Disposing leaves the app, then
    /// stops the processors.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public AppRun(bool tablet, string controlVersion = "2.0", string name = "Theater", params string[] addresses)
        {
            Processors = new List<Processor>();
            foreach (string address in addresses.Length == 0 ? new[] { "127.0.0.2" } : addresses)
            {
                Processor processor = new Processor(IPAddress.Parse(address), name, controlVersion: controlVersion);
                processor.Start();
                Processors.Add(processor);
            }
            Host = new Host(tablet);
        }

        public List<Processor> Processors { get; private set; }

        public Processor Processor
        {
            get { return Processors[0]; }
        }

        public Host Host { get; private set; }

        /// <summary>
        /// Carries out typed lines, one after another.
        /// </summary>
        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Run(line);
            }
        }

        /// <summary>
        /// The text of a view on the screen.
        /// </summary>
        public string Text(string idName)
        {
            return Host.Find<TextView>(idName).Text;
        }

        /// <summary>
        /// The name in colors.xml of a view's text colour.
        /// </summary>
        public string Colour(string idName)
        {
            return Host.Activity.Resources.GetColorName(Host.Find<TextView>(idName).TextColor.Value);
        }

        /// <summary>
        /// Waits until a view shows its text in this colour; tells whether it did.
        /// </summary>
        public bool Colours(string idName, string colour)
        {
            return Host.WaitFor(() => Colour(idName) == colour, 3000);
        }

        /// <summary>
        /// A touch on a view, on a slider at a progress value, straight to the view without the
        /// typed lines' settling wait.
        /// </summary>
        public static void Touch(View view, MotionEventActions action, int progress = 0)
        {
            SeekBar bar = view as SeekBar;
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, bar == null ? 5 : bar.PositionOf(progress), SeekBar.TrackHeight / 2, 0));
        }

        /// <summary>
        /// Waits until a view shows this text; tells whether it did.
        /// </summary>
        public bool Shows(string idName, string text, int timeoutMs = 3000)
        {
            return Host.WaitFor(() => Text(idName) == text, timeoutMs);
        }

        /// <summary>
        /// The control packets with this command that the first processor got.
        /// </summary>
        public List<string> Sent(string command)
        {
            return Processor.Received.Where(p => p.Contains("<prirovoControl>") && p.Contains("<" + command + " ")).ToList();
        }

        public void Dispose()
        {
            Host.Dispose();
            foreach (Processor processor in Processors)
            {
                processor.Dispose();
            }
        }
    }
}
