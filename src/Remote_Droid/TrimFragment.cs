/*
 * Shows four speaker trim levels (center, surround, backs and subwoofer), each with up and down
 * buttons, and drives them through a MiviLio remote control held in a static field shared by all
 * instances. OnCreateView inflates the layout and finds the eight buttons and four text views. It
 * gives each button a TouchListener carrying its command and a step of "1" or "-1", then reapplies
 * the stored hidden and enable flags. On each resume, RequestUpdate blanks the four shown values
 * for the selected device and asks the remote for all four codes in one call. The four texts are
 * saved and restored through the bundle.
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using LormeRio;
using MiviLio;

namespace Remote_Droid {
    public class TrimFragment : Fragment {
        // Member Variables
        static MiviLio.MiviLio m_remoteControl = null;
        View m_TrimView = null;
        bool m_enableButtons;
        /// <summary>
        /// Last value given to Hidden, kept so OnCreateView can apply it to a view created later.
        /// </summary>
        bool m_hidden;
        ImageButton m_btnCenterUp;
        ImageButton m_btnCenterDown;
        ImageButton m_btnSurroundUp;
        ImageButton m_btnSurroundDown;
        ImageButton m_btnBacksUp;
        ImageButton m_btnBacksDown;
        ImageButton m_btnSubwooferUp;
        ImageButton m_btnSubwooferDown;
        TextView m_txtCenterTrim;
        TextView m_txtSurroundTrim;
        TextView m_txtBacksTrim;
        TextView m_txtSubwooferTrim;
        /// <summary>
        /// The four codes requested together, in the order center, subwoofer, surround, back.
        /// </summary>
        private List<NotifyCodes> m_updateList;

        // Constructors

        public TrimFragment() {
            // Builds the same list as the other constructor but does not touch the static remote.
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.center);
            m_updateList.Add(NotifyCodes.subwoofer);
            m_updateList.Add(NotifyCodes.surround);
            m_updateList.Add(NotifyCodes.back);
        }

        public TrimFragment(MiviLio.MiviLio remoteControl) {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.center);
            m_updateList.Add(NotifyCodes.subwoofer);
            m_updateList.Add(NotifyCodes.surround);
            m_updateList.Add(NotifyCodes.back);
            m_remoteControl = remoteControl;

        }

        // Methods

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);


            // These bundle keys match those written in OnSaveInstanceState; the key is "backs"
            // while the notify code is back.
            if (savedInstanceState != null) {
                CenterTrim = savedInstanceState.GetString("center");
                SurroundTrim = savedInstanceState.GetString("surround");
                BackTrim = savedInstanceState.GetString("backs");
                SubwooferTrim = savedInstanceState.GetString("subwoofer");

            } else {
                CenterTrim = string.Empty;
                SurroundTrim = string.Empty;
                BackTrim = string.Empty;
                SubwooferTrim = string.Empty;
            }
            m_TrimView = inflater.Inflate(Resource.Layout.Trim_Main, container, false);

            m_btnCenterUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnCenterUp);
            m_btnCenterDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnCenterDn);
            m_btnSurroundUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnSurroundUp);
            m_btnSurroundDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnSurroundDn);
            m_btnBacksUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnBacksUp);
            m_btnBacksDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnBacksDn);
            m_btnSubwooferUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnSubwooferUp);
            m_btnSubwooferDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.btnSubwooferDn);
            m_txtCenterTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txtCenterTrim);
            m_txtSurroundTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txtSurroundTrim);
            m_txtBacksTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txtBacksTrim);
            m_txtSubwooferTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txtSubwooferTrim);

            // The up and down buttons of a pair share one command and differ only in the step
            // string, "1" or "-1"; the final false is passed alike to all eight.
            TouchListener ButtonCenterUp = new TouchListener(m_btnCenterUp, m_remoteControl, Commands.center, "1", false);
            m_btnCenterUp.SetOnTouchListener(ButtonCenterUp);
            TouchListener ButtonCenterDown = new TouchListener(m_btnCenterDown, m_remoteControl, Commands.center, "-1", false);
            m_btnCenterDown.SetOnTouchListener(ButtonCenterDown);
            TouchListener ButtonSurroundUp = new TouchListener(m_btnSurroundUp, m_remoteControl, Commands.surround, "1", false);
            m_btnSurroundUp.SetOnTouchListener(ButtonSurroundUp);
            TouchListener ButtonSurroundDown = new TouchListener(m_btnSurroundDown, m_remoteControl, Commands.surround, "-1", false);
            m_btnSurroundDown.SetOnTouchListener(ButtonSurroundDown);
            TouchListener ButtonBacksUp = new TouchListener(m_btnBacksUp, m_remoteControl, Commands.back, "1", false);
            m_btnBacksUp.SetOnTouchListener(ButtonBacksUp);
            TouchListener ButtonBacksDown = new TouchListener(m_btnBacksDown, m_remoteControl, Commands.back, "-1", false);
            m_btnBacksDown.SetOnTouchListener(ButtonBacksDown);
            // The subwoofer pair uses Commands.subwoofer, matching the subwoofer notify code
            // requested in RequestUpdate.
            TouchListener ButtonSubwooferUp = new TouchListener(m_btnSubwooferUp, m_remoteControl, Commands.subwoofer, "1", false);
            m_btnSubwooferUp.SetOnTouchListener(ButtonSubwooferUp);
            TouchListener ButtonSubwooferDown = new TouchListener(m_btnSubwooferDown, m_remoteControl, Commands.subwoofer, "-1", false);
            m_btnSubwooferDown.SetOnTouchListener(ButtonSubwooferDown);

            // Set member variables
            Hidden = m_hidden;
            // Hidden was applied on the line before; both assignments push flags set while the
            // view was absent onto the new views.
            EnableButtons = m_enableButtons;

            return m_TrimView;
        }

        /// <summary>
        /// Before OnCreateView has set the text views, the getters give empty strings.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState) {
            savedInstanceState.PutString("center", CenterTrim);
            savedInstanceState.PutString("surround", SurroundTrim);
            savedInstanceState.PutString("backs", BackTrim);
            savedInstanceState.PutString("subwoofer", SubwooferTrim);
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// Every resume triggers a fresh request for all four trims.
        /// </summary>
        public override void OnResume() {
            base.OnResume();
            RequestUpdate();
        }

        public void RequestUpdate() {
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        /// <summary>
        /// Clears every code in the list on the selected device's Remote, by enum name such as
        /// "center". With no selected device nothing is cleared, yet RequestUpdate still sends its
        /// request.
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

        public string CenterTrim {
            // Empty before OnCreateView has set the text view; the setter ignores the value in that
            // case.
            get {
                return (m_txtCenterTrim != null) ? m_txtCenterTrim.Text : string.Empty;
            }
            set {
                if (m_txtCenterTrim != null)
                    m_txtCenterTrim.Text = value;
            }
        }

        public string SurroundTrim {
            get {
                return (m_txtSurroundTrim != null) ? m_txtSurroundTrim.Text : string.Empty;
            }
            set {
                if (m_txtSurroundTrim != null)
                    m_txtSurroundTrim.Text = value;
            }
        }

        /// <summary>
        /// Named BackTrim but bound to m_txtBacksTrim, the view saved under "backs".
        /// </summary>
        public string BackTrim {
            get {
                return (m_txtBacksTrim != null) ? m_txtBacksTrim.Text : string.Empty;
            }
            set {
                if (m_txtBacksTrim != null)
                    m_txtBacksTrim.Text = value;
            }
        }

        public string SubwooferTrim {
            get {
                return (m_txtSubwooferTrim != null) ? m_txtSubwooferTrim.Text : string.Empty;
            }
            set {
                if (m_txtSubwooferTrim != null)
                    m_txtSubwooferTrim.Text = value;
            }
        }
        /// <summary>
        /// Reads the view directly, so it is true only for Invisible; unlike the EnableButtons
        /// getter, it does not return the stored flag.
        /// </summary>
        public bool Hidden {
            get {
                return m_TrimView.Visibility == ViewStates.Invisible;
            }
            set {
                // Stored before the null check so that a value set while the view is absent
                // survives until OnCreateView.
                m_hidden = value;
                if (m_TrimView != null)
                    m_TrimView.Visibility = (value) ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Applies one flag to all eight buttons; there is no per-speaker enable.
        /// </summary>
        public bool EnableButtons {
            get {
                return m_enableButtons;
            }

            set {
                m_enableButtons = value;
                // Only m_btnCenterUp is checked; the other seven are found in the same
                // OnCreateView pass, so they are taken as present whenever it is.
                if (m_btnCenterUp != null) {

                    m_btnCenterUp.Enabled = m_enableButtons;
                    m_btnCenterDown.Enabled = m_enableButtons;
                    m_btnSurroundUp.Enabled = m_enableButtons;
                    m_btnSurroundDown.Enabled = m_enableButtons;
                    m_btnBacksUp.Enabled = m_enableButtons;
                    m_btnBacksDown.Enabled = m_enableButtons;
                    m_btnSubwooferUp.Enabled = m_enableButtons;
                    m_btnSubwooferDown.Enabled = m_enableButtons;
                }
            }
        }
    }
}
