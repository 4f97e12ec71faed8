// Stand-in for Android's host part: what Android itself does for the app. It starts the app's
// MainLauncher activity on a phone or tablet display through Android's lifecycle, runs the UI
// loop, shows the screen as text and carries out typed lines. Tests drive the app through it.
namespace Launcher
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;

    /// <summary>
    /// One run of the app. The thread that creates it is the UI thread.
    /// </summary>
    public class Host : IDisposable
    {
        private readonly Activity m_activity;
        private readonly Android.Content.Res.Resources m_resources;
        private bool m_stopped;

        /// <summary>
        /// Starts the app's MainLauncher activity: OnCreate, OnStart, OnResume, then the UI loop
        /// runs what they queued.
        /// </summary>
        public Host(bool tablet)
        {
            Looper.PrepareMainLooper();
            Assembly app = typeof(MiviLio.MiviLio).Assembly;
            Android.Content.Res.Resources.Load(app);
            m_resources = Android.Content.Res.Resources.App;
            Display.Current = tablet
                ? new Display(1600, 2560, 320f, SurfaceOrientation.Rotation0)
                : new Display(1080, 1920, 480f, SurfaceOrientation.Rotation0);
            Type main = app.GetTypes().First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false)
                .Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            m_activity = (Activity)Activator.CreateInstance(main);
            m_activity.PerformCreate(null);
            m_activity.PerformStart();
            m_activity.PerformResume();
            Pump(200);
        }

        public Activity Activity
        {
            get { return m_activity; }
        }

        /// <summary>
        /// The view with this id name on the screen, or null.
        /// </summary>
        public T Find<T>(string idName) where T : View
        {
            int id = m_resources.GetIdentifier(idName, "Id");
            return id == 0 ? null : m_activity.FindViewById<T>(id);
        }

        /// <summary>
        /// Runs the UI loop until nothing has been queued for settleMs, or for 3 x settleMs at most
        /// while a timer keeps queueing (a held button, a slider's throttle).
        /// </summary>
        public void Pump(int settleMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Looper.RunPending(settleMs) > 0 && watch.ElapsedMilliseconds < 3 * settleMs)
            {
            }
        }

        /// <summary>
        /// Runs the UI loop for ms milliseconds.
        /// </summary>
        public void Wait(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            for (long left = ms; left > 0; left = ms - watch.ElapsedMilliseconds)
            {
                Looper.RunPending((int)left);
            }
        }

        /// <summary>
        /// Runs the UI loop until the condition holds or timeoutMs pass; tells whether it held.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Looper.RunPending(20);
            }
            return true;
        }

        /// <summary>
        /// Carries out one typed line and returns what it shows (the screen for "show").
        /// </summary>
        public string Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            string arg = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0])
            {
                case "tab":
                    ActionBar.Tab tab = m_activity.ActionBar.Tabs.FirstOrDefault(t => t.Text == arg);
                    if (tab == null)
                    {
                        return "no tab " + arg;
                    }
                    tab.Select();
                    break;
                case "click":
                    return Touch(arg, MotionEventActions.Down) + Touch(arg, MotionEventActions.Up);
                case "press":
                    return Touch(arg, MotionEventActions.Down);
                case "release":
                    return Touch(arg, MotionEventActions.Up);
                case "slide":
                    return Slide(arg);
                case "pick":
                    return Pick(arg);
                case "dismiss":
                    if (m_activity.Dialogs.Count == 0)
                    {
                        return "no alert";
                    }
                    m_activity.Dialogs.Last().ClickPositive();
                    break;
                case "stop":
                    Stop();
                    break;
                case "restart":
                    m_stopped = false;
                    m_activity.PerformRestart();
                    break;
                case "wait":
                    Wait(int.Parse(arg));
                    return string.Empty;
                case "show":
                    Pump(100);
                    return Screen();
                default:
                    return "unknown: " + line + "\n" + Usage;
            }
            Pump(100);
            return string.Empty;
        }

        public const string Usage =
            "lines: tab NAME | click ID | press ID | release ID | slide ID FROM TO | pick ID ENTRY | dismiss | stop | restart | wait MS | show | quit";

        private string Touch(string idName, MotionEventActions action)
        {
            View view = Find<View>(idName);
            if (view == null)
            {
                return "no view " + idName + "\n";
            }
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, 5, 5, 0));
            return string.Empty;
        }

        /// <summary>
        /// A drag on a slider from one progress value to another: a down on the first, moves
        /// 30 ms apart while the UI loop runs, and an up on the last.
        /// </summary>
        private string Slide(string arg)
        {
            string[] parts = arg.Split(' ');
            SeekBar bar = parts.Length == 3 ? Find<SeekBar>(parts[0]) : null;
            if (bar == null)
            {
                return "usage: slide ID FROM TO (a slider on the screen)\n";
            }
            int from = int.Parse(parts[1]);
            int to = int.Parse(parts[2]);
            float y = SeekBar.TrackHeight / 2;
            bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, bar.PositionOf(from), y, 0));
            for (int step = 1; step <= 5; step++)
            {
                Wait(30);
                int progress = from + (to - from) * step / 5;
                bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, bar.PositionOf(progress), y, 0));
            }
            bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, bar.PositionOf(to), y, 0));
            return string.Empty;
        }

        private string Pick(string arg)
        {
            string[] parts = arg.Split(new[] { ' ' }, 2);
            Spinner picker = Find<Spinner>(parts[0]);
            if (picker == null || parts.Length < 2)
            {
                return "usage: pick ID ENTRY (a picker on the screen)\n";
            }
            for (int i = 0; i < picker.Count; i++)
            {
                if (picker.GetItemAtPosition(i).ToString() == parts[1])
                {
                    picker.SetSelection(i);
                    return string.Empty;
                }
            }
            return "no entry " + parts[1] + "\n";
        }

        /// <summary>
        /// Leaves the app, as the home button does.
        /// </summary>
        public void Stop()
        {
            if (!m_stopped)
            {
                m_stopped = true;
                m_activity.PerformStop();
            }
        }

        /// <summary>
        /// The screen as text: the tabs, each view of the content with its id name and state, and
        /// the alerts.
        /// </summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("tabs:");
            foreach (ActionBar.Tab t in m_activity.ActionBar.Tabs)
            {
                sb.Append(t == m_activity.ActionBar.SelectedTab ? " [" + t.Text + "]" : " " + t.Text);
            }
            sb.AppendLine();
            Describe(m_activity.Content, 0, true, sb);
            foreach (AlertDialog alert in m_activity.Dialogs)
            {
                sb.AppendLine("alert: " + alert.Title + " / " + alert.Message + " [" + alert.PositiveButtonText + "]");
            }
            return sb.ToString();
        }

        private void Describe(View view, int depth, bool shown, StringBuilder sb)
        {
            shown = shown && view.Visibility == ViewStates.Visible;
            string name = view.Id > 0 ? m_resources.GetResourceEntryName(view.Id, "Id") : null;
            if (name != null)
            {
                sb.Append(new string(' ', depth * 2)).Append(name).Append(' ').Append(view.GetType().Name);
                TextView text = view as TextView;
                if (text != null)
                {
                    sb.Append(" \"").Append(text.Text.Replace("\n", "\\n")).Append('"');
                    if (text.TextColor.HasValue)
                    {
                        sb.Append(" colour=").Append(m_resources.GetColorName(text.TextColor.Value));
                    }
                }
                ImageButton image = view as ImageButton;
                if (image != null && image.ImageResource != 0)
                {
                    sb.Append(" image=").Append(m_resources.GetResourceEntryName(image.ImageResource, "Drawable"));
                }
                SeekBar bar = view as SeekBar;
                if (bar != null)
                {
                    sb.Append(" progress=").Append(bar.Progress);
                }
                Spinner picker = view as Spinner;
                if (picker != null)
                {
                    sb.Append(" entries=[");
                    for (int i = 0; i < picker.Count; i++)
                    {
                        sb.Append(i > 0 ? ", " : string.Empty).Append(picker.GetItemAtPosition(i));
                    }
                    sb.Append("] selected=").Append(picker.SelectedItemPosition);
                }
                sb.Append(view.Enabled ? string.Empty : " disabled");
                sb.Append(view.Selected ? " selected" : string.Empty);
                sb.Append(shown ? string.Empty : " hidden");
                sb.AppendLine();
                depth++;
            }
            ViewGroup group = view as ViewGroup;
            if (group != null && !(view is Spinner))
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    Describe(group.GetChildAt(i), depth, shown, sb);
                }
            }
        }

        /// <summary>
        /// Leaves the app if it is still running.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
