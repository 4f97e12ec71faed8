// Stand-in for Mono.Android (Xamarin's Android framework): the activity and its lifecycle,
// fragments and their manager, action bar tabs and alert dialogs. Only the members the app calls,
// each doing what Android does for them.
namespace Android.App
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.OS;
    using Android.Views;

    /// <summary>
    /// Imitates Android's activity, fragment, action bar tab and alert dialog classes in managed
    /// code. The lifecycle moves only when a host calls the Perform methods, and fragments follow
    /// the activity's state through FragmentManager.MoveTo. Tab selection and dialogs act on lists
    /// the activity keeps.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public static class Application
    {
        private static readonly Context s_context = new Context();

        /// <summary>
        /// The application's context.
        /// </summary>
        public static Context Context
        {
            get { return s_context; }
        }
    }

    /// <summary>
    /// One screen of the app. The host drives its lifecycle through the Perform methods, in
    /// Android's order; fragments follow the activity's state.
    /// </summary>
    public class Activity : Context, IWindowManager
    {
        private readonly FragmentManager m_fragments;
        private readonly ActionBar m_actionBar;
        private readonly FrameLayoutRoot m_content;
        private readonly List<AlertDialog> m_dialogs = new List<AlertDialog>();

        public Activity()
        {
            m_fragments = new FragmentManager(this);
            m_actionBar = new ActionBar(this);
            m_content = new FrameLayoutRoot(this);
        }

        public FragmentManager FragmentManager
        {
            get { return m_fragments; }
        }

        public ActionBar ActionBar
        {
            get { return m_actionBar; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return new LayoutInflater(this); }
        }

        public Android.Content.PM.PackageManager PackageManager
        {
            get { return new Android.Content.PM.PackageManager(); }
        }

        public string PackageName
        {
            get { return Resources.PackageName; }
        }

        public IWindowManager WindowManager
        {
            get { return this; }
        }

        Display IWindowManager.DefaultDisplay
        {
            get { return Display.Current; }
        }

        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>
        /// The window's content: the view set by SetContentView.
        /// </summary>
        public ViewGroup Content
        {
            get { return m_content; }
        }

        /// <summary>
        /// The alerts on the screen, oldest first.
        /// </summary>
        public IList<AlertDialog> Dialogs
        {
            get { return m_dialogs; }
        }

        public void SetContentView(int layoutResId)
        {
            m_content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResId, m_content, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return m_content.FindViewById<T>(id);
        }

        /// <summary>
        /// Runs the action now on the UI thread, or queues it for the UI loop from another thread.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.IsMainThread)
            {
                action();
            }
            else
            {
                Looper.Post(action);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnStop() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }

        public void PerformCreate(Bundle savedInstanceState)
        {
            m_fragments.MoveTo(Fragment.Created);
            OnCreate(savedInstanceState);
            m_fragments.MoveTo(Fragment.ActivityCreated);
        }

        public void PerformStart()
        {
            OnStart();
            m_fragments.MoveTo(Fragment.Started);
        }

        public void PerformResume()
        {
            OnResume();
            m_fragments.MoveTo(Fragment.Resumed);
        }

        /// <summary>
        /// Leaving the app: the state is saved (the activity's, then its fragments'), the
        /// fragments stop, then the activity.
        /// </summary>
        public Bundle PerformStop()
        {
            Bundle outState = new Bundle();
            OnSaveInstanceState(outState);
            m_fragments.SaveAll();
            // Nothing calls OnPause here, so leaving goes straight to OnStop for the fragments and
            // the activity, while Android calls onPause before onStop.
            m_fragments.MoveTo(Fragment.ActivityCreated);
            OnStop();
            return outState;
        }

        /// <summary>
        /// Coming back to a stopped app.
        /// </summary>
        public void PerformRestart()
        {
            OnRestart();
            PerformStart();
            PerformResume();
        }

        private class FrameLayoutRoot : ViewGroup
        {
            public FrameLayoutRoot(Context context) : base(context) { }
        }
    }

    /// <summary>
    /// A part of an activity's screen with its own lifecycle.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ActivityCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        internal int State;
        internal int ContainerId;
        internal FragmentManager Manager;

        public Activity Activity
        {
            get { return Manager == null ? null : Manager.Activity; }
        }

        public FragmentManager FragmentManager
        {
            get { return Manager; }
        }

        /// <summary>
        /// This stub returns the app's resources even when the fragment is not added, unlike
        /// Android, which throws IllegalStateException for a fragment not attached to an activity.
        /// </summary>
        public Android.Content.Res.Resources Resources
        {
            get { return Android.Content.Res.Resources.App; }
        }

        public bool IsAdded { get; internal set; }

        public bool RetainInstance { get; set; }

        public string Tag { get; internal set; }

        public View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnStop() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
    }

    /// <summary>
    /// Keeps an activity's fragments and moves them through their lifecycle with it.
    /// </summary>
    public class FragmentManager
    {
        private readonly List<Fragment> m_added = new List<Fragment>();
        private int m_state = Fragment.Initializing;

        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; private set; }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>
        /// In this stub a null tag matches the last added fragment that has no tag, while Android
        /// returns null for a null tag.
        /// </summary>
        public Fragment FindFragmentByTag(string tag)
        {
            return m_added.LastOrDefault(f => f.Tag == tag);
        }

        public Fragment FindFragmentById(int id)
        {
            return m_added.LastOrDefault(f => f.ContainerId == id && id != 0);
        }

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            if (fragment.IsAdded)
            {
                throw new InvalidOperationException("Fragment already added: " + fragment);
            }
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.IsAdded = true;
            m_added.Add(fragment);
            Move(fragment, m_state);
        }

        internal void Remove(Fragment fragment)
        {
            if (!m_added.Remove(fragment))
            {
                return;
            }
            if (fragment.State >= Fragment.Started)
            {
                fragment.OnStop();
            }
            if (fragment.View != null && fragment.View.Parent != null)
            {
                fragment.View.Parent.RemoveView(fragment.View);
            }
            fragment.View = null;
            fragment.IsAdded = false;
            fragment.State = Fragment.Initializing;
        }

        internal void MoveTo(int state)
        {
            m_state = state;
            foreach (Fragment fragment in m_added.ToList())
            {
                Move(fragment, state);
            }
        }

        /// <summary>
        /// Each fragment saves into a fresh bundle that is then dropped, and Move passes null to
        /// OnCreate, OnCreateView and OnActivityCreated. Android instead gives a recreated fragment
        /// back its saved state.
        /// </summary>
        internal void SaveAll()
        {
            foreach (Fragment fragment in m_added.ToList())
            {
                fragment.OnSaveInstanceState(new Bundle());
            }
        }

        private void Move(Fragment f, int target)
        {
            if (f.State < Fragment.Created && target >= Fragment.Created)
            {
                f.State = Fragment.Created;
                f.OnCreate(null);
            }
            if (f.State < Fragment.ActivityCreated && target >= Fragment.ActivityCreated)
            {
                f.State = Fragment.ActivityCreated;
                ViewGroup container = null;
                if (f.ContainerId != 0)
                {
                    container = Activity.FindViewById<ViewGroup>(f.ContainerId);
                    if (container == null)
                    {
                        throw new ArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " for fragment " + f.GetType().Name);
                    }
                }
                f.View = f.OnCreateView(Activity.LayoutInflater, container, null);
                if (f.View != null && container != null)
                {
                    container.AddView(f.View);
                }
                f.OnActivityCreated(null);
            }
            if (f.State < Fragment.Started && target >= Fragment.Started)
            {
                f.State = Fragment.Started;
                f.OnStart();
            }
            if (f.State < Fragment.Resumed && target >= Fragment.Resumed)
            {
                f.State = Fragment.Resumed;
                f.OnResume();
            }
            if (f.State > target && target < Fragment.Started)
            {
                if (f.State >= Fragment.Started)
                {
                    f.OnStop();
                }
                f.State = target;
            }
        }
    }

    /// <summary>
    /// Adds and removes fragments together when committed.
    /// </summary>
    public class FragmentTransaction
    {
        private readonly FragmentManager m_manager;
        private readonly List<Action> m_ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            m_manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            m_ops.Add(() => m_manager.Add(fragment, 0, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            m_ops.Add(() => m_manager.Add(fragment, containerViewId, null));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            m_ops.Add(() => m_manager.Remove(fragment));
            return this;
        }

        /// <summary>
        /// Here the operations run at once inside Commit, the transaction can be committed again,
        /// and 0 is returned. Android runs a commit later on the main thread, throws on a second
        /// commit, and returns a negative number when nothing went on the back stack.
        /// </summary>
        public int Commit()
        {
            foreach (Action op in m_ops)
            {
                op();
            }
            m_ops.Clear();
            return 0;
        }
    }

    public enum ActionBarNavigationMode
    {
        Standard = 0,
        List = 1,
        Tabs = 2
    }

    /// <summary>
    /// The bar of tabs. The first tab added is selected; a selection calls the old tab's
    /// TabUnselected and the new tab's TabSelected with one transaction, committed after both.
    /// </summary>
    public class ActionBar
    {
        private readonly Activity m_activity;
        private readonly List<Tab> m_tabs = new List<Tab>();

        internal ActionBar(Activity activity)
        {
            m_activity = activity;
        }

        public ActionBarNavigationMode NavigationMode { get; set; }

        public Tab SelectedTab { get; private set; }

        public IList<Tab> Tabs
        {
            get { return m_tabs.AsReadOnly(); }
        }

        public Tab NewTab()
        {
            return new Tab(this);
        }

        public void AddTab(Tab tab)
        {
            m_tabs.Add(tab);
            if (m_tabs.Count == 1)
            {
                SelectTab(tab);
            }
        }

        /// <summary>
        /// NavigationMode is never checked here, and reselecting the current tab does nothing.
        /// Android selects tabs and raises their events only in Tabs mode, and raises TabReselected
        /// for the current tab.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            if (SelectedTab == tab)
            {
                return;
            }
            FragmentTransaction ft = m_activity.FragmentManager.BeginTransaction();
            if (SelectedTab != null)
            {
                SelectedTab.Raise(false, ft);
            }
            SelectedTab = tab;
            tab.Raise(true, ft);
            ft.Commit();
        }

        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction ft)
            {
                FragmentTransaction = ft;
            }

            public FragmentTransaction FragmentTransaction { get; private set; }
        }

        public class Tab : Java.Lang.Object
        {
            private readonly ActionBar m_bar;

            internal Tab(ActionBar bar)
            {
                m_bar = bar;
            }

            public event EventHandler<TabEventArgs> TabSelected;

            public event EventHandler<TabEventArgs> TabUnselected;

            public string Text { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public void Select()
            {
                m_bar.SelectTab(this);
            }

            /// <summary>
            /// Raises TabSelected or TabUnselected.
            /// </summary>
            internal void Raise(bool selected, FragmentTransaction ft)
            {
                EventHandler<TabEventArgs> handler = selected ? TabSelected : TabUnselected;
                if (handler != null)
                {
                    handler(this, new TabEventArgs(ft));
                }
            }
        }
    }

    /// <summary>
    /// An alert on the screen until it is dismissed.
    /// </summary>
    public class AlertDialog
    {
        private readonly Activity m_owner;
        private EventHandler<DialogClickEventArgs> m_positive;

        private AlertDialog(Activity owner)
        {
            m_owner = owner;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string PositiveButtonText { get; private set; }

        /// <summary>
        /// Taps the positive button: its handler runs, then the alert goes.
        /// </summary>
        public void ClickPositive()
        {
            if (m_positive != null)
            {
                m_positive(this, new DialogClickEventArgs(-1));
            }
            Dismiss();
        }

        public void Dismiss()
        {
            m_owner.Dialogs.Remove(this);
        }

        public class Builder
        {
            private readonly AlertDialog m_dialog;

            /// <summary>
            /// In this stub any Context that is not an Activity throws InvalidCastException, while
            /// Android's builder accepts any Context.
            /// </summary>
            public Builder(Context context)
            {
                m_dialog = new AlertDialog((Activity)context);
            }

            public Builder SetTitle(string title)
            {
                m_dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                m_dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                m_dialog.PositiveButtonText = text;
                m_dialog.m_positive = handler;
                return this;
            }

            /// <summary>
            /// Each call shows the same dialog object and adds it to Dialogs once more. Android's
            /// Builder.show creates a new dialog every time.
            /// </summary>
            public AlertDialog Show()
            {
                m_dialog.m_owner.Dialogs.Add(m_dialog);
                return m_dialog;
            }
        }
    }
}

namespace Android.Content
{
    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; private set; }
    }
}
