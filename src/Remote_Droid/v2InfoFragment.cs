/*
 * Shows a read-only status panel for zone 1: input, mode and volume plus audio and video format
 * details, as text fields that the shared MiviLio object fills. Across stop and start the texts
 * are kept in a DataFragment found by the tag "dataFragment": OnStop copies them out and OnStart
 * copies them back. On each resume it blanks the fields and asks the remote object for the ten
 * notify codes in its update list. Hidden and EnableButtons are stored in fields, so values set
 * before the view exists are kept and Hidden is applied once the view is created.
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
    public class v2InfoFragment : Fragment
    {
        /// <summary>
        /// Static, so every instance shares it; the parameterless constructor leaves it at whatever
        /// value the other constructor last assigned.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;

        View m_v2InfoView;

        /// <summary>
        /// Shared holder found by tag; it keeps the zone 1 texts between this fragment's OnStop and
        /// its next OnStart.
        /// </summary>
        DataFragment m_dataFragment;

        TextView m_txtInput;
        TextView m_txtMode;
        TextView m_txtVolume;

        TextView m_txtAudioInput;
        TextView m_txtAudioBits;
        TextView m_txtAudioBitstream;

        TextView m_txtVideoInput;
        TextView m_txtVideoFormat;
        TextView m_txtVideoSpace;

        /// <summary>
        /// Only stored; this panel has no buttons to enable.
        /// </summary>
        Boolean m_enableButtons;

        /// <summary>
        /// Requested visibility, kept so OnCreateView can apply it to a newly inflated view.
        /// </summary>
        Boolean m_hidden;

        /// <summary>
        /// Ten codes that are cleared and requested together on each RequestUpdate.
        /// </summary>
        List<NotifyCodes> m_updateList;

        /// <summary>
        /// Parameterless constructor for framework recreation; it builds the list but leaves the
        /// static m_remoteControl as it was.
        /// </summary>
        public v2InfoFragment()
        {
            m_updateList = new List<NotifyCodes> { NotifyCodes.source_tuner,
                                                   NotifyCodes.source,
                                                   NotifyCodes.volume,
                                                   NotifyCodes.mode,
                                                   NotifyCodes.audio_input, 
                                                   NotifyCodes.audio_bitstream, 
                                                   NotifyCodes.audio_bits,  
                                                   NotifyCodes.video_input,
                                                   NotifyCodes.video_format,
                                                   NotifyCodes.video_space
                                                 };
        }

        public v2InfoFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes> { NotifyCodes.source_tuner,
                                                   NotifyCodes.source,
                                                   NotifyCodes.volume,
                                                   NotifyCodes.mode,
                                                   NotifyCodes.audio_input, 
                                                   NotifyCodes.audio_bitstream, 
                                                   NotifyCodes.audio_bits,  
                                                   NotifyCodes.video_input,
                                                   NotifyCodes.video_format,
                                                   NotifyCodes.video_space
                                                 };
            m_remoteControl = remoteControl;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Looked up on every view creation, so a DataFragment must already be registered under
            // this tag by then; OnStart and OnStop use it directly.
            m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

            m_v2InfoView = inflater.Inflate(Resource.Layout.v2InfoView, container, false);

            m_txtInput = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoInput);
            m_txtMode = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoMode);
            m_txtVolume = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoVolume);

            m_txtAudioInput = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoAudioInput);
            m_txtAudioBits = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoAudioBits);
            m_txtAudioBitstream = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoAudioBitstream);

            m_txtVideoInput = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoVideoInput);
            m_txtVideoFormat = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoVideoFormat);
            m_txtVideoSpace = m_v2InfoView.FindViewById<TextView>(Resource.Id.txtInfoVideoSpace);

            // Reapplies the stored visibility and enable flag to the new view, since setters
            // called earlier could only record them.
            Hidden = m_hidden;

            EnableButtons = m_enableButtons;
            
            return m_v2InfoView;
        }

        /// <summary>
        /// Copies the saved texts back from the DataFragment; OnStart runs after OnCreateView, so
        /// the TextViews exist and the setters write through.
        /// </summary>
        public override void OnStart()
        {

            base.OnStart();

            Input = m_dataFragment.Z1Input;
            CurrentMode = m_dataFragment.Z1Mode;
            Volume = m_dataFragment.Z1Volume;

            AudioInput = m_dataFragment.Z1AudioInput;
            AudioBits = m_dataFragment.Z1AudioBits;
            AudioBitstream = m_dataFragment.Z1AudioBitstream;

            VideoInput = m_dataFragment.Z1VideoInput;
            VideoFormat = m_dataFragment.Z1VideoFormat;
            VideoSpace = m_dataFragment.Z1VideoSpace;

        }

        /// <summary>
        /// Saves the texts on screen into the DataFragment so the next OnStart can put them back.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            m_dataFragment.Z1Input = Input;
            m_dataFragment.Z1Mode = CurrentMode;
            m_dataFragment.Z1Volume = Volume;

            m_dataFragment.Z1AudioInput = AudioInput;
            m_dataFragment.Z1AudioBits = AudioBits;
            m_dataFragment.Z1AudioBitstream = AudioBitstream;

            m_dataFragment.Z1VideoInput = VideoInput;
            m_dataFragment.Z1VideoFormat = VideoFormat;
            m_dataFragment.Z1VideoSpace = VideoSpace;
        }

        /// <summary>
        /// Each resume clears the fields and requests all ten values again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            RequestUpdate();
        }

        #region API methods
        /// <summary>
        /// Clears first, then requests, so the panel shows blanks rather than old values until the
        /// remote object reports back.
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
        /// DisplayNotifyValue; with no selected device nothing is cleared.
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

        /// <summary>
        /// The setter records the flag and then applies it if the view exists; true means
        /// Invisible, which keeps the layout space.
        /// </summary>
        public bool Hidden { get { return m_v2InfoView.Visibility == ViewStates.Invisible; } set { m_hidden = value;  if (m_v2InfoView != null) { m_v2InfoView.Visibility = value == true ? ViewStates.Invisible : ViewStates.Visible; } } }

        /// <summary>
        /// The getters read the TextView directly, so they need OnCreateView to have run; the
        /// setters skip their writes until then.
        /// </summary>
        public String Input
        { 
            get { return m_txtInput.Text; }
            set
            {
                if (m_txtInput != null)
                {
                    m_txtInput.Text = value;
                }
            }
        }

        public String Volume
        { 
            get { return m_txtVolume.Text; }
            set
            {
                if (m_txtVolume != null)
                {
                    m_txtVolume.Text = value;
                }
            }
        }

        public String CurrentMode {
            get { return m_txtMode.Text; }
            set
            {
                if (m_txtMode != null)
                {
                    m_txtMode.Text = value;
                }
            }
        }

        public String AudioInput 
        { 
            get { return m_txtAudioInput.Text; }
            set
            {
                if (m_txtAudioInput != null)
                {
                    m_txtAudioInput.Text = value;
                }
            }
        }

        public String AudioBitstream
        { 
            get { return m_txtAudioBitstream.Text; }
            set
            {
                if (m_txtAudioBitstream != null)
                {
                    m_txtAudioBitstream.Text = value;
                }
            }
        }

        public String AudioBits 
        { 
            get { return m_txtAudioBits.Text; }
            set
            {
                if (m_txtAudioBits != null)
                {
                    m_txtAudioBits.Text = value;
                }
            }
        }

        public String VideoInput
        { 
            get { return m_txtVideoInput.Text; }
            set
            {
                if (m_txtVideoInput != null)
                {
                    m_txtVideoInput.Text = value;
                }
            }
        }

        public String VideoFormat
        { 
            get { return m_txtVideoFormat.Text; }
            set
            {
                if (m_txtVideoFormat != null)
                {
                    m_txtVideoFormat.Text = value;
                }
            }
        }

        public String VideoSpace
        { 
            get { return m_txtVideoSpace.Text; }
            set
            {
                if (m_txtVideoSpace != null)
                {
                    m_txtVideoSpace.Text = value;
                }
            }
        }

        /// <summary>
        /// Only records the flag; nothing on this panel reads it.
        /// </summary>
        public bool EnableButtons
        {
            get { return m_enableButtons; }
            set
            {
                m_enableButtons = value;
            }
        }
        #endregion
    }
}
