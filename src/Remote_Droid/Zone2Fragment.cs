/*
 * Shows the zone-2 power, input and volume controls and sends their commands through the shared
 * MiviLio instance. Power sends one command per click, while input and volume each use a pair of
 * up/down touch listeners that step by +1 and -1. Values from the device come in through the
 * Zone2Power, Zone2Input and Zone2Volume setters, and they are saved to and restored from the
 * instance-state bundle. Each resume clears the three zone-2 readouts and requests fresh ones.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;                                                               
                                                               
using LormeRio;
using MiviLio;

namespace Remote_Droid
{
	public class Zone2Fragment : Fragment
	{
		/// <summary>
		/// Static, so every instance shares it. The parameterless constructor leaves the last
		/// assigned controller in place.
		/// </summary>
		static MiviLio.MiviLio m_remoteControl = null;
		View m_Zone2View = null;
		bool m_z2PowerOn = false;
		ImageButton m_btnZ2InputUp = null;
		ImageButton m_btnZ2InputDown = null;
		ImageButton m_btnZ2Power = null;
		ImageButton m_btnZ2VolumeUp = null;
		ImageButton m_btnZ2VolumeDown = null;
		TextView m_txtZ2Input = null;
		TextView m_txtZ2Power = null;
		TextView m_txtZ2Volume = null;

		bool m_enableButtons = false;
		/// <summary>
		/// Holds the three zone-2 codes that RequestUpdate clears and refreshes on every resume.
		/// </summary>
		List<NotifyCodes> m_updateList = null;

		public Zone2Fragment ()
		{
			m_updateList = new List<NotifyCodes> ();
			m_updateList.Add (NotifyCodes.zone2_power);
			m_updateList.Add (NotifyCodes.zone2_input);
			m_updateList.Add (NotifyCodes.zone2_volume);
		}

		public Zone2Fragment (MiviLio.MiviLio remoteControl)
		{
			m_updateList = new List<NotifyCodes> ();
			m_updateList.Add (NotifyCodes.zone2_power);
			m_updateList.Add (NotifyCodes.zone2_input);
			m_updateList.Add (NotifyCodes.zone2_volume);

			m_remoteControl = remoteControl;
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// These setters run before the view is inflated below. Zone2Power keeps its value in a
			// flag, while the text setters drop their values because the text views are not bound
			// yet.
			if (savedInstanceState != null)
			{
				Zone2Power = savedInstanceState.GetString ("z2power");
				Zone2Input = savedInstanceState.GetString ("z2input");
				Zone2Volume = savedInstanceState.GetString ("z2volume");
			} else {
				Zone2Power = string.Empty;
				Zone2Input = string.Empty;
				Zone2Volume = string.Empty;
			}

			m_Zone2View = inflater.Inflate (Resource.Layout.zone2power, container, false);

			m_btnZ2InputUp = m_Zone2View.FindViewById<ImageButton> (Resource.Id.btn_z2_input_up);
			m_btnZ2InputDown = m_Zone2View.FindViewById<ImageButton> (Resource.Id.btn_z2_input_down);
			m_btnZ2Power = m_Zone2View.FindViewById<ImageButton> (Resource.Id.btn_z2_pwr);
			m_btnZ2VolumeUp = m_Zone2View.FindViewById<ImageButton> (Resource.Id.btn_z2_volume_up);
			m_btnZ2VolumeDown = m_Zone2View.FindViewById<ImageButton> (Resource.Id.btn_z2_volume_down);
			m_txtZ2Input = m_Zone2View.FindViewById<TextView> (Resource.Id.txt_z2_input_state);
			m_txtZ2Volume = m_Zone2View.FindViewById<TextView> (Resource.Id.txt_z2_volume);

			// Power uses a plain Click. The input and volume buttons get touch listeners instead,
			// each built with the command and a step of "1" or "-1".
			m_btnZ2Power.Click += delegate {
				m_remoteControl.issueCommand (Commands.zone2_power, "0", true);
			};

			TouchListener tlZ2InputUp = new TouchListener (m_btnZ2InputUp, m_remoteControl, Commands.zone2_input, "1", false);
			m_btnZ2InputUp.SetOnTouchListener (tlZ2InputUp);

			TouchListener tlZ2InputDwn = new TouchListener (m_btnZ2InputDown, m_remoteControl, Commands.zone2_input, "-1", false);
			m_btnZ2InputDown.SetOnTouchListener (tlZ2InputDwn);

			TouchListener tlZ2VolumeUp = new TouchListener (m_btnZ2VolumeUp, m_remoteControl, Commands.zone2_volume, "1", false);
			m_btnZ2VolumeUp.SetOnTouchListener (tlZ2VolumeUp);

			TouchListener tlZ2VolumeDwn = new TouchListener (m_btnZ2VolumeDown, m_remoteControl, Commands.zone2_volume, "-1", false);
			m_btnZ2VolumeDown.SetOnTouchListener (tlZ2VolumeDwn);

			// Applies any enable flag set before the view existed.
			EnableButtons = m_enableButtons;
			return m_Zone2View;
		}

		public override void OnSaveInstanceState (Bundle savedInstanceState)
		{
			// The keys written here match the ones OnCreateView reads back.
			savedInstanceState.PutString ("z2power", Zone2Power);
			savedInstanceState.PutString ("z2input", Zone2Input);
			savedInstanceState.PutString ("z2volume", Zone2Volume);
			base.OnSaveInstanceState (savedInstanceState);
		}

		public override void OnResume ()
		{
			base.OnResume ();
			RequestUpdate ();

		}

		/// <summary>
		/// Blanks every code for the selected device before RequestUpdate asks for new values.
		/// Nothing is cleared when no device is selected.
		/// </summary>
		void ClearDisplay (List<NotifyCodes> notifyList)
		{
			PrirovoDevice device = m_remoteControl.GetSelectedDevice ();
			if (device != null) {
				foreach (NotifyCodes code in notifyList) {
					m_remoteControl.DisplayNotifyValue (device.Remote, code.ToString (), string.Empty, true);
				}
			}			
		}

		public void RequestUpdate ()
		{
			ClearDisplay (m_updateList);
			m_remoteControl.requestUpdate (m_updateList);
		}

		public string Zone2Input {
			get {
				// Empty before OnCreateView.
				return (m_txtZ2Input != null) ? m_txtZ2Input.Text : string.Empty;
			}
			set {
				if (m_txtZ2Input != null) {
					m_txtZ2Input.Text = value;
				}
			}
		}

		/// <summary>
		/// Backed by a bool rather than by the view, so it holds a value even before OnCreateView.
		/// Only the exact, case-sensitive string "On" counts as on; "on" or "Standby" read back as
		/// "Off". The button image is updated only when the button is bound.
		/// </summary>
		public string Zone2Power {
			get {
				return m_z2PowerOn ? "On" : "Off";
			}
			set {
				m_z2PowerOn = value.Equals ("On");
				if (m_btnZ2Power != null){
					if (m_z2PowerOn) {
						m_btnZ2Power.SetImageResource (Resource.Drawable.radioz2on);
					} else {
						m_btnZ2Power.SetImageResource (Resource.Drawable.radioz2off);
					}
				}
			}
		}

		public string Zone2Volume {
			get {
				return (m_txtZ2Volume != null) ? m_txtZ2Volume.Text : string.Empty;
			}
			set {
				if (m_txtZ2Volume != null) {
					m_txtZ2Volume.Text = value;
				}
			}
		}

		/// <summary>
		/// Reports true while no view exists. Once the view exists, it is true when the view is
		/// invisible.
		/// </summary>
		public bool Hidden {
			get {
				if (m_Zone2View != null) {
					return m_Zone2View.Visibility == ViewStates.Invisible;
				}
				return true;
			}
			set {
				if (m_Zone2View != null) {
					m_Zone2View.Visibility = value ? ViewStates.Invisible : ViewStates.Visible;
				}
			}
		}

		public bool EnableButtons {
			get {
				return m_enableButtons;
			}
			set {
				// The flag is stored first and applied once the views exist. A non-null
				// m_btnZ2InputUp is taken to mean that all five buttons are bound.
				m_enableButtons = value;
				if (m_btnZ2InputUp != null) {
					m_btnZ2InputUp.Enabled = m_enableButtons;
					m_btnZ2InputDown.Enabled = m_enableButtons;
					// Power stays enabled whatever the flag, so a click can always send the zone-2
					// power command.
					m_btnZ2Power.Enabled = true;
					m_btnZ2VolumeUp.Enabled = m_enableButtons;
					m_btnZ2VolumeDown.Enabled = m_enableButtons;
				}
			}
		}
	}
}
