/*
 * Shows a dim value and a button that sends the dim command through a MiviLio remote control. That
 * remote control is shared by every instance of the class. OnCreateView inflates the layout, wires
 * the button and reapplies the stored enable flag. OnResume then calls RequestUpdate, which blanks
 * the shown value for the selected device and asks the remote for a fresh one. The text is saved
 * in the bundle under the key "dim".
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using LormeRio;
using MiviLio;

namespace Remote_Droid {
    public class DimFragment : Fragment {
        // Member Variables
        static MiviLio.MiviLio m_remoteControl = null;
        View m_DimView = null;
        bool m_enableButtons;
        ImageButton m_btnDim;
        TextView m_txtDim;
        private List<NotifyCodes> m_updateList;

        // Constructors

        public DimFragment() {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.dim);
        }

        public DimFragment(MiviLio.MiviLio remoteControl) {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.dim);
            m_remoteControl = remoteControl;
        }

        // Methods

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);

            if (savedInstanceState != null) {
                CurrentDim = savedInstanceState.GetString("dim");
            } else {
                CurrentDim = string.Empty;
            }
            m_DimView = inflater.Inflate(Resource.Layout.Dim_Main, container, false);

            m_btnDim = m_DimView.FindViewById<ImageButton>(Resource.Id.btnDim);
            m_txtDim = m_DimView.FindViewById<TextView>(Resource.Id.txtDim);

            // Each click sends the dim command with the fixed argument "0" and the flag true.
            m_btnDim.Click += (e, v) => { m_remoteControl.issueCommand(Commands.dim, "0", true); };

            // Set member variables
            EnableButtons = m_enableButtons;

            return m_DimView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState) {
            savedInstanceState.PutString("dim", CurrentDim);
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnResume() {
            base.OnResume();
            RequestUpdate();
        }

        /// <summary>
        /// Clearing comes before the request, and the request is sent even when no device is
        /// selected.
        /// </summary>
        public void RequestUpdate() {
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        private void ClearDisplay(List<NotifyCodes> notifyList) {
            // Writes an empty string to the selected device's Remote for each code, named by its
            // enum text (NotifyCodes.dim gives "dim"); with no device selected nothing is cleared.
            PrirovoDevice CurrentDevice = m_remoteControl.GetSelectedDevice();

            if (CurrentDevice != null) {
                foreach (NotifyCodes notifyCode in notifyList) {
                    m_remoteControl.DisplayNotifyValue(CurrentDevice.Remote, notifyCode.ToString(), string.Empty, true);
                }
            }
        }

        // Properties

        public string CurrentDim {
            get {
                return (m_txtDim != null) ? m_txtDim.Text : string.Empty;
            }
            set {
                if (m_txtDim != null)
                    m_txtDim.Text = value;
            }
        }

        public bool EnableButtons {
            get {
                return m_enableButtons;
            }

            // The flag is kept even before the view exists, so OnCreateView can reassign it to the
            // newly found button.
            set {
                m_enableButtons = value;
                if (m_btnDim != null) {

                    m_btnDim.Enabled = m_enableButtons;
                }
            }
        }
    }
}
