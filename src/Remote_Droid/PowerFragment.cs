/*
 * Shows a single power button that sends one of two commands depending on the last stored power
 * state. PowerState connects the parts: its setter records whether the value is exactly "On" and
 * swaps the button image, and its getter turns the flag back into "On" or "Off".
 * OnSaveInstanceState stores that string under "z1Power" for OnCreateView to read back. OnResume
 * calls RequestUpdate, which blanks and then requests the power code through the shared static
 * controller.
 */
using System;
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
    public class PowerFragment : Fragment
    {
        static MiviLio.MiviLio m_remoteControl;
        View m_PowerView;
        ImageButton m_btnPowerOn;
        /// <summary>
        /// Decides which command the button sends. It defaults to false, so before any state is
        /// stored a press sends power_on.
        /// </summary>
        bool m_z1PowerOn;
        List<NotifyCodes> m_updateList;

        public PowerFragment()
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.power);
        }

        public PowerFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.power);
            m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Both branches run before m_btnPowerOn is bound, so they set only m_z1PowerOn and
            // leave the image unchanged until PowerState is set again.
            if (savedInstanceState != null)
            {
                // Recall values we want to persist.
                this.PowerState = savedInstanceState.GetString("z1Power");
            }
            else
            {
                // Set initial default values.
                this.PowerState = string.Empty;
            }
            
            m_PowerView = inflater.Inflate(Resource.Layout.Power, container, false);

            // Setup button control events
            m_btnPowerOn = m_PowerView.FindViewById<ImageButton>(Resource.Id.btnPowerOn);
            m_btnPowerOn.Click += delegate
            {
                // Sends the opposite of the stored state: power_off when the flag is on, power_on
                // otherwise.
                if (m_z1PowerOn)
                {
                    m_remoteControl.issueCommand(Commands.power_off, "0", true);
                }
                else
                {
                    m_remoteControl.issueCommand(Commands.power_on, "0", true);
                }
            };
            return m_PowerView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutString("z1Power", this.PowerState);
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
        /// The comparison is exact and case-sensitive: "On" sets the flag, while "on", "Off" or an
        /// empty string clear it. The image is updated only after OnCreateView has bound the
        /// button.
        /// </summary>
        public string PowerState
        {
            get { return m_z1PowerOn ? "On" : "Off"; }
            set
            {
                m_z1PowerOn = value.Equals("On");
                if (m_btnPowerOn != null)
                {
                    if (m_z1PowerOn)
                    {
                        m_btnPowerOn.SetImageResource(Resource.Drawable.PowerOnBtn);
                    }
                    else
                    {
                        m_btnPowerOn.SetImageResource(Resource.Drawable.PowerOffBtn);
                    }
                }
            }
        }
    }
}
