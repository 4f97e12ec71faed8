/*
 * Offers a panel of image buttons for choosing the input source: a tuner button, seven numbered
 * buttons, and up and down steps. OnCreateView binds the buttons, wires each Click to issueCommand
 * on the shared static controller, and then applies the stored enable flag, so EnableButtons may
 * be set before the view exists. OnResume calls RequestUpdate, which blanks the tuner and source
 * codes through DisplayNotifyValue and then passes them to requestUpdate.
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
    public class InputsFragment : Fragment
    {
        /// <summary>
        /// Shared by all instances and set only by the constructor that takes a controller. The
        /// click delegates and RequestUpdate read it when they run, not when they are wired.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;
        View m_InputsView;
        ImageButton m_btnTunerInput;
        ImageButton m_btnInput1;
        ImageButton m_btnInput2;
        ImageButton m_btnInput3;
        ImageButton m_btnInput4;
        ImageButton m_btnInput5;
        ImageButton m_btnInput6;
        ImageButton m_btnInput7;
        ImageButton m_btnInputUp;
        ImageButton m_btnInputDown;
        /// <summary>
        /// Kept apart from the buttons so that a value set before OnCreateView is not lost;
        /// OnCreateView reapplies it.
        /// </summary>
        bool m_enableButtons;
        List<NotifyCodes> m_updateList;

        /// <summary>
        /// Used when Android recreates the fragment. It builds the update list but depends on
        /// m_remoteControl having been set by an earlier instance.
        /// </summary>
        public InputsFragment()
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.source_tuner);
            m_updateList.Add(NotifyCodes.source);
        }

        public InputsFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.source_tuner);
            m_updateList.Add(NotifyCodes.source);
            m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            m_InputsView = inflater.Inflate(Resource.Layout.Inputs, container, false);
            m_btnTunerInput = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInputTuner);
            m_btnInput1 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput1);
            m_btnInput2 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput2);
            m_btnInput3 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput3);
            m_btnInput4 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput4);
            m_btnInput5 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput5);
            m_btnInput6 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput6);
            m_btnInput7 = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInput7);
            m_btnInputUp = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInputUp);
            m_btnInputDown = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInputDown);
            // Each direct source button sends its own command with argument "0".
            m_btnTunerInput.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_tuner, "0", true);
            };
            m_btnInput1.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_1, "0", true);
            };
            m_btnInput2.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_2, "0", true);
            };
            m_btnInput3.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_3, "0", true);
            };
            m_btnInput4.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_4, "0", true);
            };
            m_btnInput5.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_5, "0", true);
            };
            m_btnInput6.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_6, "0", true);
            };
            m_btnInput7.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.source_7, "0", true);
            };
            // Up and down share Commands.input and differ only in the argument: "1" for up and
            // "-1" for down.
            m_btnInputUp.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.input, "1", true);
            };
            m_btnInputDown.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.input, "-1", true);
            };

            // Pushes the stored flag onto the newly bound buttons; without this step, an
            // EnableButtons value set before the view existed would never reach them.
            EnableButtons = m_enableButtons;
            return m_InputsView;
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

        /// <summary>
        /// Blanks the tuner and source codes, then asks for both through requestUpdate.
        /// </summary>
        public void RequestUpdate()
        {
            this.ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        /// <summary>
        /// With no selected device nothing is blanked. Otherwise each code's enum name, such as
        /// "source_tuner", goes to DisplayNotifyValue with an empty value.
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
        /// True only when the root view is Invisible, so Gone counts as not hidden. The setter does
        /// nothing before OnCreateView.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return (m_InputsView.Visibility == ViewStates.Invisible);
            }
            set
            {
                if (m_InputsView != null)
                {
                    m_InputsView.Visibility = value ? ViewStates.Invisible : ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// The setter always stores the flag, but the flag reaches the buttons only once they are
        /// bound. Checking one button stands for all ten because OnCreateView binds them together.
        /// </summary>
        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set
            {
                m_enableButtons = value;
                if (m_btnTunerInput != null)
                {
                    m_btnTunerInput.Enabled = m_enableButtons;
                    m_btnInput1.Enabled = m_enableButtons;
                    m_btnInput2.Enabled = m_enableButtons;
                    m_btnInput3.Enabled = m_enableButtons;
                    m_btnInput4.Enabled = m_enableButtons;
                    m_btnInput5.Enabled = m_enableButtons;
                    m_btnInput6.Enabled = m_enableButtons;
                    m_btnInput7.Enabled = m_enableButtons;
                    m_btnInputUp.Enabled = m_enableButtons;
                    m_btnInputDown.Enabled = m_enableButtons;
                }
            }
        }
    }
}
