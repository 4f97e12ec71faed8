/*
 * Shows and adjusts the trim of four speaker channels (center, surround, back and subwoofer) on a
 * remote device through a shared MiviLio remote-control object. Each channel has an up button, a
 * down button, a text label holding the value the device reports, and a slider. The string
 * properties take incoming values, write them to the label and move the slider. When the user
 * drags a slider, throttled set commands go out, and one unthrottled command is sent on release.
 * Slider scaling depends on DataFragment.ControlVersion: version 1 maps values over -12..12, while
 * other versions double the value and map over -24..24. OnCreateView must run before the
 * properties touch any widget; OnStart then restores the saved strings from the DataFragment,
 * OnStop saves them back, and OnResume blanks the labels and asks the remote for fresh values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LormeRio;
using MiviLio;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Remote_Droid
{
    /// <summary>
    /// A fragment that holds the trim controls and relies on a DataFragment tagged "dataFragment"
    /// to keep each channel's string across a stop and the next start.
    /// </summary>
    public class v2TrimFragment : Fragment
    {
        /// <summary>
        /// Static, so every instance of this fragment shares it. The parameterless constructor does
        /// not set it and uses whatever remote an earlier instance stored there.
        /// </summary>
        private static MiviLio.MiviLio m_remoteControl;
        private View m_TrimView = null;
        private DataFragment m_dataFragment;
        private ImageButton m_btnCenterUp;
        private ImageButton m_btnCenterDown;
        private ImageButton m_btnSurroundUp;
        private ImageButton m_btnSurroundDown;
        private ImageButton m_btnBacksUp;
        private ImageButton m_btnBacksDown;
        private ImageButton m_btnSubwooferUp;
        private ImageButton m_btnSubwooferDown;
        private TextView m_txtCenterTrim;
        private TextView m_txtSurroundTrim;
        private TextView m_txtBacksTrim;
        private TextView m_txtSubwooferTrim;
        private SeekBar m_sliderCenterVolume;
        private SeekBar m_sliderSurroundVolume;
        private SeekBar m_sliderBackVolume;
        private SeekBar m_sliderSubwooferVolume;
        /// <summary>
        /// Set to true by a user drag on the center slider and reset to false by the next
        /// CenterTrim assignment. That assignment then updates the label but leaves the slider
        /// where the finger put it. The other three flags work the same way for their own channels.
        /// </summary>
        private bool m_sliderCenterCommandActive = false;
        private bool m_sliderSurroundCommandActive = false;
        private bool m_sliderBackCommandActive = false;
        private bool m_sliderSubwooferCommandActive = false;
        /// <summary>
        /// Master switch for the buttons and sliders. A slider is enabled only when this flag and
        /// its channel flag are both true.
        /// </summary>
        private bool m_enableButtons;
        /// <summary>
        /// True when the last non-empty center value was anything but "None"; an empty value leaves
        /// it unchanged. The next three flags follow the same rule for their channels.
        /// </summary>
        private bool m_centerEnabled;
        private bool m_surroundEnabled;
        private bool m_backEnabled;
        private bool m_subwooferEnabled;
        /// <summary>
        /// Remembers the requested visibility so InitializeSettings can apply it to a view created
        /// after Hidden was set.
        /// </summary>
        private bool m_hidden;
        /// <summary>
        /// Notification codes, one per trim channel, that RequestUpdate clears on screen and then
        /// asks the remote to resend.
        /// </summary>
        List<NotifyCodes> m_updateList;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor. This one builds
        /// the update list but leaves the static remote as it was.
        /// </summary>
        public v2TrimFragment()
        {
            m_updateList = new List<NotifyCodes>
            {
                NotifyCodes.center,
                NotifyCodes.subwoofer,
                NotifyCodes.surround,
                NotifyCodes.back
            };
        }

        /// <summary>
        /// Stores the remote in the static field, which replaces the remote for every existing and
        /// future instance of this fragment.
        /// </summary>
        public v2TrimFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>
            {
                NotifyCodes.center,
                NotifyCodes.subwoofer,
                NotifyCodes.surround,
                NotifyCodes.back
            };
            m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The DataFragment must already be registered under this tag. OnStart, OnStop, the
            // trim setters and all slider handlers read it, including ControlVersion.
            m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            // Inflates the layout, looks up every widget and wires the listeners before the view
            // is returned. Until this has run, the property setters skip their widget work.
            InitializeSettings(inflater, container);

            return m_TrimView;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Runs after OnCreateView, so the labels exist. Each setter therefore updates both the
            // text and the slider from the saved strings.
            CenterTrim = m_dataFragment.CenterTrim;
            SurroundTrim = m_dataFragment.SurroundTrim;
            BackTrim = m_dataFragment.BackTrim;
            SubwooferTrim = m_dataFragment.SubwooferTrim;
        }

        public override void OnStop()
        {
            base.OnStop();

            // Copies the label texts back so a later OnStart can show them again. The getters read
            // the TextViews directly, not any cached field.
            m_dataFragment.CenterTrim = CenterTrim;
            m_dataFragment.SurroundTrim = SurroundTrim;
            m_dataFragment.BackTrim = BackTrim;
            m_dataFragment.SubwooferTrim = SubwooferTrim;
        }

        public override void OnResume()
    	{
		    base.OnResume();

            // Each resume blanks the four labels and asks the remote for their current values.
            RequestUpdate();
        }

        public void RequestUpdate()
        {
            // Clearing comes first, so the labels stay blank until the remote reports new values.
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        private void ClearDisplay(List<NotifyCodes> notifyList)
        {
            // With no selected device nothing is cleared, but RequestUpdate still sends the update
            // request afterwards.
            PrirovoDevice selDevice = m_remoteControl.GetSelectedDevice();
            if (selDevice != null)
            {
                foreach (NotifyCodes notify in notifyList)
                {
                    // Passes each code's enum name as the key with an empty value; the trailing
                    // true is handed through unchanged.
                    m_remoteControl.DisplayNotifyValue(selDevice.Remote, notify.ToString(), string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Accepts a trim string from the device or from saved state and keeps the label, slider
        /// position and slider enable in step. The getter simply returns the label text.
        /// </summary>
        public string CenterTrim
        {
            get
            {
                return m_txtCenterTrim.Text;
            }
            set
            {
                // Before OnCreateView the label is null and the whole assignment is dropped,
                // including the reset of the drag flag.
                if (m_txtCenterTrim != null)
                {
                    m_txtCenterTrim.Text = value;
                    // An empty string only clears the label. The channel flag and the slider
                    // position keep their previous values, and only the slider enable is
                    // recomputed.
                    if (value != string.Empty)
                    {
                        // "None" marks the channel as absent, which parks the slider at 50 below
                        // and disables it.
                        m_centerEnabled = (value != "None");
                        if (m_centerEnabled)
                        {
                            // Skipped once after a user drag, so an incoming value does not jump
                            // the slider away from where the user is moving it.
                            if (m_sliderCenterCommandActive == false)
                            {
                                if (m_dataFragment.ControlVersion == 1)
                                {
                                    m_sliderCenterVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-12, 12, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
                                }
                                else
                                {
                                    // The value is doubled before mapping. For example, "-3.5"
                                    // parses to -3.5, becomes -7 and is mapped over -24..24; under
                                    // version 1 the same text is mapped as -3.5 over -12..12.
                                    m_sliderCenterVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-24, 24, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture) * 2));
                                }
                            }
                        }
                        else
                        {
                            // Fixed slider position used for an absent channel.
                            m_sliderCenterVolume.Progress = 50;
                        }
                    }
                    // Enabled only while buttons are enabled and the channel is present.
                    m_sliderCenterVolume.Enabled = (m_enableButtons && m_centerEnabled);

                    // Reset on every assignment while the label exists, so only the first update
                    // after a drag step is kept off the slider.
                    m_sliderCenterCommandActive = false;
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as CenterTrim, using the surround label, slider and flags.
        /// </summary>
        public string SurroundTrim
        {
            get
            {
                return m_txtSurroundTrim.Text;
            }
            set
            {
                if (m_txtSurroundTrim != null)
                {
                    m_txtSurroundTrim.Text = value;
                    if (value != string.Empty)
                    {
                        m_surroundEnabled = (value != "None");
                        if (m_surroundEnabled)
                        {
                            if (m_sliderSurroundCommandActive == false)
                            {
                                if (m_dataFragment.ControlVersion == 1)
                                {
                                    m_sliderSurroundVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-12, 12, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
                                }
                                else
                                {
                                    m_sliderSurroundVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-24, 24, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture) * 2));
                                }
                            }
                        }
                        else
                        {
                            m_sliderSurroundVolume.Progress = 50;
                        }
                    }
                    m_sliderSurroundVolume.Enabled = (m_enableButtons && m_surroundEnabled);

                    m_sliderSurroundCommandActive = false;
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as CenterTrim, using the back label, slider and flags.
        /// </summary>
        public string BackTrim
        {
            get
            {
                return m_txtBacksTrim.Text;
            }
            set
            {
                if (m_txtBacksTrim != null)
                {
                    m_txtBacksTrim.Text = value;
                    if (value != string.Empty)
                    {
                        m_backEnabled = (value != "None");
                        if (m_backEnabled)
                        {
                            if (m_sliderBackCommandActive == false)
                            {
                                if (m_dataFragment.ControlVersion == 1)
                                {
                                    m_sliderBackVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-12, 12, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
                                }
                                else
                                {
                                    m_sliderBackVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-24, 24, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture) * 2));
                                }
                            }
                        }
                        else
                        {
                            m_sliderBackVolume.Progress = 50;
                        }
                    }
                    m_sliderBackVolume.Enabled = (m_enableButtons && m_backEnabled);

                    m_sliderBackCommandActive = false;
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as CenterTrim, using the subwoofer label, slider and flags.
        /// </summary>
        public string SubwooferTrim
        {
            get
            {
                return m_txtSubwooferTrim.Text;
            }
            set
            {
                if (m_txtSubwooferTrim != null)
                {
                    m_txtSubwooferTrim.Text = value;
                    if (value != string.Empty)
                    {
                        m_subwooferEnabled = (value != "None");
                        if (m_subwooferEnabled)
                        {
                            if (m_sliderSubwooferCommandActive == false)
                            {
                                if (m_dataFragment.ControlVersion == 1)
                                {
                                    m_sliderSubwooferVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-12, 12, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
                                }
                                else
                                {
                                    m_sliderSubwooferVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-24, 24, Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture) * 2));
                                }
                            }
                        }
                        else
                        {
                            m_sliderSubwooferVolume.Progress = 50;
                        }
                    }
                    m_sliderSubwooferVolume.Enabled = (m_enableButtons && m_subwooferEnabled);

                    m_sliderSubwooferCommandActive = false;
                }
            }
        }

        /// <summary>
        /// The getter reads the view's visibility rather than m_hidden, so it needs the view to
        /// exist. The setter stores the request and applies it only when the view is present.
        /// </summary>
        public bool Hidden
        {
            get
            {
                if (m_TrimView.Visibility == ViewStates.Invisible)
                    return true;
                else
                    return false;
            }
            set
            {
                m_hidden = value;
                if (m_TrimView != null)
                {
                    // Invisible keeps the layout space reserved, whereas Gone would release it.
                    if (value == true)
                        m_TrimView.Visibility = ViewStates.Invisible;
                    else
                        m_TrimView.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Switches all eight step buttons together and recomputes each slider's enable as this
        /// flag combined with its channel flag.
        /// </summary>
        public bool EnableButtons
        {
            get
            {
                return m_enableButtons;
            }
            set
            {
                m_enableButtons = value;
                // The center up button is checked on behalf of all the widgets, because
                // InitializeSettings assigns them together.
                if (m_btnCenterUp != null)
                {
                    m_btnCenterUp.Enabled = m_enableButtons;
                    m_btnCenterDown.Enabled = m_enableButtons;
                    m_btnSurroundUp.Enabled = m_enableButtons;
                    m_btnSurroundDown.Enabled = m_enableButtons;
                    m_btnBacksUp.Enabled = m_enableButtons;
                    m_btnBacksDown.Enabled = m_enableButtons;
                    m_btnSubwooferUp.Enabled = m_enableButtons;
                    m_btnSubwooferDown.Enabled = m_enableButtons;
                    m_sliderCenterVolume.Enabled = (m_enableButtons && m_centerEnabled);
                    m_sliderSurroundVolume.Enabled = (m_enableButtons && m_surroundEnabled);
                    m_sliderBackVolume.Enabled = (m_enableButtons && m_backEnabled);
                    m_sliderSubwooferVolume.Enabled = (m_enableButtons && m_subwooferEnabled);
                }
            }
        }

        /// <summary>
        /// Looks up each widget by resource id, attaches step listeners to the buttons, then touch,
        /// progress and release handlers to the sliders, and finally reapplies Hidden and
        /// EnableButtons.
        /// </summary>
        private void InitializeSettings(LayoutInflater inflater, ViewGroup container)
        {
            // Passing attachToRoot as false means the container only supplies layout parameters;
            // the fragment manager adds the returned view itself.
            m_TrimView = inflater.Inflate(Resource.Layout.fragment_v2Trim, container, false);
            m_btnCenterUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Center_up_btn);
            m_btnCenterDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Center_down_btn);
            m_btnSurroundUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Surround_up_btn);
            m_btnSurroundDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Surround_down_btn);
            m_btnBacksUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Back_up_btn);
            m_btnBacksDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Back_down_btn);
            m_btnSubwooferUp = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Subwoofer_up_btn);
            m_btnSubwooferDown = m_TrimView.FindViewById<ImageButton>(Resource.Id.trim_Subwoofer_down_btn);
            m_txtCenterTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txt_Center_Volume);
            m_txtSurroundTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txt_Surround_Volume);
            m_txtBacksTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txt_Backs_Volume);
            m_txtSubwooferTrim = m_TrimView.FindViewById<TextView>(Resource.Id.txt_Subwoofer_Volume);
            m_sliderCenterVolume = m_TrimView.FindViewById<SeekBar>(Resource.Id.sliderVolume_Center);
            m_sliderSurroundVolume = m_TrimView.FindViewById<SeekBar>(Resource.Id.sliderVolume_Surround);
            m_sliderBackVolume = m_TrimView.FindViewById<SeekBar>(Resource.Id.sliderVolume_Back);
            m_sliderSubwooferVolume = m_TrimView.FindViewById<SeekBar>(Resource.Id.sliderVolume_Subwoofer);

            // Each button sends a relative step of +1 or -1 on its channel's command.
            TouchListener centerUpListener = new TouchListener(m_btnCenterUp, m_remoteControl, Commands.center, "1", false);
            m_btnCenterUp.SetOnTouchListener(centerUpListener);
            TouchListener centerDownListener = new TouchListener(m_btnCenterDown, m_remoteControl, Commands.center, "-1", false);
            m_btnCenterDown.SetOnTouchListener(centerDownListener);

            TouchListener surroundUpListener = new TouchListener(m_btnSurroundUp, m_remoteControl, Commands.surround, "1", false);
            m_btnSurroundUp.SetOnTouchListener(surroundUpListener);
            TouchListener surroundDownListener = new TouchListener(m_btnSurroundDown, m_remoteControl, Commands.surround, "-1", false);
            m_btnSurroundDown.SetOnTouchListener(surroundDownListener);

            TouchListener backsUpListener = new TouchListener(m_btnBacksUp, m_remoteControl, Commands.back, "1", false);
            m_btnBacksUp.SetOnTouchListener(backsUpListener);
            TouchListener backsDownListener = new TouchListener(m_btnBacksDown, m_remoteControl, Commands.back, "-1", false);
            m_btnBacksDown.SetOnTouchListener(backsDownListener);

            TouchListener subwooferUpListener = new TouchListener(m_btnSubwooferUp, m_remoteControl, Commands.subwoofer, "1", false);
            m_btnSubwooferUp.SetOnTouchListener(subwooferUpListener);
            TouchListener subwooferDownListener = new TouchListener(m_btnSubwooferDown, m_remoteControl, Commands.subwoofer, "-1", false);
            m_btnSubwooferDown.SetOnTouchListener(subwooferDownListener);

            // Each slider gets its own SliderTouchListener instance.
            SliderTouchListener sliderCenterVolumeTouchListener = new SliderTouchListener();
            m_sliderCenterVolume.SetOnTouchListener(sliderCenterVolumeTouchListener);
            SliderTouchListener sliderSurroundVolumeTouchListener = new SliderTouchListener();
            m_sliderSurroundVolume.SetOnTouchListener(sliderSurroundVolumeTouchListener);
            SliderTouchListener sliderBackVolumeTouchListener = new SliderTouchListener();
            m_sliderBackVolume.SetOnTouchListener(sliderBackVolumeTouchListener);
            SliderTouchListener sliderSubwooferVolumeTouchListener = new SliderTouchListener();
            m_sliderSubwooferVolume.SetOnTouchListener(sliderSubwooferVolumeTouchListener);

            // Runs on every progress change, but only changes made by the user send a command. The
            // Progress assignments in the trim setters therefore do not echo back to the device.
            m_sliderCenterVolume.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs e) =>
            {
                if (e.FromUser)
                {
                    if (m_dataFragment.ControlVersion == 1)
                    {
                        // Under version 1 the slider position is mapped back over -12..12 and sent
                        // as an invariant-culture string through the throttled path.
                        m_remoteControl.issueThrottledCommand(Commands.center_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderCenterVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    else
                    {
                        // Other versions map over -24..24, the same range the setter uses after
                        // doubling. The result is sent without further scaling.
                        m_remoteControl.issueThrottledCommand(Commands.center_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderCenterVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    // Marks the drag so the next CenterTrim assignment leaves the slider where it
                    // is.
                    m_sliderCenterCommandActive = true;
                }
            };
            // Works like the center handler, sending surround_trim_set and marking the surround
            // drag flag.
            m_sliderSurroundVolume.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs e) =>
            {
                if (e.FromUser)
                {
                    if (m_dataFragment.ControlVersion == 1)
                    {
                        m_remoteControl.issueThrottledCommand(Commands.surround_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderSurroundVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    else
                    {
                        m_remoteControl.issueThrottledCommand(Commands.surround_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderSurroundVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    m_sliderSurroundCommandActive = true;
                }
            };
            // Works like the center handler, sending back_trim_set and marking the back drag flag.
            m_sliderBackVolume.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs e) =>
            {
                if (e.FromUser)
                {
                    if (m_dataFragment.ControlVersion == 1)
                    {
                        m_remoteControl.issueThrottledCommand(Commands.back_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderBackVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    else
                    {
                        m_remoteControl.issueThrottledCommand(Commands.back_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderBackVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    m_sliderBackCommandActive = true;
                }
            };
            // Works like the center handler, sending subwoofer_trim_set and marking the subwoofer
            // drag flag.
            m_sliderSubwooferVolume.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs e) =>
            {
                if (e.FromUser)
                {
                    if (m_dataFragment.ControlVersion == 1)
                    {
                        m_remoteControl.issueThrottledCommand(Commands.subwoofer_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderSubwooferVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    else
                    {
                        m_remoteControl.issueThrottledCommand(Commands.subwoofer_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderSubwooferVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                    }
                    m_sliderSubwooferCommandActive = true;
                }
            };

            // On release the throttle timer is cancelled first. The final slider position is then
            // mapped with the same version-dependent range and sent directly through issueCommand
            // instead of the throttled path.
            m_sliderCenterVolume.StopTrackingTouch += (e, v) =>
            {
                m_remoteControl.CancelThrottleTimer();
                if (m_dataFragment.ControlVersion == 1)
                {
                    m_remoteControl.issueCommand(Commands.center_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderCenterVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
                else
                {
                    m_remoteControl.issueCommand(Commands.center_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderCenterVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
            };
            // Release handling for surround, in the same order: cancel the throttle timer, then
            // send surround_trim_set directly.
            m_sliderSurroundVolume.StopTrackingTouch += (e, v) =>
            {
                m_remoteControl.CancelThrottleTimer();
                if (m_dataFragment.ControlVersion == 1)
                {
                    m_remoteControl.issueCommand(Commands.surround_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderSurroundVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
                else
                {
                    m_remoteControl.issueCommand(Commands.surround_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderSurroundVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
            };
            // Release handling for back, in the same order: cancel the throttle timer, then send
            // back_trim_set directly.
            m_sliderBackVolume.StopTrackingTouch += (e, v) =>
            {
                m_remoteControl.CancelThrottleTimer();
                if (m_dataFragment.ControlVersion == 1)
                {
                    m_remoteControl.issueCommand(Commands.back_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderBackVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
                else
                {
                    m_remoteControl.issueCommand(Commands.back_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderBackVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
            };
            // Release handling for subwoofer, in the same order: cancel the throttle timer, then
            // send subwoofer_trim_set directly.
            m_sliderSubwooferVolume.StopTrackingTouch += (e, v) =>
            {
                m_remoteControl.CancelThrottleTimer();
                if (m_dataFragment.ControlVersion == 1)
                {
                    m_remoteControl.issueCommand(Commands.subwoofer_trim_set, m_remoteControl.MapSliderToValue(-12, 12, Convert.ToDouble(m_sliderSubwooferVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
                else
                {
                    m_remoteControl.issueCommand(Commands.subwoofer_trim_set, m_remoteControl.MapSliderToValue(-24, 24, Convert.ToDouble(m_sliderSubwooferVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                }
            };

            // Applies values that were set before the view existed. EnableButtons also recomputes
            // the slider enables from the current channel flags.
            Hidden = m_hidden;
            EnableButtons = m_enableButtons;
        }
    }
}
