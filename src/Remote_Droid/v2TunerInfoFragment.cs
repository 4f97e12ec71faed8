/*
 * Shows four tuner readings (channel, signal, program, RDS) in text views and keeps them across
 * view recreation through a DataFragment looked up by the tag "dataFragment". OnCreateView finds
 * that fragment and the text views, OnStart copies the stored strings into the views, and OnStop
 * copies the view text back. OnResume, which runs after OnStart, clears and requests the four
 * tuner codes through the static remote-control object. Hidden and EnableButtons are held in
 * fields until the view is inflated.
 */
using System.Collections.Generic;

using Android.Widget;
using MiviLio;
using LormeRio;
using Android.Views;

namespace Remote_Droid
{
    public class v2TunerInfoFragment : Android.App.Fragment
    {
        /// <summary>
        /// Static and shared by all instances; only the one-argument constructor sets it, so a
        /// fragment built through the parameterless constructor uses whatever instance was last
        /// assigned.
        /// </summary>
        private static MiviLio.MiviLio m_remoteControl;
        private View m_TunerView;
        private DataFragment m_dataFragment;
        
        private string m_tunerBand;
        
        private TextView m_txtChannel;
        private TextView m_txtSignal;
        private TextView m_txtProgram;
        private TextView m_txtRDS;

		private bool m_enableButtons;
        private bool m_hidden;
        
        /// <summary>
        /// The four tuner codes, used both to clear the display and to ask for fresh values; both
        /// constructors build the same list.
        /// </summary>
        List<NotifyCodes> m_updateList;

        public v2TunerInfoFragment()
        {
            m_updateList = new List<NotifyCodes>()
            {
                NotifyCodes.tuner_channel,
                NotifyCodes.tuner_signal,
                NotifyCodes.tuner_program,
                NotifyCodes.tuner_RDS
            };
        }

        public v2TunerInfoFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>()
            {
                NotifyCodes.tuner_channel,
                NotifyCodes.tuner_signal,
                NotifyCodes.tuner_program,
                NotifyCodes.tuner_RDS
            };

            v2TunerInfoFragment.m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated( Android.OS.Bundle savedInstanceState )
        {
            base.OnActivityCreated( savedInstanceState );
        }
        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState )
        {
            // After the base call, the DataFragment is looked up by tag before inflating; OnStart
            // and OnStop both read and write it, and a missing tag leaves it null because the cast
            // passes null through.
            base.OnCreateView( inflater, container, savedInstanceState );

            // get the data fragment
            m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            // Inflate the layout for this fragment
            m_TunerView = inflater.Inflate( Resource.Layout.v2tunerinfo_layout, container, false );
            m_txtChannel = m_TunerView.FindViewById<TextView>( Resource.Id.txt_channel_out );
            m_txtSignal = m_TunerView.FindViewById<TextView>( Resource.Id.txt_signal );
            m_txtProgram = m_TunerView.FindViewById<TextView>( Resource.Id.txt_program );
            m_txtRDS = m_TunerView.FindViewById<TextView>( Resource.Id.txt_RDS );

			EnableButtons = m_enableButtons;
            Hidden = m_hidden;
            return m_TunerView;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Pushes the saved strings into the views found in OnCreateView, which always runs
            // before OnStart.
            TunerChannel = m_dataFragment.TunerChannel;
            TunerSignal = m_dataFragment.TunerSignal;
            TunerProgram = m_dataFragment.TunerProgram;
            TunerRDS = m_dataFragment.TunerRDS;
        }
        public override void OnStop()
        {
            base.OnStop();
            // Reads the view text back while the views still exist, so the next OnStart can
            // restore it.
            m_dataFragment.TunerChannel = TunerChannel;
            m_dataFragment.TunerSignal = TunerSignal;
            m_dataFragment.TunerProgram = TunerProgram;
            m_dataFragment.TunerRDS = TunerRDS;
        }

        public override void OnResume()
        {
            base.OnResume();
            RequestUpdate();
        }


        public void RequestUpdate()
        {
            // Sends an empty value for each code name to the selected device's remote before
            // requesting new values; with no selected device nothing is cleared, but requestUpdate
            // is still called.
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

        public string TunerChannel
        {
            get { return m_txtChannel.Text; }
            set
            {
                // The write is skipped when the view is not inflated yet, and the value is not
                // kept anywhere, unlike Hidden, which stores its flag.
                if ( m_txtChannel != null )
                {
                    m_txtChannel.Text = value;
                }
            }
        }
        public string TunerSignal
        {
            get { return m_txtSignal.Text; }
            set
            {
                if ( m_txtSignal != null )
                {
                    m_txtSignal.Text = value;
                }
            }
        }
        public string TunerProgram
        {
            get { return m_txtProgram.Text; }
            set 
            {
                if ( m_txtProgram != null )
                {
                    m_txtProgram.Text = value;
                }

            }
        }
        public string TunerRDS
        {
            get { return m_txtRDS.Text; }
            set 
            {
                if ( m_txtRDS != null )
                {
                    m_txtRDS.Text = value;
                }

            }
        }
        
        public bool Hidden
		{
			get { return m_TunerView.Visibility == ViewStates.Invisible; }
			set 
			{
				m_hidden = value;
				// m_hidden is stored first so OnCreateView can reapply it; Invisible keeps the
				// panel's layout space.
				if ( m_TunerView != null )
				{
					m_TunerView.Visibility = ( value ) ? ViewStates.Invisible : ViewStates.Visible;
				}
			}
		}

        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set { m_enableButtons = value; }
        }
    }
}
