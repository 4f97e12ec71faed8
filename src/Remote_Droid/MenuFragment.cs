/*
 * Provides menu navigation buttons. OnCreateView binds seven image buttons. The four arrows get
 * TouchListener objects built with the shared static controller, a command and argument "1".
 * Enter, menu and info instead issue their command with "0" on Click. The stored enable flag is
 * applied at the end, so EnableButtons can be set before or after the view exists. This fragment
 * has no update list and requests nothing on resume.
 */
using Android.Content;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;

using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class MenuFragment : Fragment
    {
        /// <summary>
        /// Static and shared. The TouchListeners receive whatever this field holds when
        /// OnCreateView runs, while the Click delegates read it only when clicked.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;
        View m_MenuView;
        ImageButton m_btnMenuUp;
        ImageButton m_btnMenuDown;
        ImageButton m_btnMenuLeft;
        ImageButton m_btnMenuRight;
        ImageButton m_btnMenuEnter;
        ImageButton m_btnMenu;
        ImageButton m_btnInfo;
        bool m_enableButtons;

        /// <summary>
        /// Parameterless form used when the fragment is recreated; it leaves the static controller
        /// as an earlier instance set it.
        /// </summary>
        public MenuFragment()
        {
        }

        public MenuFragment(MiviLio.MiviLio remoteControl)
        {
            m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            m_MenuView = inflater.Inflate(Resource.Layout.Menu, container, false);

            // Setup button control events
            m_btnMenuUp = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenuUp);
            m_btnMenuDown = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenuDown);
            m_btnMenuLeft = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenuLeft);
            m_btnMenuRight = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenuRight);
            m_btnMenuEnter = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenuEnter);
            m_btnMenu = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnMenu);
            m_btnInfo = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnInfo);
            // The arrows use TouchListener rather than Click, passing the button, the controller,
            // the command, "1" and false, whereas the Click handlers pass true to issueCommand.
            TouchListener touchListenerUp = new TouchListener(m_btnMenuUp, m_remoteControl, Commands.up, "1", false);
            m_btnMenuUp.SetOnTouchListener(touchListenerUp);
            TouchListener touchListenerDown = new TouchListener(m_btnMenuDown, m_remoteControl, Commands.down, "1", false);
            m_btnMenuDown.SetOnTouchListener(touchListenerDown);
            TouchListener touchListenerLeft = new TouchListener(m_btnMenuLeft, m_remoteControl, Commands.left, "1", false);
            m_btnMenuLeft.SetOnTouchListener(touchListenerLeft);
            TouchListener touchListenerRight = new TouchListener(m_btnMenuRight, m_remoteControl, Commands.right, "1", false);
            m_btnMenuRight.SetOnTouchListener(touchListenerRight);

            m_btnMenuEnter.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.enter, "0", true);
            };
            m_btnMenu.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.menu, "0", true);
            };
            m_btnInfo.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.info, "0", true);
            };

            // Applies a flag set before the view existed to the newly bound buttons.
            EnableButtons = m_enableButtons;
            return m_MenuView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// Stores the flag at once. The button states follow only when m_btnMenuUp has been bound,
        /// and OnCreateView binds all seven buttons together.
        /// </summary>
        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set
            {
                m_enableButtons = value;
                if (m_btnMenuUp != null)
                {
                    m_btnMenuUp.Enabled = m_enableButtons;
                    m_btnMenuDown.Enabled = m_enableButtons;
                    m_btnMenuLeft.Enabled = m_enableButtons;
                    m_btnMenuRight.Enabled = m_enableButtons;
                    m_btnMenuEnter.Enabled = m_enableButtons;
                    m_btnMenu.Enabled = m_enableButtons;
                    m_btnInfo.Enabled = m_enableButtons;
                }
            }
        }
    }
}
