// Stand-in for Mono.Android (Xamarin's Android framework): the widgets the app's layouts and code
// use. Only the members the app calls, each doing what Android does for them.
namespace Android.Widget
{
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using Android.Graphics;
    using Android.Util;
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// A text; android:text sets it, resolving @string/ names.
    /// </summary>
    public class TextView : View
    {
        public TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public TextView(Context context) : this(context, null) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = string.Empty;
            string text = attrs == null ? null : attrs.GetAttributeValue(LayoutInflater.AndroidNs, "text");
            if (text != null)
            {
                Text = text.StartsWith("@string/") ? Resources.GetString(Resources.GetIdentifier(text.Substring(8), "String")) : text;
            }
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        public string Text { get; set; }

        /// <summary>
        /// The colour last set, or null while the theme's default stands.
        /// </summary>
        public Color? TextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// A button showing a drawable.
    /// </summary>
    public class ImageButton : View
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The drawable's id, 0 for none.
        /// </summary>
        public int ImageResource { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }

    /// <summary>
    /// A slider from 0 to Max, laid out TrackWidth pixels wide with its thumb centred on the
    /// progress. A touch on the track moves the progress there, and a drag follows the finger.
    /// </summary>
    public class SeekBar : View
    {
        /// <summary>
        /// The track is a fixed 200 pixels wide in this stub, so progress maps to x and touch x
        /// maps back to progress on that width. Android's SeekBar instead spans the view's laid-out
        /// width less its padding.
        /// </summary>
        public const int TrackWidth = 200;
        public const int TrackHeight = 40;
        public const int ThumbHalfWidth = 10;
        private readonly Android.Graphics.Drawables.Drawable m_thumb = new Android.Graphics.Drawables.Drawable();
        private int m_progress;
        private bool m_dragging;

        public SeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public SeekBar(Context context) : this(context, null) { }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Max = 100;
            Progress = 0;
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public int Max { get; set; }

        public Android.Graphics.Drawables.Drawable Thumb
        {
            get { return m_thumb; }
        }

        public int Progress
        {
            get { return m_progress; }
            set { SetProgress(value, false); }
        }

        /// <summary>
        /// The x of a progress value on the track.
        /// </summary>
        public int PositionOf(int progress)
        {
            return progress * TrackWidth / Max;
        }

        private void SetProgress(int value, bool fromUser)
        {
            value = Math.Max(0, Math.Min(Max, value));
            int x = PositionOf(value);
            m_thumb.Bounds = new Rect(x - ThumbHalfWidth, 0, x + ThumbHalfWidth, TrackHeight);
            if (value != m_progress)
            {
                m_progress = value;
                EventHandler<ProgressChangedEventArgs> changed = ProgressChanged;
                if (changed != null)
                {
                    changed(this, new ProgressChangedEventArgs(fromUser));
                }
            }
        }

        private void TrackTouch(MotionEvent e)
        {
            SetProgress((int)Math.Round(e.GetX() * Max / TrackWidth), true);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
            {
                return false;
            }
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    StartDrag();
                    TrackTouch(e);
                    break;
                case MotionEventActions.Move:
                    if (!m_dragging)
                    {
                        StartDrag();
                    }
                    TrackTouch(e);
                    break;
                case MotionEventActions.Up:
                    if (m_dragging)
                    {
                        TrackTouch(e);
                        StopDrag();
                    }
                    else
                    {
                        StartDrag();
                        TrackTouch(e);
                        StopDrag();
                    }
                    break;
                case MotionEventActions.Cancel:
                    if (m_dragging)
                    {
                        StopDrag();
                    }
                    break;
            }
            return true;
        }

        private void StartDrag()
        {
            m_dragging = true;
            EventHandler<StartTrackingTouchEventArgs> start = StartTrackingTouch;
            if (start != null)
            {
                start(this, new StartTrackingTouchEventArgs());
            }
        }

        private void StopDrag()
        {
            m_dragging = false;
            EventHandler<StopTrackingTouchEventArgs> stop = StopTrackingTouch;
            if (stop != null)
            {
                stop(this, new StopTrackingTouchEventArgs());
            }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(bool fromUser)
            {
                FromUser = fromUser;
            }

            public bool FromUser { get; private set; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
        }
    }

    /// <summary>
    /// Shows items of an adapter and keeps one selected.
    /// </summary>
    public class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }
    }

    /// <summary>
    /// A picker. ItemSelected is raised from the UI loop when the selected position changes; an
    /// adapter that gains items while nothing is selected selects the first.
    /// </summary>
    public class Spinner : AdapterView
    {
        private ArrayAdapter m_adapter;
        private int m_selected = InvalidPosition;
        private int m_reported = InvalidPosition;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public ArrayAdapter Adapter
        {
            get { return m_adapter; }
            set
            {
                if (m_adapter != null)
                {
                    m_adapter.Changed -= OnDataChanged;
                }
                m_adapter = value;
                m_selected = InvalidPosition;
                // A null adapter throws here, unlike Android, whose Spinner accepts null and
                // clears its items.
                m_adapter.Changed += OnDataChanged;
                OnDataChanged();
            }
        }

        public int SelectedItemPosition
        {
            get { return m_selected; }
        }

        public int Count
        {
            get { return m_adapter == null ? 0 : m_adapter.Count; }
        }

        public object GetItemAtPosition(int position)
        {
            return m_adapter.GetItem(position);
        }

        public void SetSelection(int position)
        {
            if (position >= 0 && position < Count)
            {
                m_selected = position;
                ReportSelection();
            }
        }

        private void OnDataChanged()
        {
            if (Count == 0)
            {
                m_selected = InvalidPosition;
            }
            else if (m_selected == InvalidPosition || m_selected >= Count)
            {
                m_selected = 0;
            }
            ReportSelection();
        }

        /// <summary>
        /// Posts ItemSelected to the UI loop, which raises it there if the position then differs
        /// from the last one raised.
        /// </summary>
        private void ReportSelection()
        {
            Android.OS.Looper.Post(() =>
            {
                if (m_selected == m_reported)
                {
                    return;
                }
                m_reported = m_selected;
                EventHandler<ItemSelectedEventArgs> selected = ItemSelected;
                if (m_selected != InvalidPosition && selected != null)
                {
                    selected(this, new ItemSelectedEventArgs(m_selected));
                }
            });
        }
    }

    /// <summary>
    /// A list of items for a picker; changes reach the pickers that show it.
    /// </summary>
    public class ArrayAdapter : Java.Lang.Object
    {
        private readonly System.Collections.IList m_items;

        /// <summary>
        /// This stub ignores the context and the item layout id, where Android inflates that layout
        /// for each item's view.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, System.Collections.IList objects)
        {
            m_items = objects;
        }

        internal event Action Changed;

        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// This does nothing in this stub, where Android keeps the layout to inflate for drop-down
        /// rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }

        public Java.Lang.Object GetItem(int position)
        {
            // This stub returns a new Java string built from the item's text, where Android
            // returns the stored item itself.
            return new Java.Lang.String(m_items[position].ToString());
        }

        public void Add(Java.Lang.Object item)
        {
            // This stub stores the item's text rather than the item, unlike Android, which adds
            // the object itself to the list.
            m_items.Add(item.ToString());
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            m_items.Clear();
            NotifyDataSetChanged();
        }

        public void NotifyDataSetChanged()
        {
            Action changed = Changed;
            if (changed != null)
            {
                changed();
            }
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (System.Collections.IList)objects) { }

        public new T GetItem(int position)
        {
            // The item is rebuilt from its stored text by type conversion, where Android returns
            // the stored T unchanged. A type that cannot be converted from a string throws here.
            return (T)Convert.ChangeType(base.GetItem(position).ToString(), typeof(T));
        }

        public void Add(T item)
        {
            base.Add(new Java.Lang.String(item.ToString()));
        }
    }
}

namespace Android
{
    /// <summary>
    /// Android's own resources.
    /// </summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Java.Lang
{
    public class String : Object
    {
        private readonly string m_value;

        public String(string value) { m_value = value; }

        public override string ToString() { return m_value; }
    }
}
