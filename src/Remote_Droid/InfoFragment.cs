/*
 * Shows a panel of status text (source, mode, volume, and audio and video details) using the
 * shared static remote-control object. OnCreateView inflates the layout and binds nine TextViews.
 * The Android lifecycle then runs OnActivityCreated, which fills them from a saved Bundle or
 * blanks them, and then OnResume, which calls RequestUpdate. RequestUpdate passes an empty value
 * for each of the ten codes in the update list through DisplayNotifyValue, then passes the same
 * list to requestUpdate. The string properties are the only path to the displayed values, and
 * OnSaveInstanceState stores them under the same keys that OnActivityCreated reads back.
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
    public class InfoFragment : Fragment
    {
        /// <summary>
        /// Static, so one controller is shared by every InfoFragment instance. Only the constructor
        /// that takes a controller assigns it. The parameterless constructor, which Android uses
        /// when it recreates the fragment, depends on an earlier instance having set it.
        /// </summary>
        static MiviLio.MiviLio m_remoteControl;
        View m_InfoView;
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
        /// Codes whose values this panel shows; the whole list goes to both ClearDisplay and
        /// requestUpdate.
        /// </summary>
        List<NotifyCodes> m_updateList;

        /// <summary>
        /// Builds the same ten-code list as the other constructor but leaves m_remoteControl
        /// untouched, so OnResume works only if a controller was set earlier.
        /// </summary>
        public InfoFragment()
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.source_tuner);
            m_updateList.Add(NotifyCodes.source);
            m_updateList.Add(NotifyCodes.volume);
            m_updateList.Add(NotifyCodes.mode);
            m_updateList.Add(NotifyCodes.audio_input);
            m_updateList.Add(NotifyCodes.audio_bitstream);
            m_updateList.Add(NotifyCodes.audio_bits);
            m_updateList.Add(NotifyCodes.video_input);
            m_updateList.Add(NotifyCodes.video_format);
            m_updateList.Add(NotifyCodes.video_space);
        }

        /// <summary>
        /// Besides filling the update list, this replaces the static controller for all instances,
        /// including any that already exist.
        /// </summary>
        public InfoFragment(MiviLio.MiviLio remoteControl)
        {
            m_updateList = new List<NotifyCodes>();
            m_updateList.Add(NotifyCodes.source_tuner);
            m_updateList.Add(NotifyCodes.source);
            m_updateList.Add(NotifyCodes.volume);
            m_updateList.Add(NotifyCodes.mode);
            m_updateList.Add(NotifyCodes.audio_input);
            m_updateList.Add(NotifyCodes.audio_bitstream);
            m_updateList.Add(NotifyCodes.audio_bits);
            m_updateList.Add(NotifyCodes.video_input);
            m_updateList.Add(NotifyCodes.video_format);
            m_updateList.Add(NotifyCodes.video_space);
            m_remoteControl = remoteControl;
        }

        /// <summary>
        /// Runs after OnCreateView, so the TextViews are already bound and the property setters
        /// take effect here. With a saved Bundle, each field is restored from its key, and a key
        /// missing from the Bundle makes GetString return null.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Check for saved state.
            if (savedInstanceState != null)
            {
                // Recall values we want to persist.
                this.Input = savedInstanceState.GetString("input");
                this.CurrentMode = savedInstanceState.GetString("mode");
                this.Volume = savedInstanceState.GetString("volume");
                this.AudioInput = savedInstanceState.GetString("audioinput");
                this.AudioBits = savedInstanceState.GetString("audiobits");
                this.AudioBitstream = savedInstanceState.GetString("audiobitstream");
                this.VideoInput = savedInstanceState.GetString("videoinput");
                this.VideoFormat = savedInstanceState.GetString("videoformat");
                this.VideoSpace = savedInstanceState.GetString("videospace");
            }
            else
            {
                // Set initial default values.
                this.Input = string.Empty;
                // No saved state, so every field starts blank; OnResume follows and calls
                // RequestUpdate.
                this.CurrentMode = string.Empty;
                this.Volume = string.Empty;
                this.AudioInput = string.Empty;
                this.AudioBits = string.Empty;
                this.AudioBitstream = string.Empty;
                this.VideoInput = string.Empty;
                this.VideoFormat = string.Empty;
                this.VideoSpace = string.Empty;
            }
        }

        /// <summary>
        /// Binds the text views. Until this runs they are null, so property setters do nothing and
        /// getters give empty strings.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false, so the view is returned for the framework to attach to
            // container rather than being added here.
            m_InfoView = inflater.Inflate(Resource.Layout.Info, container, false);
            m_txtInput = m_InfoView.FindViewById<TextView>(Resource.Id.txtInput);
            m_txtMode = m_InfoView.FindViewById<TextView>(Resource.Id.txtMode);
            m_txtVolume = m_InfoView.FindViewById<TextView>(Resource.Id.txtVolume);
            m_txtAudioInput = m_InfoView.FindViewById<TextView>(Resource.Id.txtAudioInput);
            m_txtAudioBits = m_InfoView.FindViewById<TextView>(Resource.Id.txtAudioBits);
            m_txtAudioBitstream = m_InfoView.FindViewById<TextView>(Resource.Id.txtAudioBitstream);
            m_txtVideoInput = m_InfoView.FindViewById<TextView>(Resource.Id.txtVideoInput);
            m_txtVideoFormat = m_InfoView.FindViewById<TextView>(Resource.Id.txtVideoFormat);
            m_txtVideoSpace = m_InfoView.FindViewById<TextView>(Resource.Id.txtVideoSpace);

            return m_InfoView;
        }

        /// <summary>
        /// Writes each displayed value under the key that OnActivityCreated reads, so the two sets
        /// of keys must stay in step. Values come from the TextViews through the getters, so each
        /// one is an empty string if the view was never created.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            savedInstanceState.PutString("input", this.Input);
            savedInstanceState.PutString("mode", this.CurrentMode);
            savedInstanceState.PutString("volume", this.Volume);
            savedInstanceState.PutString("audioinput", this.AudioInput);
            savedInstanceState.PutString("audiobits", this.AudioBits);
            savedInstanceState.PutString("audiobitstream", this.AudioBitstream);
            savedInstanceState.PutString("videoinput", this.VideoInput);
            savedInstanceState.PutString("videoformat", this.VideoFormat);
            savedInstanceState.PutString("videospace", this.VideoSpace);
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// RequestUpdate runs every time the fragment resumes, including the first time after
        /// creation.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.RequestUpdate();
        }

        /// <summary>
        /// Blanks the panel's codes first, then calls requestUpdate with the same list.
        /// m_remoteControl must be set, or this throws on its first use.
        /// </summary>
        public void RequestUpdate()
        {
            this.ClearDisplay(m_updateList);
            m_remoteControl.requestUpdate(m_updateList);
        }

        /// <summary>
        /// Looks up the selected device. For each code it calls DisplayNotifyValue with the
        /// device's Remote, the enum member's name as a string (NotifyCodes.audio_bits gives
        /// "audio_bits"), an empty value and true. With no selected device nothing is blanked, but
        /// RequestUpdate still sends the request.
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
        /// The getter gives an empty string before OnCreateView; the setter is ignored until then.
        /// </summary>
        public string Input
        {
            get { return (m_txtInput != null) ? m_txtInput.Text : string.Empty; }
            set 
            {
                if (m_txtInput != null)
                {
                    m_txtInput.Text = value; 
                }
            }
        }

        /// <summary>
        /// Same null-guarded pattern as Input, backed by m_txtVolume and saved under "volume".
        /// </summary>
        public string Volume
        {
            get { return (m_txtVolume != null) ? m_txtVolume.Text : string.Empty; }
            set 
            {
                if (m_txtVolume != null)
                {
                    m_txtVolume.Text = value; 
                }
            }
        }

        /// <summary>
        /// Backed by m_txtMode and saved and restored under the key "mode", not under the
        /// property's own name.
        /// </summary>
        public string CurrentMode
        {
            get { return (m_txtMode != null) ? m_txtMode.Text : string.Empty; }
            set 
            {
                if (m_txtMode != null)
                {
                    m_txtMode.Text = value; 
                }
            }
        }

        public string AudioInput
        {
            get { return (m_txtAudioInput != null) ? m_txtAudioInput.Text : string.Empty; }
            set 
            {
                if (m_txtAudioInput != null)
                {
                    m_txtAudioInput.Text = value; 
                }
            }
        }

        public string AudioBitstream
        {
            get { return (m_txtAudioBitstream != null) ? m_txtAudioBitstream.Text : string.Empty; }
            set 
            {
                if (m_txtAudioBitstream != null)
                {
                    m_txtAudioBitstream.Text = value; 
                }
            }
        }

        public string AudioBits
        {
            get { return (m_txtAudioBits != null) ? m_txtAudioBits.Text : string.Empty; }
            set 
            {
                if (m_txtAudioBits != null)
                {
                    m_txtAudioBits.Text = value; 
                }
            }
        }

        public string VideoInput
        {
            get { return (m_txtVideoInput != null) ? m_txtVideoInput.Text : string.Empty; }
            set 
            {
                if (m_txtVideoInput != null)
                {
                    m_txtVideoInput.Text = value; 
                }
            }
        }

        public string VideoFormat
        {
            get { return (m_txtVideoFormat != null) ? m_txtVideoFormat.Text : string.Empty; }
            set 
            {
                if (m_txtVideoFormat != null)
                {
                    m_txtVideoFormat.Text = value; 
                }
            }
        }

        public string VideoSpace
        {
            get { return (m_txtVideoSpace != null) ? m_txtVideoSpace.Text : string.Empty; }
            set 
            {
                if (m_txtVideoSpace != null)
                {
                    m_txtVideoSpace.Text = value; 
                }
            }
        }
    }
}
