/*
 * A SeekBar that ignores presses off the thumb, so tapping the track cannot make the value jump.
 * Only drags that start on the thumb reach the base SeekBar; other Down, Move and Up events are
 * consumed by returning true.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Remote_Droid
{
	/// <summary>
	/// Exposes the class to Java under this name so layout XML can reference it.
	/// </summary>
	[Register("NoSkipSeekBar")]
	public class NoSkipSeekBar : SeekBar
	{
		bool isDragging = false;

        /// <summary>
        /// Used by the runtime when it wraps an existing Java instance.
        /// </summary>
        public NoSkipSeekBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
        public NoSkipSeekBar (Context context) : base(context) { }
        public NoSkipSeekBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public NoSkipSeekBar (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		private bool isWithinThumb(MotionEvent e) 
        {
			return Thumb.Bounds.Contains((int)e.GetX(), (int)e.GetY());
		}

		public override bool OnTouchEvent (MotionEvent e)
        {
			if(!Enabled || Thumb == null)
				return base.OnTouchEvent(e);

			switch (e.Action) 
            {
                case MotionEventActions.Down:
					if (isWithinThumb (e)) 
                    {
						isDragging = true;
						return base.OnTouchEvent (e);
					} 
                    else 
                    {
						return true;
					}
		
				case MotionEventActions.Up:
					// A lift away from the thumb is consumed so it does not set progress, unless it
					// ends a drag from the thumb, which the base SeekBar must see to stop tracking.
					if (isDragging || isWithinThumb(e)) 
                    {
						isDragging = false;
						return base.OnTouchEvent (e);
					} 
                    else 
                    {
						return true;
					}

				case MotionEventActions.Move:
					if (!isDragging) 
                    {
						return true;
                    }

                    break;

				// Cancel reaches the base class without clearing isDragging, so a later Up still
				// passes through.
				case MotionEventActions.Cancel:
                    break;

				default:
					break;
			}
			return base.OnTouchEvent(e);
        }
	}
}
