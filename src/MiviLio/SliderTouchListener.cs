/*
 * Touch listener for a SeekBar that stops taps and drags starting away from the thumb from moving
 * the value. Returning true consumes an event so the SeekBar never sees it; returning false passes
 * it on. Down is always consumed and only records whether the press began on the thumb; later Move
 * and Up events pass through only while that drag is active.
 */
using System;

using Android.Views;
using Android.Widget;

namespace MiviLio
{
	public class SliderTouchListener : Java.Lang.Object, View.IOnTouchListener
	{
        /// <summary>
        /// Drag state is kept per instance, so each slider needs its own listener.
        /// </summary>
        private bool isDragging = false;

		public SliderTouchListener (){}

        public bool OnTouch(View v, MotionEvent e)
        {
            bool result = false;
            // Throws InvalidCastException if the listener is attached to anything other than a
            // SeekBar.
            SeekBar slider = (SeekBar)v;

            if (!slider.Enabled || slider.Thumb == null) 
            {
                result = false;
            }
            else
            {
	            switch (e.Action) 
                {
                    case MotionEventActions.Down:
                        if (isWithinThumb(slider, e))
                        {
                            isDragging = true;
                        }

                        result = true;
                        break;

                    case MotionEventActions.Up:
                        // A lift that ends a drag from the thumb, wherever it lands, is passed on
                        // so the SeekBar stops tracking.
					    if (isDragging || isWithinThumb(slider, e))
                        {
                            result = false;
					    }
                        else
                        {
                            result = true;
					}
                        isDragging = false;

                        break;

                    case MotionEventActions.Move:
					    
                        if (!isDragging)        
                    {
                            result = true;
                        }
                        break;

                    // isDragging is not cleared here; only the next Up clears it.
                    case MotionEventActions.Cancel:
                        result = false;
                        break;

				    default:
                        break;
			    }
            }

            return result;
		}

        private bool isWithinThumb(SeekBar slider, MotionEvent e)
        {
            return slider.Thumb.Bounds.Contains((int)e.GetX(), (int)e.GetY());
        }
    }
}
