// Stand-in for Mono.Android (Xamarin's Android framework): views, touch dispatch, the layout
// inflater and the display. Only the members the app calls, each doing what Android does.
namespace Android.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Android.Content;
    using Android.Util;

    /// <summary>
    /// Imitates Android's views in managed code. LayoutInflater builds a View tree from a layout
    /// file by reflection, and ViewGroup keeps the children and finds them by id. A touch passes
    /// from DispatchTouchEvent to the listener, then to OnTouchEvent, which turns a down and an up
    /// into a Click.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3
    }

    /// <summary>
    /// A touch at a point of a view, in the view's own coordinates.
    /// </summary>
    public class MotionEvent
    {
        private float m_x;
        private float m_y;

        public MotionEventActions Action { get; private set; }

        /// <summary>
        /// This stub drops downTime, eventTime and metaState, unlike Android, which keeps them in
        /// the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action, m_x = x, m_y = y };
        }

        public float GetX() { return m_x; }

        public float GetY() { return m_y; }
    }

    /// <summary>
    /// One element of the screen.
    /// </summary>
    public class View : Java.Lang.Object
    {
        private IOnTouchListener m_touchListener;
        private bool m_enabled = true;
        private bool m_pressed;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public View(Context context) : this(context, null) { }

        public View(Context context, IAttributeSet attrs)
        {
            Context = context;
            Id = -1;
            if (attrs != null)
            {
                string id = attrs.GetAttributeValue(LayoutInflater.AndroidNs, "id");
                if (id != null)
                {
                    Id = Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "Id");
                }
                string visibility = attrs.GetAttributeValue(LayoutInflater.AndroidNs, "visibility");
                if (visibility != null)
                {
                    Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
                }
            }
        }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        public Context Context { get; private set; }

        public Android.Content.Res.Resources Resources
        {
            get { return Android.Content.Res.Resources.App; }
        }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public virtual bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool Selected { get; set; }

        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            m_touchListener = listener;
        }

        /// <summary>
        /// A touch goes to the listener first when the view is enabled; what it leaves goes to
        /// OnTouchEvent.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (m_touchListener != null && Enabled && m_touchListener.OnTouch(this, e))
            {
                return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>
        /// A clickable view: a down then an up while enabled performs a click. A disabled clickable
        /// view still takes the touch.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (Click == null && !(this is Android.Widget.Button) && !(this is Android.Widget.ImageButton))
            {
                return false;
            }
            if (!Enabled)
            {
                m_pressed = false;
                return true;
            }
            // Move is ignored and no point is checked, so an up after the finger leaves the view
            // still clicks. Android drops the press once a move leaves the view's bounds.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    m_pressed = true;
                    break;
                case MotionEventActions.Up:
                    if (m_pressed)
                    {
                        m_pressed = false;
                        // Android posts this click to run after the touch event; here it runs
                        // inside it.
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    m_pressed = false;
                    break;
            }
            return true;
        }

        public bool PerformClick()
        {
            EventHandler click = Click;
            if (click == null)
            {
                return false;
            }
            click(this, EventArgs.Empty);
            return true;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }
    }

    /// <summary>
    /// A view that holds other views.
    /// </summary>
    public class ViewGroup : View
    {
        private readonly List<View> m_children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount
        {
            get { return m_children.Count; }
        }

        public View GetChildAt(int index)
        {
            return m_children[index];
        }

        public void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent.");
            }
            m_children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (m_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (View child in m_children)
            {
                child.Parent = null;
            }
            m_children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (View child in m_children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Builds views from a layout file: Resources/layout/NAME.axml, where NAME is the R name of the
    /// layout id.
    /// </summary>
    public class LayoutInflater
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Context m_context;

        public LayoutInflater(Context context)
        {
            m_context = context;
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            Android.Content.Res.Resources res = Android.Content.Res.Resources.App;
            string name = res.GetResourceEntryName(resource, "Layout");
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x"));
            }
            XmlDocument doc = res.LoadXml(System.IO.Path.Combine("Resources", "layout", name + ".axml"));
            View view = Create(doc.DocumentElement);
            // When attachToRoot is false, root is not used at all. Android still uses it to give
            // the new view its layout parameters.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Create(XmlElement element)
        {
            // Every element is taken as a view class here, so include, merge and fragment elements
            // fail, unlike Android's inflater.
            Type type = FindViewType(element.LocalName);
            View view = (View)Activator.CreateInstance(type, m_context, new AttributeSet(element));
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        /// <summary>
        /// An Android view class by its simple name, or an app class by its Register name or full
        /// name.
        /// </summary>
        private static Type FindViewType(string name)
        {
            Type type = typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            if (type == null)
            {
                type = Android.Content.Res.Resources.App.Assembly.GetTypes().FirstOrDefault(t =>
                    t.FullName == name || t.GetCustomAttributes(typeof(Android.Runtime.RegisterAttribute), false)
                        .Cast<Android.Runtime.RegisterAttribute>().Any(a => a.Name == name));
            }
            if (type == null)
            {
                throw new InvalidOperationException("Binary XML: error inflating class " + name);
            }
            return type;
        }

        private class AttributeSet : IAttributeSet
        {
            private readonly XmlElement m_element;

            public AttributeSet(XmlElement element)
            {
                m_element = element;
            }

            public string GetAttributeValue(string ns, string name)
            {
                XmlAttribute attr = m_element.GetAttributeNode(name, ns);
                return attr == null ? null : attr.Value;
            }
        }
    }

    /// <summary>
    /// The screen: its size and density in pixels and its rotation.
    /// </summary>
    public class Display
    {
        public Display(int widthPixels, int heightPixels, float dpi, SurfaceOrientation rotation)
        {
            Metrics = new DisplayMetrics { WidthPixels = widthPixels, HeightPixels = heightPixels, Xdpi = dpi, Ydpi = dpi };
            Rotation = rotation;
        }

        /// <summary>
        /// The display the host runs the app on.
        /// </summary>
        public static Display Current { get; set; }

        public DisplayMetrics Metrics { get; private set; }

        public SurfaceOrientation Rotation { get; private set; }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Metrics.WidthPixels;
            outMetrics.HeightPixels = Metrics.HeightPixels;
            outMetrics.Xdpi = Metrics.Xdpi;
            outMetrics.Ydpi = Metrics.Ydpi;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }
}
