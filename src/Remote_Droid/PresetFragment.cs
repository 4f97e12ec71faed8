/*
 * Shows the speaker preset value and a button that sends the speaker_preset command through a
 * MiviLio remote control stored statically for all instances. OnCreateView inflates the layout,
 * wires the button and reapplies the enable flag. OnResume calls RequestUpdate, which blanks the
 * shown preset for the selected device and asks the remote for it again. The text is saved under
 * the bundle key "preset", and Hidden switches the whole view between visible and invisible.
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using LormeRio;
using MiviLio;

namespace Remote_Droid {
    public class PresetFragment : Fragment {
        // Member Variables
        static MiviLio.MiviLio m_remoteControl = null;
        View m_PresetView = null;
        bool m_enableButtons;
        ImageButton m_btnPreset;
        TextView m_txtPreset;
        private List<NotifyCodes> m_updateList;

        // Constructors

        public PresetFragment() {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.speaker_preset);
        }

        public PresetFragment(MiviLio.MiviLio remoteControl) {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.speaker_preset);
            m_remoteControl = remoteControl;
        }

        // Methods

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);

            if (savedInstanceState != null) {
                CurrentPreset = savedInstanceState.GetString("preset");
            } else {
                CurrentPreset = string.Empty;
            }
            m_PresetView = inflater.Inflate(Resource.Layout.Preset_Main, container, false);

            m_btnPreset = m_PresetView.FindViewById<ImageButton>(Resource.Id.btnPreset);
            m_txtPreset = m_PresetView.FindViewById<TextView>(Resource.Id.txtPreset);

            // Each click sends speaker_preset with the fixed argument "0" and the flag true.
            m_btnPreset.Click += (e,v) => { m_remoteControl.issueCommand(Commands.speaker_preset, "0", true); };

            // Set member variables
            EnableButtons = m_enableButtons;

            return m_PresetView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState) {
            savedInstanceState.PutString("preset", CurrentPreset);
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnResume() {
            base.OnResume();
            RequestUpdate();
        }

        public void RequestUpdate() {
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        /// <summary>
        /// For each code, here only speaker_preset, writes an empty value under the enum name to
        /// the selected device's Remote. This is skipped when no device is selected, though
        /// RequestUpdate still asks for an update.
        /// </summary>
        private void ClearDisplay(List<NotifyCodes> notifyList) {
            PrirovoDevice CurrentDevice = m_remoteControl.GetSelectedDevice();

            if (CurrentDevice != null) {
                foreach (NotifyCodes notifyCode in notifyList) {
                    m_remoteControl.DisplayNotifyValue(CurrentDevice.Remote, notifyCode.ToString(), string.Empty, true);
                }
            }
        }

        // Properties

        public string CurrentPreset {
            get {
                return (m_txtPreset != null) ? m_txtPreset.Text : string.Empty;
            }
            set {
                if (m_txtPreset != null)
                    m_txtPreset.Text = value;
            }
        }

        /// <summary>
        /// True only for Invisible, so Gone reads as not hidden. The setter keeps nothing, so a
        /// value set before OnCreateView is not applied later.
        /// </summary>
        public bool Hidden {
            get {
                return m_PresetView.Visibility == ViewStates.Invisible;
            }
            set {
                if (m_PresetView != null)
                    m_PresetView.Visibility = (value) ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        public bool EnableButtons {
            get {
                return m_enableButtons;
            }

            set {
                // Stored first so that OnCreateView can apply a value set before the button
                // existed.
                m_enableButtons = value;
                if (m_btnPreset != null) {

                    m_btnPreset.Enabled = m_enableButtons;
                }
            }
        }
    }
}
