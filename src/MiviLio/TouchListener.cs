/*
 * Turns press-and-hold on an ImageButton into a repeatable remote command. A touch down starts the
 * command through the shared MiviLio object and highlights the button. Lifting the finger, or a
 * cancelled gesture, stops the repeat timer and clears the highlight.
 */
using System;

using Android.Views;
using Android.Widget;
using LormeRio;
using Android.Util;

namespace MiviLio
{
    public class TouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        MiviLio m_remoteControl;
        Commands m_command;
        String m_value;
        Boolean m_requestAck;
        ImageButton m_button;

        public TouchListener(ImageButton btn, MiviLio remoteControl, Commands command, String value, Boolean requestAck = false)
        {
            m_remoteControl = remoteControl;
            m_command = command;
            m_value = value;
            m_requestAck = requestAck;
            m_button = btn;
        }

        #region View.IOnTouchListener
        /// <summary>
        /// Returns true for down, up and cancel, which consumes them so the button's own touch
        /// handling does not run; other actions, such as moves, return false.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            var handled = false;

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    m_remoteControl.issueRepeatableCommand(m_command, m_value, m_requestAck);
                    m_button.Selected = true;
                    handled = true;
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    m_remoteControl.CancelRepeatTimer();
                    m_button.Selected = false;
                    handled = true;
                    break;
            }

            return handled;
        }
        #endregion
    }
}
