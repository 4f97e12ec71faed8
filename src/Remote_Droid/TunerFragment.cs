/*
 * Shows a tuner control panel whose buttons send commands through a shared MiviLio object. It
 * inflates the tuner layout and wires band, seek, channel and frequency buttons to those commands,
 * and it shows channel, signal, program and RDS text that the same object fills in. Channel and
 * frequency buttons use TouchListener, so holding them repeats the command, while band and seek
 * send one command per click. On each resume the fragment blanks its fields through the remote
 * object and asks it for fresh values for the five tuner notify codes. The button enable flag is
 * kept in a field so it can be applied once the view exists.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class TunerFragment : Fragment
    {
        /// <summary>
        /// Static, so every TunerFragment shares it; the parameterless constructor leaves it at
        /// whatever value the other constructor last assigned.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;

        View m_TunerView;

        /// <summary>
        /// The band is kept only in this field; unlike the other text values it has no TextView
        /// behind it.
        /// </summary>
        String m_tunerBand;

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
        
        /// <summary>
        /// Remembered enable state, so a value set before OnCreateView can still be applied to the
        /// buttons once they exist.
        /// </summary>
        Boolean m_enableButtons;

        /// <summary>
        /// The notify codes this panel clears and requests together on each update.
        /// </summary>
        List<NotifyCodes> m_updateList;

        /// <summary>
        /// Used when the framework recreates the fragment; it builds the same update list but does
        /// not touch m_remoteControl.
        /// </summary>
        public TunerFragment()
        {
            m_updateList = new List<NotifyCodes> { NotifyCodes.tuner_band,
                                                   NotifyCodes.tuner_channel,
                                                   NotifyCodes.tuner_signal,
                                                   NotifyCodes.tuner_program,
                                                   NotifyCodes.tuner_RDS,
                                                 };
        }

        public TunerFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes> { NotifyCodes.tuner_band,
                                                   NotifyCodes.tuner_channel,
                                                   NotifyCodes.tuner_signal,
                                                   NotifyCodes.tuner_program,
                                                   NotifyCodes.tuner_RDS,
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

            if (savedInstanceState != null)
            {
                TunerBand = savedInstanceState.GetString("band");
                TunerChannel = savedInstanceState.GetString("channel");
                TunerSignal = savedInstanceState.GetString("signal");
                TunerProgram = savedInstanceState.GetString("program");
                TunerRDS = savedInstanceState.GetString("rds");
            }
            else
            {
                TunerBand = "FM";
                TunerChannel = String.Empty;
                TunerSignal = String.Empty;
                TunerProgram = String.Empty;
                TunerRDS = String.Empty;
            }

            // attachToRoot is false because the framework adds the returned view to the container
            // itself.
            m_TunerView = inflater.Inflate(Resource.Layout.TunerView, container, false);

            m_btnAmFm = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerAmFm);
            m_btnChannelUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerChannelUp);
            m_btnChannelDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerChannelDown);
            m_btnSeekUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerSeekUp);
            m_btnSeekDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerSeekDown);
            m_btnTuneUp = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerFreqUp);
            m_btnTuneDown = m_TunerView.FindViewById<ImageButton>(Resource.Id.btnTunerFreqDown);

            m_txtChannel = m_TunerView.FindViewById<TextView>(Resource.Id.txtTunerChannel);
            m_txtSignal = m_TunerView.FindViewById<TextView>(Resource.Id.txtTunerSignal);
            m_txtProgram = m_TunerView.FindViewById<TextView>(Resource.Id.txtTunerProgram);
            m_txtRDS = m_TunerView.FindViewById<TextView>(Resource.Id.txtTunerRDS);

            // Band and seek use Click, so each tap sends exactly one command; channel and
            // frequency use TouchListener below, which repeats while the button is held and stops
            // on release.
            m_btnAmFm.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.zone1_band, "+1");
            };

            // The up and down pairs differ only in the value string, "1" for up and "-1" for down;
            // the listener also marks its button Selected while pressed.
            TouchListener tlChannelUp = new TouchListener(m_btnChannelUp, m_remoteControl, Commands.channel, "1");
            m_btnChannelUp.SetOnTouchListener(tlChannelUp);

            TouchListener tlChannelDown = new TouchListener(m_btnChannelDown, m_remoteControl, Commands.channel, "-1");
            m_btnChannelDown.SetOnTouchListener(tlChannelDown);

            m_btnSeekUp.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.seek, "1");
            };

            m_btnSeekDown.Click += delegate
            {
                m_remoteControl.issueCommand(Commands.seek, "-1");
            };

            TouchListener tlFreqUp = new TouchListener(m_btnTuneUp, m_remoteControl, Commands.frequency, "1");
            m_btnTuneUp.SetOnTouchListener(tlFreqUp);
            
            TouchListener tlFreqDown = new TouchListener(m_btnTuneDown, m_remoteControl, Commands.frequency, "-1");
            m_btnTuneDown.SetOnTouchListener(tlFreqDown);

            
            // Applies any enable state set before the buttons existed, since the EnableButtons
            // setter leaves the buttons alone while they are null.
            EnableButtons = m_enableButtons;
            
            return m_TunerView;
        }

        /// <summary>
        /// Before OnCreateView has set the text fields, the getters give empty strings.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutString("band", TunerBand);
            savedInstanceState.PutString("channel", TunerChannel);
            savedInstanceState.PutString("signal", TunerSignal);
            savedInstanceState.PutString("program", TunerProgram);
            savedInstanceState.PutString("rds", TunerRDS);
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// Refreshes on every resume, so values that changed while the fragment was in the
        /// background are fetched again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            RequestUpdate();
        }

        #region API methods
        /// <summary>
        /// Blanks the tuner fields first and then asks the remote object for the five codes in
        /// m_updateList, so old values do not stay on screen while the answers arrive.
        /// </summary>
        public void RequestUpdate()
        {   
            ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// For the selected device's Remote, passes each code's enum name with an empty value to
        /// DisplayNotifyValue; with no device selected it does nothing and the old values stay
        /// visible.
        /// </summary>
        void ClearDisplay(List<NotifyCodes> notifyList)
        {
            PrirovoDevice currentDevice;

            currentDevice = m_remoteControl.GetSelectedDevice();

            if (currentDevice != null)
            {
                foreach (NotifyCodes code in notifyList)
                {
                    m_remoteControl.DisplayNotifyValue(currentDevice.Remote, code.ToString(), String.Empty, true);
                }
            }
        }
        #endregion
        #region Properties

        public String TunerBand
        { get { return m_tunerBand; } set { m_tunerBand = value; } }

        /// <summary>
        /// Before OnCreateView the getter gives an empty string and the setter is ignored.
        /// </summary>
        public String TunerChannel
        { 
            get { return (m_txtChannel != null) ? m_txtChannel.Text : string.Empty; }
            set
            {
                if (m_txtChannel != null)
                {
                    m_txtChannel.Text = value;
                }
            }
        }

        /// <summary>
        /// Same null guard as TunerChannel: an empty string is returned and writes are ignored
        /// until OnCreateView has found the TextView.
        /// </summary>
        public String TunerSignal 
        { 
            get { return (m_txtSignal != null) ? m_txtSignal.Text : string.Empty; }
            set
            {
                if (m_txtSignal != null)
                {
                    m_txtSignal.Text = value;
                }
            }
        }

        public String TunerProgram
        { 
            get { return (m_txtProgram != null) ? m_txtProgram.Text : string.Empty; }
            set
            {
                if (m_txtProgram != null)
                {                  
                    m_txtProgram.Text = value;
                }
            }
        }

        public String TunerRDS
        { 
            get { return (m_txtRDS != null) ? m_txtRDS.Text : string.Empty; }
            set
            {
                if (m_txtRDS != null)
                {
                    m_txtRDS.Text = value;
                }
            }
        }
        
        /// <summary>
        /// true makes the view Invisible, which keeps its space in the layout; the setter does
        /// nothing before the view is inflated.
        /// </summary>
        public bool Hidden { get { return m_TunerView.Visibility == ViewStates.Invisible; } set { if (m_TunerView != null) { m_TunerView.Visibility = value == true ? ViewStates.Invisible : ViewStates.Visible; } } }

        /// <summary>
        /// The flag is always stored, but the buttons are updated only when they exist; a non-null
        /// m_btnAmFm is taken to mean all seven buttons were found.
        /// </summary>
        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set
            {
                m_enableButtons = value;

                if (m_btnAmFm != null)
                {
                    m_btnAmFm.Enabled = m_enableButtons;
                    m_btnChannelUp.Enabled = m_enableButtons;
                    m_btnChannelDown.Enabled = m_enableButtons;
                    m_btnSeekUp.Enabled = m_enableButtons;
                    m_btnSeekDown.Enabled = m_enableButtons;
                    m_btnTuneUp.Enabled = m_enableButtons;
                    m_btnTuneDown.Enabled = m_enableButtons;
                }
            }
        }
        #endregion
    }
}
