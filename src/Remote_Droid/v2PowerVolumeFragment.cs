/*
 * Shows zone 1 power and volume controls and forwards presses to a shared MiviLio controller as
 * Commands, while the PowerState and Volume setters redraw the controls from values passed in.
 * State passes through the retained DataFragment: OnStop saves volume and power, OnStart restores
 * them, and OnResume blanks the shown values and requests fresh power and volume reports. Slider
 * positions and volume levels convert through MapSliderToValue and MapValueToSlider with the
 * bounds -96 and 11, using the invariant culture. Controls other than power stay disabled until
 * EnableButtons is set true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;

using MiviLio;

namespace Remote_Droid
{
    public class v2PowerVolumeFragment : Fragment
    {
        /// <summary>
        /// Because this is static, instances made by the parameterless constructor, as Android does
        /// when recreating fragments, reuse the controller passed to an earlier instance; it stays
        /// null if no instance was given one.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;
        private DataFragment m_dataFragment;

        private View m_PowerVolumeView;
        private ImageButton m_btnPowerOn;
        private ImageButton m_btnVolumeUp;
        private ImageButton m_btnVolumeDown;
        private ImageButton m_btnMute;
        private ImageButton m_btnMenu;
        private ImageButton m_btnInfo;
        private SeekBar m_sliderVolume;
        /// <summary>
        /// Set when the user moves the slider so the next Volume update does not move it back under
        /// the finger; Volume clears it after every set.
        /// </summary>
        private bool m_sliderCommandActive;

        private bool m_z1PowerOn;

        private string m_volumeLevel;
        /// <summary>
        /// Holds the last volume that was not "Mute"; OnStart uses it to place the slider.
        /// </summary>
        private string m_nonMuteVolume;

        private bool m_enableButtons;
        /// <summary>
        /// The codes RequestUpdate blanks and then requests.
        /// </summary>
        private List<LormeRio.NotifyCodes> m_updateList;

        /// <summary>
        /// Initial constructor.
        /// </summary>
        public v2PowerVolumeFragment()
        {
            m_volumeLevel = string.Empty;
            m_nonMuteVolume = string.Empty;

            m_updateList = new List<LormeRio.NotifyCodes>
                         {
                             (LormeRio.NotifyCodes.power),
                             (LormeRio.NotifyCodes.volume)
                         };
        }

        /// <summary>
        /// Constructor used for subsequent display variations (portrait / landscape).
        /// </summary>
        public v2PowerVolumeFragment(MiviLio.MiviLio remoteControl)
        {
            m_volumeLevel = string.Empty;
            m_nonMuteVolume = string.Empty;

            m_updateList = new List<LormeRio.NotifyCodes>
                         {
                             (LormeRio.NotifyCodes.power),
                             (LormeRio.NotifyCodes.volume)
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
            // The DataFragment must already be added under this tag, because OnStart and OnStop
            // dereference it without a null check.
            m_dataFragment = (MiviLio.DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            m_PowerVolumeView = inflater.Inflate(Resource.Layout.v2PowerVolumeScreen, container, false);

            m_btnPowerOn = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Power);
            m_btnVolumeUp = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Volume_Up);
            m_btnVolumeDown = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Volume_Down);
            m_btnMute = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Mute);
            m_btnMenu = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Menu);
            m_btnInfo = m_PowerVolumeView.FindViewById<ImageButton>(Resource.Id.Info);
            m_sliderVolume = m_PowerVolumeView.FindViewById<SeekBar>(Resource.Id.Volume_Slider);

            #region Power Button

            #region OnClick

            m_btnPowerOn.Click += delegate
            {
                // Toggles based on the last reported state in m_z1PowerOn, not on the button
                // image.
                if (m_z1PowerOn)
                {
                    m_remoteControl.issueCommand(LormeRio.Commands.power_off, "0", true);
                }
                else
                {
                    m_remoteControl.issueCommand(LormeRio.Commands.power_on, "0", true);
                    m_remoteControl.ShowRethinkView();
                }
            };
            #endregion OnClick

            #endregion Power Button

            #region Volume Slider

            #region SetOnTouch

            // Stops taps on the track from making the volume jump; see SliderTouchListener.
            SliderTouchListener sliderTouchListener = new SliderTouchListener();
            m_sliderVolume.SetOnTouchListener(sliderTouchListener);

            #endregion SetOnTouch

            #region SetOnTouch - Up

            // The step buttons send the volume command with "1" or "-1", while the slider sends
            // set_volume with an absolute level.
            TouchListener upTouchListener = new TouchListener(m_btnVolumeUp, m_remoteControl, LormeRio.Commands.volume, "1", false);
            m_btnVolumeUp.SetOnTouchListener(upTouchListener);

            #endregion SetOnTouch - Up

            #region SetOnTouch - Down

            TouchListener downTouchListener = new TouchListener(m_btnVolumeDown, m_remoteControl, LormeRio.Commands.volume, "-1", false);
            m_btnVolumeDown.SetOnTouchListener(downTouchListener);

            #endregion SetOnTouch - Down

            #region OnClick - Mute

            m_btnMute.Click += delegate
            {
                m_remoteControl.issueCommand(LormeRio.Commands.mute, "0", true);
            };

            #endregion OnClick - Mute

            #region OnClick - Menu    

            m_btnMenu.Click += delegate
            {
                m_remoteControl.issueCommand(LormeRio.Commands.menu, "0", true);
            };
            #endregion OnClick - Menu   

            #region OnClick - Info

            m_btnInfo.Click += delegate
            {
                m_remoteControl.issueCommand(LormeRio.Commands.info, "0", true);
            };

            #endregion OnClick - Info

            #endregion Volume Slider

            #region OnSliderChange

            m_sliderVolume.ProgressChanged += new EventHandler<SeekBar.ProgressChangedEventArgs>(
                delegate(Object sender, SeekBar.ProgressChangedEventArgs e)
                {
                    // FromUser skips Progress changes made in code by Volume and OnStart, so
                    // values being shown are not sent back to the device.
                    if (e.FromUser)
                    {
                        // Sent throttled because ProgressChanged fires many times during a drag;
                        // the invariant culture keeps the decimal separator a period in every
                        // locale.
                        m_remoteControl.issueThrottledCommand(LormeRio.Commands.set_volume, m_remoteControl.MapSliderToValue(-96, 11, Convert.ToDouble(m_sliderVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
                        m_sliderCommandActive = true;
                    }
                });

            m_sliderVolume.StopTrackingTouch += delegate
            {
                // Cancels the throttle timer and sends the release position unthrottled, so the
                // last position is not left waiting on the timer.
                m_remoteControl.CancelThrottleTimer();
                m_remoteControl.issueCommand(LormeRio.Commands.set_volume, m_remoteControl.MapSliderToValue(-96, 11, Convert.ToDouble(m_sliderVolume.Progress)).ToString(CultureInfo.InvariantCulture), true);
            };

            #endregion OnSliderChange

            // Applies the stored flag to the new views. m_enableButtons is false until it is set,
            // so a first view shows only the power button enabled.
            EnableButtons = m_enableButtons;

            return m_PowerVolumeView;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

        public override void OnStop()
        {
            base.OnStop();
            // Saved into the retained DataFragment so a recreated fragment can restore these
            // values in OnStart.
            m_dataFragment.Z1NonMuteVolume = m_nonMuteVolume;
            m_dataFragment.Z1Volume = Volume;
            m_dataFragment.Z1Power = PowerState;
        }

        public override void OnStart()
        {
            base.OnStart();
            m_nonMuteVolume = m_dataFragment.Z1NonMuteVolume;
            // An empty string means nothing was saved and would not parse. Spaces are removed
            // first, so "-20.5 " parses as -20.5.
            if (!m_nonMuteVolume.Equals(string.Empty))
            {
                m_sliderVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-96, 11, (float)System.Convert.ToDouble(m_nonMuteVolume.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
            }

            // Runs after the button and slider exist, so these setters also redraw the controls.
            Volume = m_dataFragment.Z1Volume;
            PowerState = m_dataFragment.Z1Power;
        }

        public override void OnResume()
        {
            base.OnResume();

            RequestUpdate();
        }

        public void RequestUpdate()
        {
            // Blanks the shown power and volume first so stale values are not displayed while the
            // reports are pending.
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        private void ClearDisplay(List<LormeRio.NotifyCodes> notifyList)
        {
            LormeRio.PrirovoDevice device = m_remoteControl.GetSelectedDevice();

            // With no selected device nothing is blanked, but RequestUpdate still sends the
            // request.
            if (device != null)
            {
                foreach (LormeRio.NotifyCodes code in notifyList)
                {
                    m_remoteControl.DisplayNotifyValue(device.Remote, code.ToString(), string.Empty, true);
                }
            }
        }

        public string PowerState
        {
            get { return m_z1PowerOn ? "On" : "Off"; }

            set
            {
                // Only the exact string "On" counts as on; "Off", an empty string or any other
                // text means off, and null throws.
                m_z1PowerOn = value.Equals("On");

                // Before OnCreateView the button is null, so only the flag is kept and OnStart
                // applies it later.
                if (m_btnPowerOn != null)
                {
                    if (m_z1PowerOn)
                    {
                        m_btnPowerOn.SetImageResource(Resource.Drawable.button_power_on);
                        m_remoteControl.ShowInfoView();
                    }
                    else
                    {
                        m_btnPowerOn.SetImageResource(Resource.Drawable.button_power_off);
                    }
                }
            }
        }

        public string Volume
        {
            get { return m_volumeLevel; }

            set
            {
                m_volumeLevel = value;

                // Any exception, such as a level that fails to parse, is swallowed after
                // m_volumeLevel is stored and before the slider, image or m_nonMuteVolume change.
                try
                {
                    if (m_btnMute != null)
                    {
                        // If the mute button is disabled, only the mute_button image is set;
                        // otherwise an empty value leaves everything except the stored level
                        // unchanged.
                        if (!m_btnMute.Enabled)
                        {
                            m_btnMute.SetImageResource(Resource.Drawable.mute_button);
                        }
                        else if (value != string.Empty)
                        {
                            // Any text other than "Mute" is treated as a numeric level; it is
                            // parsed with spaces removed and becomes the new m_nonMuteVolume.
                            if (value != "Mute")
                            {
                                if (!m_sliderCommandActive)
                                {
                                    m_sliderVolume.Progress = Convert.ToInt32(m_remoteControl.MapValueToSlider(-96, 11, (float)System.Convert.ToDouble(value.Replace(" ", string.Empty), CultureInfo.InvariantCulture)));
                                }
                                m_btnMute.SetImageResource(Resource.Drawable.unmute_button);
                                m_nonMuteVolume = value;
                            }
                            else
                            {
                                m_btnMute.SetImageResource(Resource.Drawable.mute_button);
                            }
                        }
                    }
                }
                catch (Exception e) 
                {
                }
                // Cleared after every set, whether or not the value was applied, so only the first
                // update after a user slide skips the slider.
                m_sliderCommandActive = false;
            }
        }

        public bool EnableButtons
        {
            get { return m_enableButtons; }

            set
            {
                m_enableButtons = value;

                // All controls are found together in OnCreateView, so one null check covers them.
                if (m_btnVolumeUp != null)
                {
                    // Power stays enabled regardless of the flag so the receiver can still be
                    // switched on.
                    m_btnPowerOn.Enabled = true;
                    m_btnVolumeUp.Enabled = m_enableButtons;
                    m_btnVolumeDown.Enabled = m_enableButtons;
                    m_btnMute.Enabled = m_enableButtons;
                    m_btnMenu.Enabled = m_enableButtons;
                    m_btnInfo.Enabled = m_enableButtons;
                    m_sliderVolume.Enabled = m_enableButtons;
                }
            }
        }
    }
}
