/*
 * Shows a loudness value and a button that sends the loudness command through a MiviLio remote
 * control held in a static field shared by every instance. OnCreateView inflates the layout, wires
 * the button and reapplies the saved enable flag. On each resume, RequestUpdate blanks the shown
 * value for the selected device and asks the remote for a new one. The text is kept in the bundle
 * under the key "loudness".
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using LormeRio;
using MiviLio;

namespace Remote_Droid {
    public class LoudnessFragment : Fragment {
        // Member Variables
        static MiviLio.MiviLio m_remoteControl = null;
        View m_LoudnessView = null;
        bool m_enableButtons;
        ImageButton m_btnLoudness;
        TextView m_txtLoudness;
        /// <summary>
        /// Codes cleared and requested together on every update; here only loudness.
        /// </summary>
        private List<NotifyCodes> m_updateList;

        // Constructors

        public LoudnessFragment() {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.loudness);
        }

        public LoudnessFragment(MiviLio.MiviLio remoteControl) {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.loudness);
            m_remoteControl = remoteControl;
        }

        // Methods

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);

            if (savedInstanceState != null) {
                CurrentLoudness = savedInstanceState.GetString("loudness");
            } else {
                CurrentLoudness = string.Empty;
            }
            m_LoudnessView = inflater.Inflate(Resource.Layout.Loudness_Main, container, false);

            m_btnLoudness = m_LoudnessView.FindViewById<ImageButton>(Resource.Id.btnLoudness);
            m_txtLoudness = m_LoudnessView.FindViewById<TextView>(Resource.Id.txtLoudness);

            // Sends the loudness command with the fixed argument "0" and the flag true on each
            // click.
            m_btnLoudness.Click += (e, v) => { m_remoteControl.issueCommand(Commands.loudness, "0", true); };

            // Set member variables
            EnableButtons = m_enableButtons;

            return m_LoudnessView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState) {
            savedInstanceState.PutString("loudness", CurrentLoudness);
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnResume() {
            base.OnResume();
            RequestUpdate();
        }

        /// <summary>
        /// Runs on every OnResume; clearing comes first, and the request goes out whether or not a
        /// device is selected.
        /// </summary>
        public void RequestUpdate() {
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        private void ClearDisplay(List<NotifyCodes> notifyList) {
            // Blanks each code's display entry on the selected device's Remote, keyed by the enum
            // name such as "loudness"; does nothing when GetSelectedDevice returns null.
            PrirovoDevice CurrentDevice = m_remoteControl.GetSelectedDevice();

            if (CurrentDevice != null) {
                foreach (NotifyCodes notifyCode in notifyList) {
                    m_remoteControl.DisplayNotifyValue(CurrentDevice.Remote, notifyCode.ToString(), string.Empty, true);
                }
            }
        }

        // Properties

        public string CurrentLoudness {
            get {
                return (m_txtLoudness != null) ? m_txtLoudness.Text : string.Empty;
            }
            set {
                if (m_txtLoudness != null)
                    m_txtLoudness.Text = value;
            }
        }
        public bool EnableButtons {
            get {
                return m_enableButtons;
            }

            // The flag is stored whether or not the button exists yet, which is why OnCreateView
            // reassigns it after finding the button.
            set {
                m_enableButtons = value;
                if (m_btnLoudness != null) {

                    m_btnLoudness.Enabled = m_enableButtons;
                }
            }
        }
    }
}
