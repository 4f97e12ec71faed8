/*
 * Shows the tuner controls: an AM/FM band toggle, seek buttons that send one command per click,
 * and channel and frequency buttons whose commands are sent by TouchListener objects attached as
 * touch handlers. The AM/FM button's image shows the band stored in TunerBand, or a disabled glyph
 * when the button is disabled, and EnableButtons and TunerBand keep that image in step. Enabled
 * and hidden state is cached until OnCreateView applies it. The band is restored from and saved to
 * the tagged DataFragment in OnStart and OnStop, and OnResume blanks and re-requests the five
 * tuner notify values.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Util;

using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class v2TunerFragment : Fragment
    {
        /// <summary>
        /// Static and shared by all instances; only the one-argument constructor sets it.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;

        View m_TunerView;
        
        // saved references to cached UIViews created by OnCreateView()
		ImageButton m_btnAmFm;
        ImageButton m_btnChannelUp;
        ImageButton m_btnChannelDown;
        ImageButton m_btnSeekUp;
        ImageButton m_btnSeekDown;
        ImageButton m_btnTuneUp;
        ImageButton m_btnTuneDown;
        TextView m_txtChannel;
        TextView m_txtSignal;
        TextView m_txtProgram;
        TextView m_txtRDS;
        
        bool m_enableButtons;
        /// <summary>
        /// Last band set; only "FM" picks the FM glyph and any other string the AM glyph. It is
        /// null until a band is set.
        /// </summary>
        string m_tunerBand;
        bool m_hidden;
        DataFragment m_dataFragment;
        
	    List<NotifyCodes> m_updateList;
        
	    // default constructor
		public v2TunerFragment()
		{
			// The five tuner codes that RequestUpdate blanks and re-requests.
			m_updateList = new List<NotifyCodes> {
				NotifyCodes.tuner_band, NotifyCodes.tuner_channel, NotifyCodes.tuner_signal, NotifyCodes.tuner_program, NotifyCodes.tuner_RDS
			};
		}

        public v2TunerFragment(MiviLio.MiviLio remoteControl) : base()
        {
	        m_updateList = new List<NotifyCodes> {
		        NotifyCodes.tuner_band, NotifyCodes.tuner_channel, NotifyCodes.tuner_signal, NotifyCodes.tuner_program, NotifyCodes.tuner_RDS				
			};     
	        m_remoteControl = remoteControl;
        }

	    public override void OnActivityCreated (Bundle savedInstanceState)
	    {
		    base.OnActivityCreated (savedInstanceState);
	    }
	    
	    public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	    {
		    base.OnCreateView (inflater, container, savedInstanceState);

			m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");
			
		    m_TunerView = inflater.Inflate(Resource.Layout.fragment_zone1_tuner, container, false);
		        m_btnAmFm = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_pressbtnAMFM);
		        m_btnChannelUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_fbtnChannelUp);
		        m_btnChannelDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_btnChannelDown);
		        m_btnSeekUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_fbtnSeekUp);
		        m_btnSeekDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_btnSeekDown);
		        m_btnTuneUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_fbtnFrequencyUp);
		        m_btnTuneDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.zone1_btnFrequencyDown);

			// event handlers added here because all components are available
			m_btnAmFm.Click +=
				delegate {
					// Sends "+1" rather than a band name, so each click steps the band; the glyph
					// changes only when TunerBand is set.
					m_remoteControl.issueCommand(Commands.zone1_band, "+1", true); 
				};
			
			// Channel and frequency use touch listeners instead of Click, each given its button,
			// the remote, the command, a step of "1" or "-1", and false.
			TouchListener channelUp_listener 
				= new TouchListener(m_btnChannelUp, m_remoteControl, Commands.channel, "1", false);
			m_btnChannelUp.SetOnTouchListener(channelUp_listener);

			TouchListener channelDown_listener 
				= new TouchListener(m_btnChannelDown, m_remoteControl, Commands.channel, "-1", false);
			m_btnChannelDown.SetOnTouchListener(channelDown_listener);
				
			// Seek sends a single command per click, with "1" for up and "-1" for down.
			m_btnSeekUp.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.seek, "1", true); 
				};
	
			m_btnSeekDown.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.seek, "-1", true); 
				};
			
			TouchListener tuneUp_listener 
				= new TouchListener(m_btnTuneUp, m_remoteControl, Commands.frequency, "1", false);
			m_btnTuneUp.SetOnTouchListener(tuneUp_listener);

			TouchListener tuneDown_listener 
				= new TouchListener(m_btnTuneDown, m_remoteControl, Commands.frequency, "-1", false);		    
		    m_btnTuneDown.SetOnTouchListener(tuneDown_listener);
		    
		    // EnableButtons also sets the band glyph, since m_btnAmFm has been found by now.
		    Hidden = m_hidden;
		    EnableButtons = m_enableButtons;
		    return m_TunerView;
	    }

	    public override void OnStart()
	    {
	        base.OnStart();
	        // If the AM/FM button is enabled, the band read here must not be null, because the
	        // setter calls Equals on it.
	        TunerBand = m_dataFragment.TunerBand;
	    }
	    
	    public override void OnStop()
	    {
	        base.OnStop();
	        // Saved so the next OnStart, of this or a new instance, can redraw the glyph.
	        m_dataFragment.TunerBand = TunerBand;
	    }
	    
	    public override void OnResume ()
		{
			base.OnResume ();
			
			// Every resume blanks and re-requests the five tuner values.
			RequestUpdate();
		}

		public void RequestUpdate()
		{
			ClearDisplay(m_updateList);
			m_remoteControl.requestUpdate(m_updateList);
		}

		private void ClearDisplay(List<NotifyCodes> notifyList)
		{
			PrirovoDevice device = m_remoteControl.GetSelectedDevice();
			if(device != null)
			{
				foreach(NotifyCodes code in notifyList)
				{
					m_remoteControl.DisplayNotifyValue(device.Remote, code.ToString(), string.Empty, true);
				}
			}
		}

		// Cached data        

		public string TunerBand {
			
			get {return m_tunerBand;}
			set {
				m_tunerBand = value;
				// Before OnCreateView only the field is stored. Example: with the button enabled,
				// "FM" shows the FM glyph and "AM" or any other string the AM glyph; with it
				// disabled, the disabled glyph shows whatever the band.
				if(m_btnAmFm != null) 
				{
					if (!m_btnAmFm.Enabled)
					{
						m_btnAmFm.SetImageResource(Resource.Drawable.zone1_screen_radio_glyph_disabled);
					}
					else if (TunerBand.Equals("FM"))
					{
						m_btnAmFm.SetImageResource(Resource.Drawable.zone1_screen_radio_glyph_FM);
					}
					else
					{
						m_btnAmFm.SetImageResource(Resource.Drawable.zone1_screen_radio_glyph_AM);
					}
				}
			}
		}

        public bool Hidden {
            // Reads the live view, so it throws before OnCreateView; the setter caches into
            // m_hidden instead.
            get { return m_TunerView.Visibility == ViewStates.Invisible; }
            set {
                 m_hidden = value;
      	        if(m_TunerView != null)
                 {
                 	m_TunerView.Visibility = (value == true) ? ViewStates.Invisible : ViewStates.Visible;
                 }
            }
        }

        public bool EnableButtons {
            get {return m_enableButtons;}
            set {
				m_enableButtons = value;
                // m_btnAmFm stands in for all seven buttons having been found.
                if(m_btnAmFm != null) 
                {
					m_btnAmFm.Enabled = m_enableButtons;
				    m_btnChannelUp.Enabled = m_enableButtons;
				    m_btnChannelDown.Enabled = m_enableButtons;
				    m_btnSeekUp.Enabled = m_enableButtons;
				    m_btnSeekDown.Enabled = m_enableButtons;
				    m_btnTuneUp.Enabled = m_enableButtons;
				    m_btnTuneDown.Enabled = m_enableButtons;
				    // Enabling again brings back the glyph of the band, once a band is known.
				    if(!m_btnAmFm.Enabled)
					{
						m_btnAmFm.SetImageResource(Resource.Drawable.zone1_screen_radio_glyph_disabled);
					}
					else if (m_tunerBand != null)
					{
						// Goes through the setter only to redraw the glyph; the null check above
						// keeps Equals from running on an unknown band.
						TunerBand = m_tunerBand;
					}
                }
            }
        }
    }
}
