/*
 * Holds the receiver's last displayed state as strings, in a fragment that keeps its instance
 * across activity recreation. Screens copy values out in OnStop and back in OnStart;
 * v2PowerVolumeFragment finds it by the tag "dataFragment" and uses the zone 1 volume and power
 * fields. The fragment has no view of its own.
 */
using System.Net.NetworkInformation;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Net.Wifi;
using Android.Views;

using MiviLio;

namespace MiviLio
{
	public class DataFragment : Fragment
	{
        #region ivars
        public LormeRio.PrirovoDevice CurrentDevice { get; set; }

        public int CurrentScreenID { get; set; }
        public string SelectedTarget { get; set; }

        public double ControlVersion { get; set; }

        public string Z1NonMuteVolume { get; set; }
        public string Z1Volume { get; set; }
        public string Z1Power { get; set; }
        public string Z1Input { get; set; }
        public string Z1Mode { get; set; }
        public string Z1AudioInput { get; set; }
        public string Z1AudioBits { get; set; }
        public string Z1AudioBitstream { get; set; }
        public string Z1VideoInput { get; set; }
        public string Z1VideoFormat { get; set; }
        public string Z1VideoSpace { get; set; }

        public string TunerChannel { get; set; }
        public string TunerSignal { get; set; }
        public string TunerProgram { get; set; }
        public string TunerBand { get; set; }
        public string TunerRDS { get; set; }

        public string Zone2Power { get; set; }
        public string Zone2Input { get; set; }
        public string Zone2Volume { get; set; }

        public string CenterTrim { get; set; }
        public string SurroundTrim { get; set; }
        public string BackTrim { get; set; }
        public string SubwooferTrim { get; set; }

        public string CurrentPreset { get; set; }

        // Controller
        public string CurrentPanelView { get; set; }

        #endregion ivars


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without retention, a rotation would create a fresh instance and every property set
            // below would reset to its default.
            RetainInstance = true;

            // Strings start empty rather than null because readers call Equals on them (for
            // example OnStart in v2PowerVolumeFragment), which would throw on null.
            Z1NonMuteVolume = string.Empty;
            Z1Volume = string.Empty;
            // Power values are compared against "On", so "Off" reads as off until a real state
            // arrives.
            Z1Power = "Off";
            Z1Input = string.Empty;
            Z1Mode = string.Empty;
            Z1AudioInput = string.Empty;
            Z1AudioBits = string.Empty;
            Z1AudioBitstream = string.Empty;
            Z1VideoInput = string.Empty;
            Z1VideoFormat = string.Empty;
            Z1VideoSpace = string.Empty;

            TunerChannel = string.Empty;
            TunerSignal = string.Empty;
            TunerProgram = string.Empty;
            TunerRDS = string.Empty;
            TunerBand = "FM";

            Zone2Power = "Off";
            Zone2Input = string.Empty;
            Zone2Volume = string.Empty;

            CenterTrim = string.Empty;
            SurroundTrim = string.Empty;
            BackTrim = string.Empty;
            SubwooferTrim = string.Empty;

            CurrentPreset = string.Empty;

            CurrentPanelView = "Inputs";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Returns the base result, which for a plain Fragment is null, so this fragment adds
            // no layout.
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

	}
}
