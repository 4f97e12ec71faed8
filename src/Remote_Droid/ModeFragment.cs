/*
 * Shows a receiver's listening-mode controls. It inflates the mode layout, wires each button to
 * send a command through the shared MiviLio instance, and maps the mode names the device reports
 * onto buttons so the active one can be highlighted. State comes in from outside through
 * CurrentMode, HighlightCurrentMode, HighlightCurrentMovieMusic, the availability properties and
 * EnableButtons. The last selected names are kept in fields so EnableButtons can apply the
 * highlights again later. Most setters skip their work while the views are null, so OnCreateView
 * must run before they show anything, and each resume clears the displayed values for the codes in
 * m_updateList and requests fresh ones.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;

using LormeRio;
using MiviLio;

namespace Remote_Droid
{
	public class ModeFragment : Fragment
	{
		/// <summary>
		/// Static, so every ModeFragment shares one controller. The parameterless constructor
		/// leaves it as the last value set, and that is the controller a fragment recreated by the
		/// framework uses.
		/// </summary>
		static MiviLio.MiviLio m_remoteControl = null;
		View m_ModeView = null;
		DataFragment m_dataFragment = null;
		ImageButton m_btnModeUp = null;
		ImageButton m_btnModeDown = null;
		ImageButton m_btnMovie = null;
		ImageButton m_btnMusic = null;
		/// <summary>
		/// Maps each mode name the device reports to the button that stands for it. Many names
		/// share one button: all the Dolby and PLIIx variants map to m_btnModeDolby, and all the
		/// dts variants map to m_btnModeDTS.
		/// </summary>
		Dictionary<string, TextButton> ModeTable = new Dictionary<string, TextButton>();
		Dictionary<string, TextButton> MovieMusicTable = new Dictionary<string, TextButton>();
		TextButton m_btnModeAuto = null;
		TextButton m_btnModeStereo = null;
		TextButton m_btnModeAllStereo = null;
		TextButton m_btnModeSurround = null;
		TextButton m_btnModeDirect = null;
		TextButton m_btnModeDolby = null;
		TextButton m_btnModeDTS = null;
		TextButton m_btnModeRefStereo = null;
		TextButton m_btnModeMovie = null;
		TextButton m_btnModeMusic = null;
		TextView m_txtMode = null;

		/// <summary>
		/// Flags set before the view exists are cached here and applied at the end of OnCreateView,
		/// so they are not lost.
		/// </summary>
		bool m_enableButtons = false;
		bool m_hidden = false;
		/// <summary>
		/// The last names passed to the highlight methods. They are kept even while the views are
		/// absent, so EnableButtons can restore the highlight.
		/// </summary>
		string m_selectedMode = string.Empty;
		string m_currentMovieMusic = string.Empty;
		/// <summary>
		/// Notify codes that RequestUpdate clears and refreshes. Both constructors fill in the same
		/// thirteen codes.
		/// </summary>
		List<NotifyCodes> m_updateList = null;

		public ModeFragment ()
		{
			m_updateList = new List<NotifyCodes> ();
			m_updateList.Add (NotifyCodes.mode);
			m_updateList.Add (NotifyCodes.mode_ref_stereo);
			m_updateList.Add (NotifyCodes.mode_stereo);
			m_updateList.Add (NotifyCodes.mode_music);
			m_updateList.Add (NotifyCodes.mode_movie);
			m_updateList.Add (NotifyCodes.mode_direct);
			m_updateList.Add (NotifyCodes.mode_dolby);
			m_updateList.Add (NotifyCodes.mode_dts);
			m_updateList.Add (NotifyCodes.mode_all_stereo);
			m_updateList.Add (NotifyCodes.mode_surround);
			m_updateList.Add (NotifyCodes.mode_auto);
			m_updateList.Add (NotifyCodes.selected_mode);
			m_updateList.Add (NotifyCodes.selected_movie_music);
		}

		public ModeFragment (MiviLio.MiviLio remoteControl)
		{
			m_updateList = new List<NotifyCodes> ();
			m_updateList.Add (NotifyCodes.mode);
			m_updateList.Add (NotifyCodes.mode_ref_stereo);
			m_updateList.Add (NotifyCodes.mode_stereo);
			m_updateList.Add (NotifyCodes.mode_music);
			m_updateList.Add (NotifyCodes.mode_movie);
			m_updateList.Add (NotifyCodes.mode_direct);
			m_updateList.Add (NotifyCodes.mode_dolby);
			m_updateList.Add (NotifyCodes.mode_dts);
			m_updateList.Add (NotifyCodes.mode_all_stereo);
			m_updateList.Add (NotifyCodes.mode_surround);
			m_updateList.Add (NotifyCodes.mode_auto);
			m_updateList.Add (NotifyCodes.selected_mode);
			m_updateList.Add (NotifyCodes.selected_movie_music);

			// Assigning the static field changes the controller for every existing instance as
			// well.
			m_remoteControl = remoteControl;
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// Found by tag. EnableButtons reads its ControlVersion to choose between enabling the
			// per-mode buttons and hiding them.
			m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag ("dataFragment");

			// CurrentMode writes only to a text view that is already bound. On a fresh instance
			// m_txtMode is still null at this point, and the text is cleared again near the end of
			// this method.
			if (savedInstanceState != null)
			{
				CurrentMode = savedInstanceState.GetString ("mode");
			} else {
				CurrentMode = string.Empty;
			}

			m_ModeView = inflater.Inflate (Resource.Layout.mode, container, false);

			m_btnModeUp = m_ModeView.FindViewById <ImageButton> (Resource.Id.btn_mode_up);
			m_btnModeDown = m_ModeView.FindViewById <ImageButton> (Resource.Id.btn_mode_down);
			m_btnMovie = m_ModeView.FindViewById <ImageButton> (Resource.Id.btn_movie);
			m_btnMusic = m_ModeView.FindViewById <ImageButton> (Resource.Id.btn_music);

			m_txtMode = m_ModeView.FindViewById<TextView> (Resource.Id.txt_mode);

			m_btnModeAuto = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_auto);
			m_btnModeStereo = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_stereo);
			m_btnModeAllStereo = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_all_stereo);
			m_btnModeSurround = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_surround);
			m_btnModeDirect = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_direct);
			m_btnModeDolby = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_dolby);
			m_btnModeDTS = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_dts);
			m_btnModeRefStereo = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_ref_stereo);
			m_btnModeMovie = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_movie);
			m_btnModeMusic = m_ModeView.FindViewById<TextButton> (Resource.Id.btn_mode_music);

			// Up and down step the mode by +1 and -1 through the same command, using touch
			// listeners rather than Click. The layout must provide both buttons, because they are
			// not null-checked.
			TouchListener tlModeUp = new TouchListener (m_btnModeUp, m_remoteControl, Commands.mode, "1", false);
			m_btnModeUp.SetOnTouchListener (tlModeUp);

			TouchListener tlModeDown = new TouchListener (m_btnModeDown, m_remoteControl, Commands.mode, "-1", false);
			m_btnModeDown.SetOnTouchListener (tlModeDown);

			// These image buttons and the Movie/Music text buttons further down send the same
			// commands. Each of them is optional in the layout.
			if (m_btnMovie != null) {
				m_btnMovie.Click += delegate {
					m_remoteControl.issueCommand (Commands.movie, "0", true);
				};
			}

			if (m_btnMusic != null) {
				m_btnMusic.Click += delegate {
					m_remoteControl.issueCommand (Commands.music, "0", true);
				};
			}

			if (m_btnModeAuto != null)
			{
				m_btnModeAuto.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.auto, "0", true);
				};
			}

			if (m_btnModeStereo != null)
			{
				m_btnModeStereo.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.stereo, "0", true);
				};
			}

			if (m_btnModeAllStereo != null)
			{
				m_btnModeAllStereo.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.all_stereo, "0", true);
				};
			}

			if (m_btnModeSurround != null)
			{
				m_btnModeSurround.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.surround_mode, "0", true);
				};
			}

			if (m_btnModeDirect != null)
			{
				m_btnModeDirect.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.direct, "0", true);
				};
			}

			if (m_btnModeDolby != null)
			{
				m_btnModeDolby.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.dolby, "0", true);
				};
			}

			if (m_btnModeDTS != null)
			{
				m_btnModeDTS.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.dts, "0", true);
				};
			}

			if (m_btnModeRefStereo != null)
			{
				m_btnModeRefStereo.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.reference_stereo, "0", true);
				};
			}

			if (m_btnModeMovie != null)
			{
				m_btnModeMovie.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.movie, "0", true);
				};
			}

			if (m_btnModeMusic != null)
			{
				m_btnModeMusic.Click += delegate
				{
					m_remoteControl.issueCommand (Commands.music, "0", true);
				};
			}

			// Cleared first because OnCreateView can run again on the same instance, and
			// Dictionary.Add throws on a key that already exists.
			ModeTable.Clear ();
			ModeTable.Add ("Auto", m_btnModeAuto);
			ModeTable.Add ("Stereo", m_btnModeStereo);
			ModeTable.Add ("All Stereo", m_btnModeAllStereo);
			ModeTable.Add ("Surround", m_btnModeSurround);
			ModeTable.Add ("Direct", m_btnModeDirect);
			ModeTable.Add ("Dolby", m_btnModeDolby);
			ModeTable.Add ("Dolby Plus", m_btnModeDolby);
			ModeTable.Add ("Dolby THD", m_btnModeDolby);

			ModeTable.Add ("PLIIx Movie", m_btnModeDolby);
			ModeTable.Add ("PLIIx Music", m_btnModeDolby);
			ModeTable.Add ("PLIIx Game", m_btnModeDolby);
			ModeTable.Add ("Dolby EX", m_btnModeDolby);

			ModeTable.Add ("+PLIIx Movie", m_btnModeDolby);
			ModeTable.Add ("+PLIIx Music", m_btnModeDolby);

			ModeTable.Add ("dts", m_btnModeDTS);
			ModeTable.Add ("dts-HD", m_btnModeDTS);
			ModeTable.Add ("dts-HD MA", m_btnModeDTS);
			ModeTable.Add ("dts-HD HRA", m_btnModeDTS);
			ModeTable.Add ("dts EXP", m_btnModeDTS);

			ModeTable.Add ("dts Neo:6 Cinema", m_btnModeDTS);
			ModeTable.Add ("dts Neo:6 Music", m_btnModeDTS);

			ModeTable.Add ("dts-ES Matrix", m_btnModeDTS);
			ModeTable.Add ("dts-ES Discrete", m_btnModeDTS);

			// Names not listed here, such as a mode the device adds, highlight nothing.
			// HighlightCurrentMode logs them instead.
			ModeTable.Add ("Reference Stereo", m_btnModeRefStereo);

			MovieMusicTable.Clear ();
			MovieMusicTable.Add ("Movie", m_btnModeMovie);
			MovieMusicTable.Add ("Music", m_btnModeMusic);

			// Applies the flags cached before the view existed. EnableButtons runs last so that
			// every button reference and m_dataFragment are in place when it runs.
			Hidden = m_hidden;
			m_txtMode.Text = string.Empty;
			EnableButtons = m_enableButtons;
			return m_ModeView;
		}

		/// <summary>
		/// Saves the shown mode and the two remembered selections. OnCreateView reads back only the
		/// "mode" key.
		/// </summary>
		public override void OnSaveInstanceState (Bundle savedInstanceState)
		{
			savedInstanceState.PutString ("mode", CurrentMode);
			savedInstanceState.PutString ("selected_mode", m_selectedMode);
			savedInstanceState.PutString ("movie_music", m_currentMovieMusic);
			base.OnSaveInstanceState (savedInstanceState);
		}

		public override void OnResume ()
		{
			base.OnResume ();
			RequestUpdate ();
		}

		/// <summary>
		/// Writes an empty value for every code to the selected device's remote, so stale readouts
		/// vanish until new values arrive. With no device selected nothing is cleared, but
		/// RequestUpdate still sends the request.
		/// </summary>
		void ClearDisplay (List<NotifyCodes> notifyList)
		{
			PrirovoDevice device = m_remoteControl.GetSelectedDevice ();
			if (device != null) {
				foreach (NotifyCodes code in notifyList) {
					m_remoteControl.DisplayNotifyValue (device.Remote, code.ToString(), string.Empty, true);
				}
			}			
		}

		public void RequestUpdate ()
		{
			ClearDisplay (m_updateList);
			m_remoteControl.requestUpdate (m_updateList);
		}

		/// <summary>
		/// Reads as empty until OnCreateView has bound the text view, and writes made before then
		/// are dropped.
		/// </summary>
		public string CurrentMode {
			get {
				return (m_txtMode != null) ? m_txtMode.Text : string.Empty;
			}
			set {
				if (m_txtMode != null) {
					m_txtMode.Text = value;
				}
			}
		}

		/// <summary>
		/// The setter remembers the value so OnCreateView can apply it. The getter reads the view
		/// itself, so it needs the view to exist.
		/// </summary>
		public bool Hidden {
			get {
				return m_ModeView.Visibility == ViewStates.Invisible;
			}
			set {
				m_hidden = value;
				if (m_ModeView != null) {
					m_ModeView.Visibility = m_hidden ? ViewStates.Invisible : ViewStates.Visible;
				}
			}
		}

		/// <summary>
		/// Records the name first. Then, if the view exists and the fragment is attached, it clears
		/// every mapped button and lights the one for this name. For example, "dts-HD MA" lights
		/// m_btnModeDTS. An unknown name makes the indexer throw KeyNotFoundException, which is
		/// caught and logged, leaving every button unlit; an empty name also leaves them all unlit.
		/// </summary>
		public void HighlightCurrentMode (string currentMode)
		{
			m_selectedMode = currentMode;
			if (m_btnModeAuto != null && IsAdded) {
				// Several keys point to the same button, so a button may be cleared more than
				// once.
				foreach (KeyValuePair<string, TextButton> mode in ModeTable) {
					mode.Value.Highlighted = false;
				}
				if ((currentMode != string.Empty) && (ModeTable.Count > 0)) {
					try {
						ModeTable [currentMode].Highlighted = true;
					} catch (Exception) {
						Console.WriteLine ("Illegal value for selected mode: {0}", currentMode);
					}
				}
			}
		}

		/// <summary>
		/// Same steps as HighlightCurrentMode, applied to the Movie and Music text buttons; only
		/// the exact keys "Movie" and "Music" match. A non-null m_btnModeAuto is taken as the sign
		/// that the view exists.
		/// </summary>
		public void HighlightCurrentMovieMusic (string currentMovieMusic)
		{
			m_currentMovieMusic = currentMovieMusic;
			if (m_btnModeAuto != null && IsAdded) {
				foreach (KeyValuePair<string, TextButton> mode in MovieMusicTable) {
					mode.Value.Highlighted = false;
				}
				if (currentMovieMusic != string.Empty && MovieMusicTable.Count > 0) {
					try {
						MovieMusicTable [currentMovieMusic].Highlighted = true;
					} catch (Exception) {
						Console.WriteLine ("Illegal value for current movie/music: {0}", currentMovieMusic);
					}
				}
			}
		}

		public bool EnableButtons {
			get {
				return m_enableButtons;
			}
			set {
				m_enableButtons = value;
				// A non-null m_btnModeUp is taken to mean the view has been built. m_btnModeDown
				// is then used without its own check.
				if (m_btnModeUp != null) {
					m_btnModeUp.Enabled = m_enableButtons;
					m_btnModeDown.Enabled = m_enableButtons;

					if (m_btnMovie != null) {
						m_btnMovie.Enabled = m_enableButtons;
					}

					if (m_btnMusic != null) {
						m_btnMusic.Enabled = m_enableButtons;
					}
					if (m_btnModeAuto != null) {
					
						// From control version 2.0 the ten text buttons are used. Below that
						// version they are all hidden and their enabled state is left unchanged.
						if (m_dataFragment.ControlVersion >= 2.0) {
							// Each availability property returns the button's current Enabled
							// value. This AND therefore leaves a button off if it is already off,
							// and turns it off whenever m_enableButtons is false.
							m_btnModeAuto.Enabled = m_enableButtons && AutoButtonAvailable;
							m_btnModeStereo.Enabled = m_enableButtons && StereoButtonAvailable;
							m_btnModeAllStereo.Enabled = m_enableButtons && AllStereoButtonAvailable;
							m_btnModeSurround.Enabled = m_enableButtons && SurroundButtonAvailable;
							m_btnModeDirect.Enabled = m_enableButtons && DirectButtonAvailable;
							m_btnModeDolby.Enabled = m_enableButtons && DolbyButtonAvailable;
							m_btnModeDTS.Enabled = m_enableButtons && DTSButtonAvailable;
							m_btnModeRefStereo.Enabled = m_enableButtons && RefStereoButtonAvailable;
							m_btnModeMovie.Enabled = m_enableButtons && MovieButtonAvailable;
							m_btnModeMusic.Enabled = m_enableButtons && MusicButtonAvailable;

							// Runs only when enabling. It restores highlights from m_selectedMode
							// by comparing button references, so every key that shares a button
							// gives the same answer. For example, m_selectedMode "PLIIx Game" maps
							// to m_btnModeDolby, so Dolby lights and the rest go dark. An unknown
							// or empty name lights none.
							foreach (KeyValuePair<string, TextButton> mode in ModeTable) {
								if (m_enableButtons == true) {
									mode.Value.Highlighted = ModeTable.ContainsKey (m_selectedMode) && ModeTable [m_selectedMode] == mode.Value;
								}
							}

							// Lights only the button whose key equals m_currentMovieMusic exactly.
							foreach (KeyValuePair<string, TextButton> mode in MovieMusicTable) {
								if (m_enableButtons == true) {
									mode.Value.Highlighted = mode.Key.Equals (m_currentMovieMusic);
								}
							}
						} else {
							m_btnModeAuto.Hidden = true;
							m_btnModeStereo.Hidden = true;
							m_btnModeAllStereo.Hidden = true;
							m_btnModeSurround.Hidden = true;
							m_btnModeDirect.Hidden = true;
							m_btnModeDolby.Hidden = true;
							m_btnModeDTS.Hidden = true;
							m_btnModeRefStereo.Hidden = true;
							m_btnModeMovie.Hidden = true;
							m_btnModeMusic.Hidden = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each availability setter enables a single button if it is bound. The getters read the
		/// button directly, so they need the view to exist; EnableButtons reads them back when it
		/// combines them with its flag.
		/// </summary>
		public bool RefStereoButtonAvailable {
			get {
				return m_btnModeRefStereo.Enabled;
			}
			set {
				if (m_btnModeRefStereo != null) {
					m_btnModeRefStereo.Enabled = value;
				}
			}
		}

		public bool StereoButtonAvailable {
			get {
				return m_btnModeStereo.Enabled;
			}
			set {
				if (m_btnModeStereo != null) {
					m_btnModeStereo.Enabled  = value;
				}
			}
		}

		public bool MusicButtonAvailable {
			get {
				return m_btnModeMusic.Enabled;
			}
			set {
				if (m_btnModeMusic != null) {
					m_btnModeMusic.Enabled  = value;
				}
			}
		}

		public bool MovieButtonAvailable {
			get {
				return m_btnModeMovie.Enabled;
			}
			set {
				if (m_btnModeMovie != null) {
					m_btnModeMovie.Enabled = value;
				}
			}
		}

		public bool DirectButtonAvailable {
			get {
				return m_btnModeDirect.Enabled;
			}
			set {
				if (m_btnModeDirect != null) {
					m_btnModeDirect.Enabled = value;
				}
			}
		}

		public bool DolbyButtonAvailable {
			get {
				return m_btnModeDolby.Enabled;
			}
			set {
				if (m_btnModeDolby != null) {
					m_btnModeDolby.Enabled = value;
				}
			}
		}

		public bool DTSButtonAvailable {
			get {
				return m_btnModeDTS.Enabled;
			}
			set {
				if (m_btnModeDTS != null) {
					m_btnModeDTS.Enabled = value;
				}
			}
		}

		public bool AllStereoButtonAvailable {
			get {
				return m_btnModeAllStereo.Enabled;
			}
			set {
				if (m_btnModeAllStereo != null)
				{
					m_btnModeAllStereo.Enabled = value;
				}
			}
		}

		public bool SurroundButtonAvailable {
			get {
				return m_btnModeSurround.Enabled;
			}
			set {
				if (m_btnModeSurround != null) {
					m_btnModeSurround.Enabled = value;
				}
			}
		}

		public bool AutoButtonAvailable {
			get {
				return m_btnModeAuto.Enabled;
			}
			set {
				if (m_btnModeAuto != null) {
					m_btnModeAuto.Enabled = value;
				}
			}
		}
	}
}
