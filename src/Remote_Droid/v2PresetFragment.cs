/*
 * Shows the speaker-preset selector, whose three buttons send their preset command through the
 * static remote-control object. PresetTable maps the preset names the device reports to their
 * buttons, and setting CurrentPreset recolours them so the matching one stands out. Hidden and
 * enabled state are cached until OnCreateView can apply them. The current preset is restored from
 * and saved to the tagged DataFragment in OnStart and OnStop, and OnResume blanks and re-requests
 * the speaker-preset value.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using MiviLio;
using LormeRio;

namespace Remote_Droid
{
	public class v2PresetFragment : Fragment
	{
		/// <summary>
		/// Static and shared by all instances; only the one-argument constructor sets it.
		/// </summary>
		static MiviLio.MiviLio m_remoteControl;
		View m_PresetView;
		DataFragment m_dataFragment;
		
		TextView m_btnPreset1;
		TextView m_btnPreset2;
		TextView m_btnDirac;
		
		string m_currentPreset;
		Dictionary<string, TextView> PresetTable;
		bool m_enableButtons;
		bool m_hidden;
		
		List<NotifyCodes> m_updateList;

		// default constructor
		public v2PresetFragment()
		{
			// Starts empty rather than null because HighlightCurrentPreset calls Equals on the
			// value.
			m_currentPreset = string.Empty;
			PresetTable = new Dictionary<string, TextView>();
			
			m_updateList = new List<NotifyCodes>();
			m_updateList.Add(NotifyCodes.speaker_preset);
		}

        public v2PresetFragment(MiviLio.MiviLio remoteControl) : base()
        {
			m_currentPreset = string.Empty;
			
			PresetTable = new Dictionary<string, TextView>();
			m_updateList = new List<NotifyCodes>();
			m_updateList.Add(NotifyCodes.speaker_preset);
        	
        	m_remoteControl = remoteControl;
        }

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// If no fragment has this tag the field stays null and OnStart will throw.
			m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");

			m_PresetView = inflater.Inflate(Resource.Layout.fragment_preset, container, false);
			
			m_btnPreset1 = m_PresetView.FindViewById<TextView>(Resource.Id.btnPreset1);
			m_btnPreset2 = m_PresetView.FindViewById<TextView>(Resource.Id.btnPreset2);
			m_btnDirac = m_PresetView.FindViewById<TextView>(Resource.Id.btnDirac);
			
			// add event handlers
			m_btnPreset1.Click +=
				delegate { 
						m_remoteControl.issueCommand(Commands.preset1, "0", true); 				    
				};
			m_btnPreset2.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.preset2, "0", true); 					
				};
			m_btnDirac.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.dirac, "0", true); 					
				};
			
			// Cleared first because OnCreateView can run again on the same instance, and Add
			// throws on a key that is already present.
			PresetTable.Clear();
			// Keys must match the preset names the device reports exactly; an unknown name
			// highlights none.
			PresetTable.Add("Preset 1", m_btnPreset1);
			PresetTable.Add("Preset 2", m_btnPreset2);
			PresetTable.Add("Dirac", m_btnDirac);
			
			// set cached visibility for this view
			Hidden = m_hidden;
			// EnableButtons here sets only the Enabled flags; the colours follow when OnStart sets
			// CurrentPreset.
			EnableButtons = m_enableButtons;
			
			return m_PresetView;
		}

		public override void OnStart ()
		{
			base.OnStart ();
			CurrentPreset = m_dataFragment.CurrentPreset;
		}
		
		public override void OnStop ()
		{
			base.OnStop ();
			m_dataFragment.CurrentPreset = m_currentPreset;
		}
		
		public override void OnResume ()
		{
			base.OnResume ();
			
			RequestUpdate();
		}
		
		public void RequestUpdate()
		{
			// Blanks the shown preset before asking for it again, so an old name is not left on
			// screen.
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
		
		/// <summary>
		/// Does nothing until the fragment is added; the stored value is still recoloured on the
		/// next set.
		/// </summary>
		private void HighlightCurrentPreset(string currentPreset)
		{
			if(IsAdded)
			{
				// highlight current preset
				foreach (KeyValuePair<string, TextView> pair in PresetTable) 
				{
				    // Every button is first reset by its own Enabled state, then the match is
				    // overlaid, and the matched button gets input_color even when disabled. An
				    // empty or unknown name leaves all buttons in their reset colours.
				    if (pair.Value.Enabled)
				       pair.Value.SetTextColor(Resources.GetColor(Resource.Color.button_unselected_color));
				    else
				       pair.Value.SetTextColor(Resources.GetColor(Resource.Color.button_unavailable_color));
				}

				if (!currentPreset.Equals(string.Empty) && PresetTable.ContainsKey(currentPreset)) 
				   PresetTable[currentPreset].SetTextColor(Resources.GetColor(Resource.Color.input_color));			
			}
		}

		// Cached data
		
		public string CurrentPreset {
			get {return m_currentPreset;}
			set {
				m_currentPreset = value;
                HighlightCurrentPreset(m_currentPreset);
			}
		}
		
		public bool Hidden {
			// Reads the live view, so it throws before OnCreateView; the setter caches into
			// m_hidden instead.
			get { return m_PresetView.Visibility == ViewStates.Invisible; }
			set {
				m_hidden = value;
				if(m_PresetView != null)
				{
					m_PresetView.Visibility = (value == true) ? ViewStates.Invisible : ViewStates.Visible;
				}
			}
		}
			
		public bool EnableButtons {
			get {return m_enableButtons;}
			// Only the Enabled flags change, each button checked on its own; colours stay until
			// CurrentPreset is set again.
			set {
				m_enableButtons = value;
				if(m_btnPreset1 != null)
				{
					m_btnPreset1.Enabled = m_enableButtons;
				}
				if(m_btnPreset2 != null)
				{
					m_btnPreset2.Enabled = m_enableButtons;
				}
				if(m_btnDirac != null)
				{
					m_btnDirac.Enabled = m_enableButtons;
				}
			}
		}
	}
}
