/*
 * Shows zone 2 power, input and volume and sends zone 2 commands through the static remote-control
 * object. OnCreateView wires the controls: the power button sends zone2_power with "0" on each
 * click, the input and volume arrows get TouchListener instances carrying a step of "1" or "-1",
 * and the slider sends throttled set-volume commands while dragged plus one direct command on
 * release. OnStart and OnStop copy the three values to and from the DataFragment, and OnResume
 * clears and re-requests the three zone 2 codes. m_sliderCommandActive links outgoing slider
 * commands to incoming volume updates so the slider is not moved by the first report after a drag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class v2Zone2Fragment : Fragment
    {

        /// <summary>
        /// Shared by all instances through the static field; the parameterless constructor uses
        /// whatever it was last set to.
        /// </summary>
        private static MiviLio.MiviLio m_remoteControl;

        private View m_Zone2View;
        private DataFragment m_dataFragment;
        
        /// <summary>
        /// Power state is kept apart from the button, so Zone2Power can be read and written before
        /// the view exists; the getter turns it back into "On" or "Off".
        /// </summary>
        private bool m_z2PowerOn;

        private ImageButton m_btnZ2InputUp;
        private ImageButton m_btnZ2InputDown;
        private ImageButton m_btnZ2Power;
        private ImageButton m_btnZ2VolumeUp;
        private ImageButton m_btnZ2VolumeDown;

        private TextView m_txtZ2Input;
        private TextView m_txtZ2Volume;

        private SeekBar m_sliderVolume;
        /// <summary>
        /// Set when the user moves the slider and cleared by the next Zone2Volume update; while
        /// set, that update changes the text but not the slider position.
        /// </summary>
        private bool m_sliderCommandActive = false;

		private bool m_enableButtons;
        private bool m_hidden;

        List<NotifyCodes> m_updateList;

        public v2Zone2Fragment()
        {
            m_updateList = new List<NotifyCodes>()
            {
                NotifyCodes.zone2_power,
                NotifyCodes.zone2_input,
                NotifyCodes.zone2_volume
            };
        }

        public v2Zone2Fragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>()
            {
                NotifyCodes.zone2_power,
                NotifyCodes.zone2_input,
                NotifyCodes.zone2_volume
            };

            v2Zone2Fragment.m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated( Android.OS.Bundle savedInstanceState )
        {
            base.OnActivityCreated( savedInstanceState );
        }

        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState )
        {
            base.OnCreateView( inflater, container, savedInstanceState );

            // get the data fragment
            m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            // Inflate the layout for this fragment
            m_Zone2View = inflater.Inflate( Resource.Layout.v2zone2_layout, container, false );

            m_btnZ2InputUp = m_Zone2View.FindViewById<ImageButton>( Resource.Id.imgBtnZ2InputUp );
            m_btnZ2InputDown = m_Zone2View.FindViewById<ImageButton>( Resource.Id.imgBtnZ2InputDown );
            m_btnZ2Power = m_Zone2View.FindViewById<ImageButton>( Resource.Id.imgBtnZ2Power );
            m_btnZ2VolumeUp = m_Zone2View.FindViewById<ImageButton>( Resource.Id.imgBtnZ2VolumeUp );
            m_btnZ2VolumeDown = m_Zone2View.FindViewById<ImageButton>( Resource.Id.imgBtnZ2VolumeDown );
            m_txtZ2Input = m_Zone2View.FindViewById<TextView>( Resource.Id.txtZ2Input );
            m_txtZ2Volume = m_Zone2View.FindViewById<TextView>( Resource.Id.txtZ2Volume );
            m_sliderVolume = m_Zone2View.FindViewById<SeekBar>( Resource.Id.SliderVolume );

            // set button behavior - some buttons use ACTION_UP while others use a combination of ACTION_DOWN and ACTION_UP
            // fire the zone 2 power command once
            m_btnZ2Power.Click += ( s, e ) =>
            {
                // Same command and "0" argument on every click; nothing here changes the icon,
                // which only the Zone2Power setter does.
                m_remoteControl.issueCommand( Commands.zone2_power, "0", true );
            };

            // connect the slider touch listener
            SliderTouchListener listener = new SliderTouchListener();
            m_sliderVolume.SetOnTouchListener( listener );

            // fire the zone 2 up or down once
            m_btnZ2InputUp.SetOnTouchListener( new TouchListener( m_btnZ2InputUp, m_remoteControl, Commands.zone2_input, "1" ) );
            // Each arrow gets its own TouchListener holding the button, the remote control, the
            // command and a step of "1" or "-1".
            m_btnZ2InputDown.SetOnTouchListener( new TouchListener( m_btnZ2InputDown, m_remoteControl, Commands.zone2_input, "-1" ) );

            // fire the zone 2 volume up or down once
            m_btnZ2VolumeUp.SetOnTouchListener( new TouchListener( m_btnZ2VolumeUp, m_remoteControl, Commands.zone2_volume, "1" ) );
            m_btnZ2VolumeDown.SetOnTouchListener( new TouchListener( m_btnZ2VolumeDown, m_remoteControl, Commands.zone2_volume, "-1" ) );

            // fire the zone 2 set volume for a volume slider on a progress changed event
            m_sliderVolume.ProgressChanged += ( s, e ) =>
            {
                // Setting Progress from Zone2Volume also raises this event with FromUser false;
                // skipping those keeps the device's own reported volume from being sent back to
                // it.
                if ( e.FromUser == true )
                {
                    // The progress is mapped with the same -96 and 11 arguments used by
                    // MapValueToSlider and formatted with the invariant culture, so the decimal
                    // separator is a point on any device locale.
                    String cmd = m_remoteControl.MapSliderToValue( -96, 11, Convert.ToDouble( m_sliderVolume.Progress ) ).ToString( CultureInfo.InvariantCulture );
                    m_remoteControl.issueThrottledCommand( Commands.zone2_set_volume, cmd, true );
                    // Set after sending, so the next incoming volume report leaves the slider
                    // where the user put it.
                    m_sliderCommandActive = true;
                }
            };

            // fire the set volume command on a stop tracking touch event with the slider's progress
            m_sliderVolume.StopTrackingTouch += ( s, e ) =>
            {
                // The throttle timer is cancelled before the release position is sent directly
                // with issueCommand, so the final value does not go through the throttled path.
                m_remoteControl.CancelThrottleTimer();
                String cmd = m_remoteControl.MapSliderToValue( -96, 11, Convert.ToDouble( m_sliderVolume.Progress ) ).ToString( CultureInfo.InvariantCulture );
                m_remoteControl.issueCommand( Commands.zone2_set_volume, cmd, true );
            };

			// Reapplies flags stored before the view existed; EnableButtons also sets each
			// control's Enabled now that the controls have been found.
			this.Hidden = m_hidden;
			this.EnableButtons = m_enableButtons;
            return m_Zone2View;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Restores the values saved by OnStop; the Zone2Volume setter also positions the
            // slider from the saved text and clears m_sliderCommandActive.
            Zone2Power = m_dataFragment.Zone2Power;
            Zone2Input = m_dataFragment.Zone2Input;
            Zone2Volume = m_dataFragment.Zone2Volume;
        }
        public override void OnStop()
        {
            base.OnStop();
            m_dataFragment.Zone2Power = Zone2Power;
            m_dataFragment.Zone2Input = Zone2Input;
            m_dataFragment.Zone2Volume = Zone2Volume;
        }
        public override void OnResume()
        {
            base.OnResume();
            RequestUpdate();
        }

        public void RequestUpdate()
        {
            ClearDisplay( m_updateList );
            m_remoteControl.requestUpdate( m_updateList );
        }

        private void ClearDisplay( List<NotifyCodes> notifyList )
        {
            PrirovoDevice device = m_remoteControl.GetSelectedDevice();
            if ( device != null )
            {
                foreach ( NotifyCodes code in notifyList )
                {
                    m_remoteControl.DisplayNotifyValue( device.Remote, code.ToString(), string.Empty, true );
                }
            }
        }

        public string Zone2Input
        {
            get { return m_txtZ2Input.Text; }
            set
            {
                if ( m_txtZ2Input != null )
                {
                    m_txtZ2Input.Text = value;
                }
            }
        }

        public string Zone2Power
        {
            get
            {
                return (m_z2PowerOn) ? "On" : "Off";
            }
            set
            {
                // Exact, case-sensitive match: only "On" gives on, while "on", "Off" or an empty
                // string all give off.
                m_z2PowerOn = value.Equals( "On" );
                if ( m_btnZ2Power != null )
                {
                    if ( m_z2PowerOn )
                    {
                        m_btnZ2Power.SetImageResource( Resource.Drawable.ic_zone2_on_b );
                    }
                    else
                    {
                        m_btnZ2Power.SetImageResource( Resource.Drawable.ic_zone2_off );
                    }
                }
            }
        }

        public string Zone2Volume
        {
            get { return m_txtZ2Volume.Text; }
            set
            {
                if ( m_txtZ2Volume != null )
                {
                    m_txtZ2Volume.Text = value;

                    if ( value != string.Empty && value != "Mute" )
                    {
                        if ( !m_sliderCommandActive )
                        {
                            m_sliderVolume.Progress = Convert.ToInt32( m_remoteControl.MapValueToSlider( -96, 11, (float)Convert.ToDouble( value.Replace( " ", string.Empty ), CultureInfo.InvariantCulture ) ) );
                        }
                    }
                    // Cleared on every update that reaches the view, so only the first volume
                    // report after a drag is kept off the slider.
                    m_sliderCommandActive = false;
                }
            }
        }
        
        public bool Hidden
		{
			get
			{
				if ( m_Zone2View != null )
				{
					return m_Zone2View.Visibility == ViewStates.Invisible;
				}
				// With no view yet, the panel counts as hidden.
				return true;
			}
			set 
			{
				m_hidden = value;
				if ( m_Zone2View != null )
				{
					m_Zone2View.Visibility = ( value ) ? ViewStates.Invisible : ViewStates.Visible;
				}
			}
		}

        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set 
            { 
                m_enableButtons = value;
                // The input-up button stands for all controls, since OnCreateView finds them
                // together; the power button stays enabled whatever the flag.
                if ( m_btnZ2InputUp != null )
                {
                    m_btnZ2InputUp.Enabled = m_enableButtons;
                    m_btnZ2InputDown.Enabled = m_enableButtons;
                    m_btnZ2Power.Enabled = true;
                    m_btnZ2VolumeUp.Enabled = m_enableButtons;
                    m_btnZ2VolumeDown.Enabled = m_enableButtons;
                    m_sliderVolume.Enabled = m_enableButtons;
                }
			}
        }
    }
}
