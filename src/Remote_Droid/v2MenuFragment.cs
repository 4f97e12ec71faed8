/*
 * Provides the menu panel: five keys that send up, down, left, right and enter commands, and six
 * buttons that switch the main panel among presets, trims, zone 2, inputs, tuner and modes. Up,
 * down, left and right repeat while held through TouchListener, and enter sends one command per
 * click. Each panel button calls the matching View method on the shared MiviLio object and records
 * the panel name in a DataFragment. OnStart reads that name back to show the same panel again,
 * falling back to inputs.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class v2MenuFragment : Fragment
    {
        /// <summary>
        /// Static, so every instance shares it; the parameterless constructor leaves it at whatever
        /// value the other constructor last assigned.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;

        View m_MenuView;

        /// <summary>
        /// Found by tag in OnCreateView; holds CurrentPanelView, the name of the last panel chosen.
        /// </summary>
        DataFragment m_dataFragment;

        ImageButton m_btnMenuUp;
        ImageButton m_btnMenuDown;
        ImageButton m_btnMenuLeft;
        ImageButton m_btnMenuRight;
        ImageButton m_btnMenuEnter;
        ImageButton m_btnMenuPresets;
        ImageButton m_btnMenuTrims;
        ImageButton m_btnMenuZone2;
        ImageButton m_btnMenuInputs;
        ImageButton m_btnMenuTuner;
        ImageButton m_btnMenuMode;
        Boolean m_enableButtons;

        /// <summary>
        /// Framework constructor; leaves the static m_remoteControl untouched.
        /// </summary>
        public v2MenuFragment() {}

        public v2MenuFragment(MiviLio.MiviLio remoteControl)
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

            m_MenuView = inflater.Inflate(Resource.Layout.v2MenuView, container, false);

            // Must resolve before any panel button is clicked or OnStart runs, since both use it.
            m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            m_btnMenuUp = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuUp);
            m_btnMenuDown = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuDown);
            m_btnMenuLeft = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuLeft);
            m_btnMenuRight = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuRight);
            m_btnMenuEnter = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuEnter);

            m_btnMenuPresets = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuPresets);
            m_btnMenuTrims = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuTrims);
            m_btnMenuZone2 = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuZone2);
            m_btnMenuInputs = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuInputs);
            m_btnMenuTuner = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuTuner);
            m_btnMenuMode = m_MenuView.FindViewById<ImageButton>(Resource.Id.btnv2MenuMode);
         
            // Each direction sends its own command with value "1"; holding the button repeats it
            // until release or cancel.
            TouchListener tlMenuUp = new TouchListener(m_btnMenuUp, m_remoteControl, Commands.up, "1");
            m_btnMenuUp.SetOnTouchListener(tlMenuUp);

            TouchListener tlMenuDown = new TouchListener(m_btnMenuDown, m_remoteControl, Commands.down, "1");
            m_btnMenuDown.SetOnTouchListener(tlMenuDown);

            TouchListener tlMenuLeft = new TouchListener(m_btnMenuLeft, m_remoteControl, Commands.left, "1");
            m_btnMenuLeft.SetOnTouchListener(tlMenuLeft);

            TouchListener tlMenuRight = new TouchListener(m_btnMenuRight, m_remoteControl, Commands.right, "1");
            m_btnMenuRight.SetOnTouchListener(tlMenuRight);


            m_btnMenuEnter.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.enter, "0");
            };

            // The string written to CurrentPanelView must match a case label in OnStart, or the
            // default brings back the inputs panel instead.
            m_btnMenuPresets.Click += delegate
            {
                m_remoteControl.ViewPresets();
                m_dataFragment.CurrentPanelView = "Presets";
            };

            m_btnMenuTrims.Click += delegate
            {
                m_remoteControl.ViewTrims();
                m_dataFragment.CurrentPanelView = "Trims";
            };

            m_btnMenuZone2.Click += delegate
            {
                m_remoteControl.ViewZone2();
                m_dataFragment.CurrentPanelView = "Zone2";
            };

            m_btnMenuInputs.Click += delegate
            {
                m_remoteControl.ViewInputs();
                m_dataFragment.CurrentPanelView = "Inputs";
            };

            m_btnMenuTuner.Click += delegate
            {
                m_remoteControl.ViewTuner();
                m_dataFragment.CurrentPanelView = "Tuner";
            };

            m_btnMenuMode.Click += delegate
            {
                m_remoteControl.ViewModes();
                m_dataFragment.CurrentPanelView = "Modes";
            };

            // Applies a flag that was set before the buttons existed.
            EnableButtons = m_enableButtons;

            return m_MenuView;
        }

        /// <summary>
        /// Nothing extra goes into the bundle; the panel choice lives in the DataFragment instead.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

        public void StartFragment()
        {
        }

        /// <summary>
        /// Restores the panel recorded by the last click; a null or unknown name reaches default
        /// and shows inputs. OnStart runs after OnCreateView, so m_dataFragment has been looked up
        /// by now.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            switch (m_dataFragment.CurrentPanelView)
            {
                case "Tuner":
                    m_remoteControl.ViewTuner();
                    break;
                case "Modes":
                    m_remoteControl.ViewModes();
                    break;
                case "Presets":
                    m_remoteControl.ViewPresets();
                    break;
                case "Trims":
                    m_remoteControl.ViewTrims();
                    break;
                case "Zone2":
                    m_remoteControl.ViewZone2();
                    break;
                case "Inputs":
                default:
                    m_remoteControl.ViewInputs();
                    break;
            }
        }

        #region Properties

        /// <summary>
        /// These panel button getters return null until OnCreateView has run.
        /// </summary>
        public ImageButton ButtonPreset
        { get { return m_btnMenuPresets; } }

        public ImageButton ButtonTrims
        { get { return m_btnMenuTrims; } }

        public ImageButton ButtonZone2
        { get { return m_btnMenuZone2; } }

        public ImageButton ButtonInputs
        { get { return m_btnMenuInputs; } }

        public ImageButton ButtonTuner
        { get { return m_btnMenuTuner; } }

        public ImageButton ButtonModes
        { get { return m_btnMenuMode; } }

        /// <summary>
        /// Only the five menu keys follow the flag; the six panel buttons are enabled either way,
        /// so switching panels stays possible. A non-null m_btnMenuUp is taken to mean all eleven
        /// buttons were found.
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

                    m_btnMenuPresets.Enabled = true;
                    m_btnMenuTrims.Enabled = true;
                    m_btnMenuZone2.Enabled = true;
                    m_btnMenuInputs.Enabled = true;
                    m_btnMenuTuner.Enabled = true;
                    m_btnMenuMode.Enabled = true;

                }
            }
        }

        #endregion
    }
}
