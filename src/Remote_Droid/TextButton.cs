/*
 * A TextView used as a button whose text color follows three flags. While hidden, the color is
 * left alone; otherwise a disabled button gets text_disabled, and an enabled one gets
 * text_highlighted or text_normal depending on the highlight flag. The Highlighted and Enabled
 * setters make the same choice, so setting them in either order gives the same result.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Remote_Droid
{
	[Register("TextButton")]
    public class TextButton : TextView
    {
        private bool m_hidden;
        private bool m_highlighted;
        /// <summary>
        /// Starts false, so the Enabled getter reports false until the setter runs, even though the
        /// base view starts enabled.
        /// </summary>
        private bool m_enabled;

        public TextButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public TextButton(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) { }

        public TextButton(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public TextButton(Context context)
            : base(context) { }

        public bool Hidden
        {
            get
            {
                return m_hidden;
            }

            set
            {
                m_hidden = value;
                if (m_hidden)
                {
                    // m_hidden is already true at this point, so this call disables the view
                    // without touching its color.
                    Enabled = false;
                    this.Visibility = Android.Views.ViewStates.Invisible;
                }
                else
                {
                    // Unhiding neither re-enables nor recolors the view; set Enabled afterwards to
                    // restore its state and color.
                    this.Visibility = Android.Views.ViewStates.Visible;
                }
            }
        }

        public bool Highlighted
        {
            get
            {
                return m_highlighted;
            }

            set
            {
                m_highlighted = value;
                // While hidden, the flag is only stored; it takes effect at the next Enabled or
                // Highlighted set after unhiding.
                if (!m_hidden)
                {
                    if (m_enabled)
                    {
                        if (m_highlighted)
                        {
                            SetTextColor(this.Resources.GetColor(Resource.Color.text_highlighted));
                        }
                        else
                        {
                            SetTextColor(this.Resources.GetColor(Resource.Color.text_normal));
                        }
                    }
                    else
                    {
                       SetTextColor(this.Resources.GetColor(Resource.Color.text_disabled));
                    }
                }
            }
        }

        public override bool Enabled
        {
            get
            {
                return m_enabled;
            }

            set
            {
                m_enabled = value;
                // Keeps the Android view's own enabled state, which governs click handling, in
                // step with the field.
                base.Enabled = value;

                if (!m_hidden)
                {
                    if (m_enabled)
                    {
                        if (m_highlighted)
                        {
                            SetTextColor(this.Resources.GetColor(Resource.Color.text_highlighted));
                        }
                        else
                        {
                            SetTextColor(this.Resources.GetColor(Resource.Color.text_normal));
                        }
                    }
                    else
                    {
                        SetTextColor(this.Resources.GetColor(Resource.Color.text_disabled));
                    }
                }
            }
        }
    }
}
