/*
 * Offers volume up, volume down and mute buttons. OnCreateView binds them and gives up and down
 * TouchListeners that both carry Commands.volume. It then wires mute to issueCommand on Click and
 * applies the stored enable flag. OnResume calls RequestUpdate, which blanks the volume code
 * through DisplayNotifyValue and then requests it from the shared static controller.
 */
using System.Collections.Generic;

using Android.Content;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;

using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class VolumeFragment : Fragment
    {
        /// <summary>
        /// Static, so it is shared by every instance and set only by the constructor that takes a
        /// controller. The TouchListeners get the value it holds when OnCreateView runs.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;
        View m_VolumeView;
        ImageButton m_btnVolumeUp;
        ImageButton m_btnVolumeDown;
        ImageButton m_btnMute;
        bool m_enableButtons;
        List<NotifyCodes> m_updateList;

        public VolumeFragment()
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.volume);
        }

        public VolumeFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.volume);
            m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            m_VolumeView = inflater.Inflate(Resource.Layout.Volume, container, false);

            // Setup button control events
            m_btnVolumeUp = m_VolumeView.FindViewById<ImageButton>(Resource.Id.btnVolumeUp);
            m_btnVolumeDown = m_VolumeView.FindViewById<ImageButton>(Resource.Id.btnVolumeDown);
            m_btnMute = m_VolumeView.FindViewById<ImageButton>(Resource.Id.btnMute);
            // Up and down differ only in the argument, "1" for up and "-1" for down, and both pass
            // false; mute instead passes true to issueCommand.
            TouchListener touchListenerUp = new TouchListener(m_btnVolumeUp, m_remoteControl, Commands.volume, "1", false);
            m_btnVolumeUp.SetOnTouchListener(touchListenerUp);
            TouchListener touchListenerDown = new TouchListener(m_btnVolumeDown, m_remoteControl, Commands.volume, "-1", false);
            m_btnVolumeDown.SetOnTouchListener(touchListenerDown);
            m_btnMute.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.mute, "0", true);
            };

            // Reapplies a flag that was set before the view was created.
            EnableButtons = m_enableButtons;
            return m_VolumeView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.RequestUpdate();
        }

        public void RequestUpdate()
        {
            this.ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        /// <summary>
        /// Skips blanking when no device is selected. Otherwise the code goes to DisplayNotifyValue
        /// as the string "volume" with an empty value.
        /// </summary>
        private void ClearDisplay(List<NotifyCodes> notifyList)
        {
            PrirovoDevice device = m_remoteControl.GetSelectedDevice();
            if (device != null)
            {
                foreach (NotifyCodes notify in notifyList)
                {
                    m_remoteControl.DisplayNotifyValue(device.Remote, notify.ToString(), string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Stores the flag even before the buttons exist. The null check on m_btnVolumeUp covers
        /// all three buttons because OnCreateView binds them together.
        /// </summary>
        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set
            {
                m_enableButtons = value;
                if (m_btnVolumeUp != null)
                {
                    m_btnVolumeUp.Enabled = m_enableButtons;
                    m_btnVolumeDown.Enabled = m_enableButtons;
                    m_btnMute.Enabled = m_enableButtons;
                }
            }
        }
    }
}
