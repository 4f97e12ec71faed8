namespace MiviLio
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;
	using Android.Widget;

	using LormeRio;

	using Remote_Droid;

	/// <summary>
	/// Mivilio.
	/// </summary>
	[Activity (Label = "XMC Remote", MainLauncher = true, Icon = "@drawable/prirovo_e")]			
	public class MiviLio : Activity
	{
		/// <summary>
		/// The m_transponders.
		/// </summary>
		private PingTransponders m_transponders;

		/// <summary>
		/// The m_device list.
		/// </summary>
		private List<PrirovoDevice> m_deviceList;

		/// <summary>
		/// The m_device map.
		/// </summary>
		private Dictionary<string, PrirovoDevice> m_deviceMap;

		/// <summary>
		/// The m_Zone 1 power on.
		/// </summary>
		private bool m_zone1PowerOn;

		/// <summary>
		/// The m_Zone 2 power on.
		/// </summary>
		private bool m_zone2PowerOn;

		/// <summary>
		/// The m_Zone 1 tuner selected.
		/// </summary>
		private bool m_zone1TunerSelected;

		/// <summary>
		/// The m_Zone 2 tuner selected.
		/// </summary>
		private bool m_zone2TunerSelected;

		/// <summary>
		/// The m_picker.
		/// </summary>
		private Spinner m_picker;

		/// <summary>
		/// The m_version text.
		/// </summary>
		private TextView m_versionText;

		/// <summary>
		/// The m_picker strings.
		/// </summary>
		private List<string> m_pickerStrings;

		/// <summary>
		/// The m_picker list.
		/// </summary>
		private ArrayAdapter<string> m_pickerList;

		/// <summary>
		/// The m_selected index.
		/// </summary>
		private int m_selectedIndex = 0;

		/// <summary>
		/// The m_button refresh.
		/// </summary>
		private Button m_buttonRefresh;

		/// <summary>
		/// The data fragment.
		/// </summary>
		private DataFragment dataFragment;

		/// <summary>
		/// The m_info fragment.
		/// </summary>
		private InfoFragment m_infoFragment;

		/// <summary>
		/// The m_inputs fragment.
		/// </summary>
		private InputsFragment m_inputsFragment;

		/// <summary>
		/// The m_power fragment.
		/// </summary>
		private PowerFragment m_powerFragment;

		/// <summary>
		/// The m_volume fragment.
		/// </summary>
		private VolumeFragment m_volumeFragment;

		/// <summary>
		/// The m_menu fragment.
		/// </summary>
		private MenuFragment m_menuFragment;

		/// <summary>
		/// The m_trim fragment.
		/// </summary>
		private TrimFragment m_trimFragment;

		/// <summary>
		/// The m_mode fragment.
		/// </summary>
		private ModeFragment m_modeFragment;

		/// <summary>
		/// The m_preset fragment.
		/// </summary>
		private PresetFragment m_presetFragment;

		/// <summary>
		/// The m_dim fragment.
		/// </summary>
		private DimFragment m_dimFragment;

		/// <summary>
		/// The m_loudness fragment.
		/// </summary>
		private LoudnessFragment m_loudnessFragment;

		/// <summary>
		/// The m_v2info fragment.
		/// </summary>
		private v2InfoFragment m_v2infoFragment;

		/// <summary>
		/// The m_v2tuner info fragment.
		/// </summary>
		private v2TunerInfoFragment m_v2tunerInfoFragment;

		/// <summary>
		/// The m_v2menu fragment.
		/// </summary>
		private v2MenuFragment m_v2menuFragment;

		/// <summary>
		/// The m_v2preset fragment.
		/// </summary>
		private v2PresetFragment m_v2presetFragment;

		/// <summary>
		/// The m_v2inputs fragment.
		/// </summary>
		private v2InputsFragment m_v2inputsFragment;

		/// <summary>
		/// The m_v2tuner fragment.
		/// </summary>
		private v2TunerFragment m_v2tunerFragment;

		/// <summary>
		/// The m_v2zone 2 fragment.
		/// </summary>
		private v2Zone2Fragment m_v2zone2Fragment;

		/// <summary>
		/// The m_v2power volume fragment.
		/// </summary>
		private v2PowerVolumeFragment m_v2powerVolumeFragment;

		/// <summary>
		/// The m_v2rethink fragment.
		/// </summary>
		private v2RethinkFragment m_v2rethinkFragment;

		/// <summary>
		/// The m_v2trim fragment.
		/// </summary>
		private v2TrimFragment m_v2trimFragment;

		/// <summary>
		/// The m_zone 2 fragment.
		/// </summary>
		private Zone2Fragment m_zone2Fragment;

		/// <summary>
		/// The m_tuner fragment.
		/// </summary>
		private TunerFragment m_tunerFragment;

		/// <summary>
		/// The m_repeat cmd timer.
		/// </summary>
		private System.Threading.Timer m_repeatCmdTimer;

		/// <summary>
		/// The m_repeat cmd delegate.
		/// </summary>
		private System.Threading.TimerCallback m_repeatCmdDelegate;

		/// <summary>
		/// The m_command repeat args.
		/// </summary>
		private CommandRepeatArgs m_cmdRepeatArgs;

		/// <summary>
		/// The m_throttle cmd timer.
		/// </summary>
		private System.Threading.Timer m_throttleCmdTimer;

		/// <summary>
		/// The m_throttle cmd delegate.
		/// </summary>
		private System.Threading.TimerCallback m_throttleCmdDelegate;

		/// <summary>
		/// Throttled commands ok to send.
		/// </summary>
		private bool m_throttledCmdOKtoSend;

		/// <summary>
		/// The m_current device.
		/// </summary>
		private PrirovoDevice m_currentDevice;

		/// <summary>
		/// The m_current screen id
		/// </summary>
		private int m_currentScreen;

		/// <summary>
		/// The m_selected target.
		/// </summary>
		private string m_selectedTarget;

		/// <summary>
		/// The fragment structure.
		/// </summary>
		private class FragmentStruct
		{
			/// <summary>
			/// The m_frag.
			/// </summary>
			private Fragment m_frag;

			/// <summary>
			/// The m_frag I d.
			/// </summary>
			private int m_fragID;

			/// <summary>
			/// Initializes a new instance of the <see cref="MiviLio.MiviLio+FragmentStruct"/> class.
			/// </summary>
			/// <param name='frag'>
			/// Frag.
			/// </param>
			/// <param name='id'>
			/// Id.
			/// </param>
			public FragmentStruct (Fragment frag, int id)
			{
				m_frag = frag;
				m_fragID = id;
			}

			/// <summary>
			/// Gets or sets the frag.
			/// </summary>
			/// <value>
			/// The frag.
			/// </value>
			public Fragment Frag {
				get {
					return m_frag;
				}
				set {
					m_frag = value;
				}
			}

			/// <summary>
			/// Gets or sets the I.
			/// </summary>
			/// <value>
			/// The I.
			/// </value>
			public int ID {
				get {
					return m_fragID;
				}
				set {
					m_fragID = value;
				}
			}
		}

		/// <summary>
		/// The m_zone1 tab fragments.
		/// </summary>
		private List<FragmentStruct> m_zone1TabFragments;

		/// <summary>
		/// The m_settings tab fragments.
		/// </summary>
		private List<FragmentStruct> m_settingsTabFragments;

		/// <summary>
		/// The m_zone2 tab fragments.
		/// </summary>
		private List<FragmentStruct> m_zone2TabFragments;

		/// <summary>
		/// The m_tuner tab fragments.
		/// </summary>
		private List<FragmentStruct> m_tunerTabFragments;

		/// <summary>
		/// The subscription list.
		/// </summary>
		private List<NotifyCodes> m_subscriptionList;

		/// <summary>
		/// Prevent repeat events from being sent for sliders (throttle).
		/// </summary>
		bool sliderDown;

		public MiviLio ()
		{
			m_deviceList = new List<PrirovoDevice>();
			m_deviceMap = new Dictionary<string, PrirovoDevice>();
			m_currentScreen = Resource.Layout.main;
			m_subscriptionList = new List<NotifyCodes> {
				NotifyCodes.power,
				NotifyCodes.zone2_power,
				NotifyCodes.input_1,
				NotifyCodes.input_2,
				NotifyCodes.input_3,
				NotifyCodes.input_4,
				NotifyCodes.input_5,
				NotifyCodes.input_6,
				NotifyCodes.input_7,
				NotifyCodes.input_8,
				NotifyCodes.mode_ref_stereo,
				NotifyCodes.mode_stereo,
				NotifyCodes.mode_music,
				NotifyCodes.mode_movie,
				NotifyCodes.mode_direct,
				NotifyCodes.mode_dolby,
				NotifyCodes.mode_dts,
				NotifyCodes.mode_all_stereo,
				NotifyCodes.mode_auto,
				NotifyCodes.mode_surround,
				NotifyCodes.source_tuner,
				NotifyCodes.source,
				NotifyCodes.dim,
				NotifyCodes.mode,
				NotifyCodes.center,
				NotifyCodes.subwoofer,
				NotifyCodes.surround,
				NotifyCodes.back,
				NotifyCodes.volume,
				NotifyCodes.loudness,
				NotifyCodes.speaker_preset,
				NotifyCodes.zone2_volume,
				NotifyCodes.zone2_input,
				NotifyCodes.tuner_band,
				NotifyCodes.tuner_channel,
				NotifyCodes.tuner_signal,
				NotifyCodes.tuner_program,
				NotifyCodes.tuner_RDS,
				NotifyCodes.audio_input,
				NotifyCodes.audio_bitstream,
				NotifyCodes.audio_bits,
				NotifyCodes.video_input,
				NotifyCodes.video_format,
				NotifyCodes.video_space,
				NotifyCodes.treble,
				NotifyCodes.bass,
				NotifyCodes.selected_movie_music,
				NotifyCodes.selected_mode
			};

			// set up repeat command timer
			m_repeatCmdDelegate = new System.Threading.TimerCallback (RepeatableCommandTimerEvent);
			m_cmdRepeatArgs = new CommandRepeatArgs ();
			// The timer is created disarmed (Infinite due time and period) and only starts when
			// Change is called. Its state is the single shared args object, so each new repeatable
			// command overwrites what the running timer sends.
			m_repeatCmdTimer = new System.Threading.Timer (RepeatableCommandTimerEvent, m_cmdRepeatArgs, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

			// set up throttle timer
			m_throttleCmdDelegate = new System.Threading.TimerCallback (ThrottleCommandTimerEvent);
			m_throttledCmdOKtoSend = true;
			m_throttleCmdTimer = new System.Threading.Timer (ThrottleCommandTimerEvent, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

		}

		private enum ScreenSize_t
		{
			small = 0,
			normal,
			large,
			xlarge
		}

		/// <summary>
		/// Raises the save instance state event.
		/// </summary>
		/// <param name='outState'>
		/// Out state.
		/// </param>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			// The current layout id is saved so the same screen can be restored after recreation.
			outState.PutInt("current_screen", m_currentScreen);
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name='bundle'>
		/// Bundle.
		/// </param>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			if (bundle != null)
			{
				// The saved screen id is restored when the activity is recreated. A missing key
				// gives 0.
				m_currentScreen = bundle.GetInt ("current_screen", 0);
			}

			// Find or create data fragment
			dataFragment =
				(DataFragment) FragmentManager.FindFragmentByTag("dataFragment");

			// create fragment and add it to activity
			if (dataFragment == null)
			{
				dataFragment = new DataFragment();
				FragmentManager.BeginTransaction().
					Add(dataFragment, "dataFragment").Commit();
			}

			// restore selected target from data fragment
			m_selectedTarget = dataFragment.SelectedTarget;

			ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
			SetContentView (Resource.Layout.main);

			// find the device picker
			m_picker = FindViewById<Spinner> (Resource.Id.devicePicker);

			m_pickerStrings = new List<string> ();

			m_pickerList = new ArrayAdapter<string> (this, Android.Resource.Layout.SimpleSpinnerItem, m_pickerStrings);
			m_pickerList.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
			populateDeviceList (m_picker, m_pickerList);

			Android.App.ActionBar.Tab mainTab = ActionBar.NewTab ();
			mainTab.SetText (this.Resources.GetString (Resource.String.mainTabText));

			// Reselecting the main tab inflates the main layout again, so the picker, version text
			// and refresh button must be looked up and wired up again each time.
			mainTab.TabSelected += (sender, args) => {
				SetContentView(Resource.Layout.main);
				m_picker = FindViewById<Spinner> (Resource.Id.devicePicker);
				m_picker.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs> (Picker_SelectedIndexChanged);
				m_picker.Adapter = m_pickerList;

				if (m_pickerList.Count != 0) {
					int idx = 0;
					bool found = false;
					foreach (PrirovoDevice device in m_deviceList) {
						// This assumes m_currentDevice is set whenever the picker has items, which
						// populateDeviceList ensures when it finds any device.
						if (device.Name.Equals (m_currentDevice.Name)) {
							m_picker.SetSelection (idx);
							found = true;
						}
						idx++;
					}
					// If the current device is no longer listed, the picker falls back to the
					// first entry.
					if (!found)
					{
						m_picker.SetSelection (0);
					}
				}
				m_versionText = FindViewById<TextView> (Resource.Id.version_text);
				m_versionText.Text = "XMC Remote Version " + PackageManager.GetPackageInfo (this.PackageName, 0).VersionName + "\n" +
					"Copyright 2016 Contoso Devices Ltd and Prirovo Audio Corporation";
				m_buttonRefresh = FindViewById<Button> (Resource.Id.buttonRefresh);
				m_buttonRefresh.Click += delegate(object e, EventArgs v) {
					populateDeviceList(m_picker, m_pickerList);
				};
			};

			ActionBar.AddTab (mainTab);


			// adjust layout based on screen size
			ScreenSize_t size = this.GetScreenSize ();

			// these screen sizes use the tabbed main screen
			if (size == ScreenSize_t.small || size == ScreenSize_t.normal) {
				// Phone-sized screens are locked to portrait because their tab layouts are
				// portrait only.
				RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;

				m_infoFragment = new InfoFragment (this);
				m_inputsFragment = new InputsFragment (this);
				m_powerFragment = new PowerFragment (this);
				m_volumeFragment = new VolumeFragment (this);
				m_menuFragment = new MenuFragment (this);
				m_trimFragment = new TrimFragment (this);
				m_modeFragment = new ModeFragment (this);
				m_dimFragment = new DimFragment (this);
				m_loudnessFragment = new LoudnessFragment (this);
				m_presetFragment = new PresetFragment (this);
				m_zone2Fragment = new Zone2Fragment (this);
				m_tunerFragment = new TunerFragment (this);

				// these are the fragments tabbed within the Main tab.
				m_zone1TabFragments = new List<FragmentStruct> ();
				m_zone1TabFragments.Add (new FragmentStruct (m_infoFragment, Resource.Id.infoFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_inputsFragment, Resource.Id.inputsFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_powerFragment, Resource.Id.powerFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_volumeFragment, Resource.Id.volumeFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_menuFragment, Resource.Id.menuFragment));

				AddTab (this.Resources.GetString (Resource.String.zone1TabText), 0, Resource.Layout.zone1Tab, m_zone1TabFragments, StartZone1TabSmall);

				// these are the fragments tabbed within the Settings tab.
				m_settingsTabFragments = new List<FragmentStruct> ();
				m_settingsTabFragments.Add (new FragmentStruct (m_trimFragment, Resource.Id.trimFragment));
				m_settingsTabFragments.Add (new FragmentStruct (m_modeFragment, Resource.Id.modeFragment));
				m_settingsTabFragments.Add (new FragmentStruct (m_dimFragment, Resource.Id.dimFragment));
				m_settingsTabFragments.Add (new FragmentStruct (m_loudnessFragment, Resource.Id.loudnessFragment));
				m_settingsTabFragments.Add (new FragmentStruct (m_presetFragment, Resource.Id.presetFragment));

				// trims, mode, dim, loudness, preset
				AddTab (this.Resources.GetString (Resource.String.settingsTabText), 0, Resource.Layout.settingsTab, m_settingsTabFragments, StartSettingsTabSmall);

				// these are the fragments tabbed within the Zone2 tab.
				m_zone2TabFragments = new List<FragmentStruct> ();
				m_zone2TabFragments.Add (new FragmentStruct (m_zone2Fragment, Resource.Id.zone2Fragment));

				// zone 2 
				AddTab (this.Resources.GetString (Resource.String.zone2TabText), 0, Resource.Layout.zone2Tab, m_zone2TabFragments, StartZone2TabSmall);

				// these are the fragments tabbed within the Tuner tab.
				m_tunerTabFragments = new List<FragmentStruct> ();
				m_tunerTabFragments.Add (new FragmentStruct (m_tunerFragment, Resource.Id.tunerFragment));

				AddTab (this.Resources.GetString (Resource.String.tunerTabText), 0, Resource.Layout.tunerTab, m_tunerTabFragments, StartTunerTabSmall);

			}

			// the main screen displays everything, no need for tab menuing
			if (size == ScreenSize_t.large || size == ScreenSize_t.xlarge) {

				m_modeFragment = new ModeFragment (this);
				m_v2menuFragment = new v2MenuFragment (this);
				m_v2infoFragment = new v2InfoFragment (this);
				m_v2presetFragment = new v2PresetFragment (this);
				m_v2inputsFragment = new v2InputsFragment (this);
				m_v2tunerFragment = new v2TunerFragment (this);
				m_v2zone2Fragment = new v2Zone2Fragment (this);
				m_v2powerVolumeFragment = new v2PowerVolumeFragment (this);
				m_v2tunerInfoFragment = new v2TunerInfoFragment (this);
				m_v2rethinkFragment = new v2RethinkFragment (this);
				m_v2trimFragment = new v2TrimFragment (this);

				m_zone1TabFragments = new List<FragmentStruct> ();
				m_zone1TabFragments.Add (new FragmentStruct (m_v2inputsFragment, Resource.Id.inputsFragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2powerVolumeFragment, Resource.Id.powerVolumeFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2menuFragment, Resource.Id.menuFragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2trimFragment, Resource.Id.trimFragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_modeFragment, Resource.Id.modeFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2presetFragment, Resource.Id.presetFragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2infoFragment, Resource.Id.infoFragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2tunerInfoFragment, Resource.Id.tunerInfoFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2rethinkFragment, Resource.Id.rethinkFragment));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2zone2Fragment, Resource.Id.zone2Fragmentv2));
				m_zone1TabFragments.Add (new FragmentStruct (m_v2tunerFragment, Resource.Id.tunerFragmentv2));

				AddTab (this.Resources.GetString (Resource.String.zone1TabText), 0, Resource.Layout.mainv2, m_zone1TabFragments, StartMainTabLarge);
			}
		}

		/// <summary>
		/// Raises the stop event.
		/// </summary>
		protected override void OnStop ()
		{
			base.OnStop ();

			// The state is copied into the retained data fragment before halting devices, so
			// OnCreate and populateDeviceList can restore the same target and screen.
			dataFragment.CurrentDevice = m_currentDevice;
			dataFragment.SelectedTarget = m_selectedTarget;
			dataFragment.CurrentScreenID = m_currentScreen;

			HaltSubscribedDevices();
		}

		/// <summary>
		/// Raises the restart event.
		/// </summary>
		protected override void OnRestart ()
		{
			base.OnRestart ();
			// Resubscription happens on restart because OnStop unsubscribed every device and
			// released the sockets.
			ResumeSelectedDevice ();
		}

		/// <summary>
		/// Raises the start event.
		/// </summary>
		protected override void OnStart ()
		{
			base.OnStart ();
		}
 
		/// <summary>
		/// Picker_s the selected index changed.
		/// </summary>
		/// <param name='sender'>
		/// Sender.
		/// </param>
		/// <param name='e'>
		/// E.
		/// </param>
		void Picker_SelectedIndexChanged (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			m_selectedIndex =  e.Position;
			changeTarget (string.Format ("{0}", m_picker.GetItemAtPosition (m_selectedIndex)));
		}

		/// <summary>
		/// Gets the size of the screen.
		/// </summary>
		/// <returns>
		/// The screen size.
		/// </returns>
		private ScreenSize_t GetScreenSize()
		{
			float width;
			float height;
			ScreenSize_t screenSize = ScreenSize_t.small;
			Android.Views.SurfaceOrientation rotation = WindowManager.DefaultDisplay.Rotation;

			Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics ();
			WindowManager.DefaultDisplay.GetMetrics (metrics);
			System.Console.WriteLine("Size is {0} X {1} pixels", metrics.WidthPixels.ToString(), metrics.HeightPixels.ToString());


			if (rotation == Android.Views.SurfaceOrientation.Rotation0 || rotation == Android.Views.SurfaceOrientation.Rotation180) {
				// Converts pixels to density-independent units (pixels × 160 / dpi) using the
				// measured physical dpi, not the bucketed density. For example, 1080 px across at
				// 480 dpi gives 1080 × 160 / 480 = 360 dp.
				width = metrics.WidthPixels * 160 / metrics.Xdpi;
				height = metrics.HeightPixels * 160 / metrics.Ydpi;
			} else {
				// In landscape the axes are swapped, so width and height always describe the
				// portrait shape and the size class does not change when the device is rotated.
				height = metrics.WidthPixels * 160 / metrics.Xdpi;
				width = metrics.HeightPixels * 160 / metrics.Ydpi;
			}
			// find the right layout for the screen
			if (width > 320f && height > 470f)
			{
				screenSize = ScreenSize_t.normal;
			}
			if (width > 480f && height > 640f)
			{
				screenSize = ScreenSize_t.large;
			}
			if (width > 720f && height > 1024f)
			{

				screenSize = ScreenSize_t.xlarge;
			}

			return screenSize;
		}

		/// <summary>
		/// Adds the tab.
		/// </summary>
		/// <param name='tabText'>
		/// Tab text.
		/// </param>
		/// <param name='iconResourceId'>
		/// Icon resource identifier.
		/// </param>
		/// <param name='screenID'>
		/// Screen I.
		/// </param>
		/// <param name='fragList'>
		/// Frag list.
		/// </param>
		private void AddTab (string tabText, int iconResourceId, int screenID, List<FragmentStruct> fragList, Action StartTab)
		{
			Android.App.ActionBar.Tab newTab = ActionBar.NewTab ();
			newTab.SetText (tabText);
			newTab.TabSelected += (sender, e) => {
				SetContentView (screenID); 
				m_currentScreen = screenID;
				foreach (FragmentStruct fs in fragList) {
				// The new layout may already hold a fragment in the container with the same id. It
				// is removed in the same transaction before the tab's own fragment is added, so
				// the container never holds two.
				Android.App.Fragment existing =	FragmentManager.FindFragmentById(fs.ID);
				if (existing != null) {
					e.FragmentTransaction.Remove (existing);
				}
					e.FragmentTransaction.Add (fs.ID, fs.Frag); 
				}
				// This runs after the fragments are queued in the tab transaction.
				StartTab();
			};
			newTab.TabUnselected += (sender, e) => {
				foreach (FragmentStruct fs in fragList) {
					// Fragments are removed when the tab is left so they can be added again the
					// next time the tab is selected.
					e.FragmentTransaction.Remove (fs.Frag); 
				}
			};
			ActionBar.AddTab(newTab);

		}

		// this gets called when a tab is selected
		private void StartZone1TabSmall()
		{
		}

		private void StartSettingsTabSmall()
		{
		}

		private void StartTunerTabSmall() 
		{
		}

		private void StartZone2TabSmall()
		{
		}

		private void StartMainTabLarge()
		{
			// The inputs fragment exists only in the large layout, hence the null check.
			if (m_v2inputsFragment != null)
				m_v2inputsFragment.StartFragment ();
		}

		public void SetControlVersion (string controlVersion)
		{
			// Only "1.0" and "2.0" are recognised. Any other string leaves the previous
			// ControlVersion unchanged.
			switch (controlVersion) {
			case "1.0":
				dataFragment.ControlVersion = 1.0;
				break;
			case "2.0":
				dataFragment.ControlVersion = 2.0;
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Changes the target.
		/// </summary>
		/// <param name='selectedTarget'>
		/// Selected target.
		/// </param>
		public void changeTarget (string selectedTarget)
		{
			// the previous device needs to cancel its threads
			if (m_currentDevice != null) {
				// The old device's threads are closed first so that notifications from two devices
				// are not processed at the same time.
				m_currentDevice.Remote.CloseThreads ();
			}

			m_selectedTarget = selectedTarget;
			if (string.Empty != selectedTarget) {
				// A non-empty target must already be a key in m_deviceMap, otherwise the
				// dictionary indexer throws. An empty target only clears the selection after the
				// old device's threads are closed.
				m_currentDevice = m_deviceMap [selectedTarget];

				// start the new device's threads
				m_currentDevice.Remote.StartThreads ();

				// The first selection subscribes the device. A device that is already subscribed
				// only gets a full update request, so all fields are refreshed without subscribing
				// twice.
				if (!m_currentDevice.Subscribed) {
					
					m_currentDevice.Subscribed = m_currentDevice.Remote.sendSubscriptionPacket (m_subscriptionList);

				} else {
					// Device is already subscribed, update all fields in view
					m_currentDevice.Remote.sendUpdateRequest (m_subscriptionList);
				}

				// once the app is updated, reset the Control version from the new device
				SetControlVersion (m_currentDevice.ControlVersion);

				// update display to fit the new device
				if (m_infoFragment != null)
					m_infoFragment.RequestUpdate ();
				if (m_inputsFragment != null)
					m_inputsFragment.RequestUpdate ();
				if (m_v2inputsFragment != null)
					m_v2inputsFragment.RequestUpdate ();
				if (m_powerFragment != null)
					m_powerFragment.RequestUpdate ();
				if (m_volumeFragment != null)
					m_volumeFragment.RequestUpdate ();
				if (m_trimFragment != null)
					m_trimFragment.RequestUpdate ();
				if (m_modeFragment != null)
					m_modeFragment.RequestUpdate ();
				if (m_dimFragment != null)
					m_dimFragment.RequestUpdate ();
				if (m_loudnessFragment != null)
					m_loudnessFragment.RequestUpdate ();
				if (m_presetFragment != null)
					m_presetFragment.RequestUpdate ();
				if (m_v2presetFragment != null)
					m_v2presetFragment.RequestUpdate ();
				if (m_v2infoFragment != null)
					m_v2infoFragment.RequestUpdate ();
				if (m_v2tunerInfoFragment != null)
					m_v2tunerInfoFragment.RequestUpdate ();
				if (m_v2rethinkFragment != null)
					m_v2rethinkFragment.RequestUpdate ();
				if (m_v2tunerFragment != null)
					m_v2tunerFragment.RequestUpdate ();
				if (m_v2powerVolumeFragment != null)
					m_v2powerVolumeFragment.RequestUpdate ();
				if (m_v2trimFragment != null)
					m_v2trimFragment.RequestUpdate ();
				if (m_zone2Fragment != null)
					m_zone2Fragment.RequestUpdate ();
				if (m_v2zone2Fragment != null)
					m_v2zone2Fragment.RequestUpdate ();
				if (m_tunerFragment != null)
					m_tunerFragment.RequestUpdate ();
			}

		}

		/// <summary>
		/// Clears the display.
		/// </summary>
		private void ClearDisplay(List<NotifyCodes> notifyList)
		{
			// go to the main thread to perform GUI update
			foreach (NotifyCodes s in notifyList) {
				// Every listed field is pushed through the normal notify path with an empty value
				// and visible set to true, which blanks the text but leaves buttons available if
				// power is on.
				DisplayNotifyValue (GetSelectedDevice ().Remote, s.ToString (), string.Empty, true);
			}
		}

		/// <summary>
		/// Populates the device list.
		/// </summary>
		/// <param name='picker'>
		/// Picker.
		/// </param>
		/// <param name='pickerList'>
		/// Picker list.
		/// </param>
		public void populateDeviceList (Spinner picker, ArrayAdapter pickerList)
		{

			// clean out the old device lists first
			pickerList.Clear ();
			// Threads and sockets of the old devices are closed before rediscovery so the new
			// CommandRemote objects can open their own.
			foreach (PrirovoDevice device in m_deviceList) {

				// close out the threads & port for each device
				device.Remote.CloseThreads ();
				device.Remote.ReleaseSockets ();
			}

			// The current device is restored from the retained data fragment before the lists are
			// rebuilt. Further down, the rediscovered device of that name takes its place, or the
			// first discovered device when nothing is stored or none has that name.
			m_currentDevice = dataFragment.CurrentDevice;

			m_deviceList.Clear ();
			m_deviceMap.Clear ();

			// discover new devices
			m_transponders = new PingTransponders ();
			m_deviceList = m_transponders.GetTransponderList ();
			foreach (PrirovoDevice device in m_deviceList) {
			
				// de-dupe the list by making unique names for each entry
				int num = 2;
				string name = device.Name;
				// A name is compared against the entries already in the picker, renamed ones too, so
				// the first device keeps its name and later ones get " 2", " 3" and so on appended.
				// For example, "XMC" followed by another "XMC" becomes "XMC" and "XMC 2".
				for (int n = 0; n < pickerList.Count; n++) {
					if (device.Name.Equals (pickerList.GetItem (n).ToString ())) {
						device.Name = name + " " + num.ToString ();
						num++;
					}
				}
				pickerList.Add (device.Name);
				// The map is keyed by the displayed (possibly renamed) name, because changeTarget
				// and issueCommand look devices up using the picker string.
				m_deviceMap [device.Name] = device;

				CommandRemote remote = new CommandRemote (device);
				remote.MainForm = this;
				device.Remote = remote;
			}

			// if a device was discovered, start it up
			if (m_deviceList.Count != 0) {
				// Only the current device gets its threads started here. Any other device starts
				// only when changeTarget selects it.
				if (m_currentDevice == null || !m_deviceMap.TryGetValue (m_currentDevice.Name, out m_currentDevice)) {
					m_currentDevice = m_deviceList [0];
				}
				m_currentDevice.Remote.StartThreads ();
				SetControlVersion (m_currentDevice.ControlVersion);
			} else {
				// with no device found, nothing is selected
				m_selectedTarget = null;
			}
		}

		/// <summary>
		/// Halts the subscribed devices.
		/// </summary>
		public void HaltSubscribedDevices()
		{
			PrirovoDevice device = null;
			foreach (PrirovoDevice d in m_deviceList) {
				device = d;
				if (d.Subscribed) {
					// Each subscribed device is unsubscribed before its threads are closed, so the
					// unsubscribe is sent while the remote is still running.
					d.Remote.sendUnsubscribePacket (m_subscriptionList);
					d.Subscribed = false;
				}
				d.Remote.CloseThreads ();
			}

			// release the socket after all devices are unsubscribed
			if (null != device) {
				device.Remote.ReleaseSockets ();
			}


		}

		/// <summary>
		/// Resumes the selected device.
		/// </summary>
		public void ResumeSelectedDevice()
		{
			PrirovoDevice device = GetSelectedDevice ();
			if (device != null) {
				// Only an unsubscribed device is reconnected. A device still marked as subscribed
				// is left alone and the views are not refreshed.
				if (!device.Subscribed) {
					// The sockets are reconnected before the threads start and before the
					// subscription is sent, since OnStop released them.
					device.Remote.ConnectSockets(device);
					device.Remote.StartThreads ();
					device.Subscribed = device.Remote.sendSubscriptionPacket (m_subscriptionList);

					// update display to fit the new device
					if (m_infoFragment != null)
						m_infoFragment.RequestUpdate ();
					if (m_inputsFragment != null)
						m_inputsFragment.RequestUpdate ();
					if (m_v2inputsFragment != null)
						m_v2inputsFragment.RequestUpdate ();
					if (m_powerFragment != null)
						m_powerFragment.RequestUpdate ();
					if (m_volumeFragment != null)
						m_volumeFragment.RequestUpdate ();
					if (m_trimFragment != null)
						m_trimFragment.RequestUpdate ();
					if (m_modeFragment != null)
						m_modeFragment.RequestUpdate ();
					if (m_dimFragment != null)
						m_dimFragment.RequestUpdate ();
					if (m_loudnessFragment != null)
						m_loudnessFragment.RequestUpdate ();
					if (m_presetFragment != null)
						m_presetFragment.RequestUpdate ();
					if (m_v2presetFragment != null)
						m_v2presetFragment.RequestUpdate ();
					if (m_v2infoFragment != null)
						m_v2infoFragment.RequestUpdate ();
					if (m_v2tunerInfoFragment != null)
						m_v2tunerInfoFragment.RequestUpdate ();
					if (m_v2rethinkFragment != null)
						m_v2rethinkFragment.RequestUpdate ();
					if (m_v2tunerFragment != null)
						m_v2tunerFragment.RequestUpdate ();
					if (m_v2powerVolumeFragment != null)
						m_v2powerVolumeFragment.RequestUpdate ();
					if (m_v2trimFragment != null)
						m_v2trimFragment.RequestUpdate ();
					if (m_zone2Fragment != null)
						m_zone2Fragment.RequestUpdate ();
					if (m_v2zone2Fragment != null)
						m_v2zone2Fragment.RequestUpdate ();
					if (m_tunerFragment != null)
						m_tunerFragment.RequestUpdate ();
				}
			}
		}

		/// <summary>
		/// Shows the info view.
		/// </summary>
		public void ShowInfoView()
		{
			m_v2infoFragment.Hidden = false;
			m_v2rethinkFragment.Hidden = true;
			m_v2tunerInfoFragment.Hidden = true;
		}

		/// <summary>
		/// Shows the tuner view.
		/// </summary>
		public void ShowTunerView()
		{
			m_v2infoFragment.Hidden = true;
			m_v2rethinkFragment.Hidden = true;
			m_v2tunerInfoFragment.Hidden = false;
		}

		/// <summary>
		/// Shows the rethink view.
		/// </summary>
		public void ShowRethinkView()
		{
			m_v2infoFragment.Hidden = true;
			m_v2rethinkFragment.Hidden = false;
			m_v2tunerInfoFragment.Hidden = true;
		}

		/// <summary>
		/// Views the inputs.
		/// </summary>
		public void ViewInputs()
		{
			m_v2inputsFragment.Hidden = false;
			m_v2presetFragment.Hidden = true;
			m_v2trimFragment.Hidden = true;
			m_v2tunerFragment.Hidden = true;
			m_v2zone2Fragment.Hidden = true;
			m_modeFragment.Hidden = true;
			ShowInfoView ();
			// The menu buttons are looked up only once the menu fragment's view exists. A null
			// ButtonInputs means the view is not created yet, so the highlight is skipped.
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = true;
				m_v2menuFragment.ButtonPreset.Selected = false;
				m_v2menuFragment.ButtonTrims.Selected = false;
				m_v2menuFragment.ButtonTuner.Selected = false;
				m_v2menuFragment.ButtonZone2.Selected = false;
				m_v2menuFragment.ButtonModes.Selected = false;
			}
		}

		/// <summary>
		/// Views the presets.
		/// </summary>
		public void ViewPresets()
		{
			m_v2inputsFragment.Hidden = true;
			m_v2presetFragment.Hidden = false;
			m_v2trimFragment.Hidden = true;
			m_v2tunerFragment.Hidden = true;
			m_v2zone2Fragment.Hidden = true;
			m_modeFragment.Hidden = true;
			ShowInfoView ();
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = false;
				m_v2menuFragment.ButtonPreset.Selected = true;
				m_v2menuFragment.ButtonTrims.Selected = false;
				m_v2menuFragment.ButtonTuner.Selected = false;
				m_v2menuFragment.ButtonZone2.Selected = false;
				m_v2menuFragment.ButtonModes.Selected = false;
			}
		}

		/// <summary>
		/// Views the trims.
		/// </summary>
		public void ViewTrims()
		{
			m_v2inputsFragment.Hidden = true;
			m_v2presetFragment.Hidden = true;
			m_v2trimFragment.Hidden = false;
			m_v2tunerFragment.Hidden = true;
			m_v2zone2Fragment.Hidden = true;
			m_modeFragment.Hidden = true;
			ShowInfoView ();
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = false;
				m_v2menuFragment.ButtonPreset.Selected = false;
				m_v2menuFragment.ButtonTrims.Selected = true;
				m_v2menuFragment.ButtonTuner.Selected = false;
				m_v2menuFragment.ButtonZone2.Selected = false;
				m_v2menuFragment.ButtonModes.Selected = false;
			}
		}

		/// <summary>
		/// Views the tuner.
		/// </summary>
		public void ViewTuner()
		{
			m_v2inputsFragment.Hidden = true;
			m_v2presetFragment.Hidden = true;
			m_v2trimFragment.Hidden = true;
			m_v2tunerFragment.Hidden = false;
			m_v2zone2Fragment.Hidden = true;
			m_modeFragment.Hidden = true;
			ShowTunerView ();
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = false;
				m_v2menuFragment.ButtonPreset.Selected = false;
				m_v2menuFragment.ButtonTrims.Selected = false;
				m_v2menuFragment.ButtonTuner.Selected = true;
				m_v2menuFragment.ButtonZone2.Selected = false;
				m_v2menuFragment.ButtonModes.Selected = false;
			}
		}

		/// <summary>
		/// Views the zone2.
		/// </summary>
		public void ViewZone2()
		{
			m_v2inputsFragment.Hidden = true;
			m_v2presetFragment.Hidden = true;
			m_v2trimFragment.Hidden = true;
			m_v2tunerFragment.Hidden = true;
			m_v2zone2Fragment.Hidden = false;
			m_modeFragment.Hidden = true;
			// The zone 2 panel shows tuner details when zone 2's input is the tuner, otherwise the
			// info pane.
			if (m_zone2TunerSelected) {
				ShowTunerView ();
			} else {
				ShowInfoView ();
			}
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = false;
				m_v2menuFragment.ButtonPreset.Selected = false;
				m_v2menuFragment.ButtonTrims.Selected = false;
				m_v2menuFragment.ButtonTuner.Selected = false;
				m_v2menuFragment.ButtonZone2.Selected = true;
				m_v2menuFragment.ButtonModes.Selected = false;
			}
		}

		/// <summary>
		/// Views the modes.
		/// </summary>
		public void ViewModes()
		{
			m_v2inputsFragment.Hidden = true;
			m_v2presetFragment.Hidden = true;
			m_v2trimFragment.Hidden = true;
			m_v2tunerFragment.Hidden = true;
			m_v2zone2Fragment.Hidden = true;
			m_modeFragment.Hidden = false;
			ShowInfoView ();
			if (m_v2menuFragment.ButtonInputs != null) {
				m_v2menuFragment.ButtonInputs.Selected = false;
				m_v2menuFragment.ButtonPreset.Selected = false;
				m_v2menuFragment.ButtonTrims.Selected = false;
				m_v2menuFragment.ButtonTuner.Selected = false;
				m_v2menuFragment.ButtonZone2.Selected = false;
				m_v2menuFragment.ButtonModes.Selected = true;
			}
		}

		/// <summary>
		/// Issues the command and returns its ack status.
		/// </summary>
		/// <returns>
		/// The command.
		/// </returns>
		/// <param name='command'>
		/// Command.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		/// <param name='requestAck'>
		/// Request ack.
		/// </param>
		public string issueCommand (Commands command, string value, bool requestAck = false)
		{

			// With no target selected, the value passed in is returned as the ack unchanged.
			string ack = value;

			// deliver command to device
			if (this.m_selectedTarget != null) { 
				PrirovoDevice device = GetSelectedDevice ();
				if (device != null) {
					ack = device.Remote.sendDeviceCommand (command, ref ack, requestAck);
				}
			}
			return ack;
		}

		/// <summary>
		/// Issues a command that is repeated every 0.1 seconds after a 0.5 second delay until cancelled.
		/// </summary>
		/// <returns>The repeatable command.</returns>
		/// <param name="command">Command.</param>
		/// <param name="value">Value.</param>
		/// <param name="requestAck">If set to <c>true</c> request ack.</param>
		public string issueRepeatableCommand (Commands command, string value, bool requestAck = false)
		{
			// store off the command info for the cmd repeat timer
			m_cmdRepeatArgs.Command = command;
			m_cmdRepeatArgs.CmdValue = value;
			m_cmdRepeatArgs.AckRequested = requestAck;

			// send it on a regular basis	
			m_repeatCmdTimer.Change (500, 100);

			return issueCommand (command, value, requestAck);
		}

		/// <summary>
		/// Repeatables the command timer event.
		/// </summary>
		/// <param name="stateObject">State object.</param>
		private void RepeatableCommandTimerEvent (Object stateObject)
		{
			// This callback runs on a thread-pool thread. The send is moved to the UI thread
			// because the command path can lead to GUI updates.
			if (stateObject != null) {
				// do this on the main thread so that it can issue GUI updates
				RunOnUiThread (() => 
					{
						// issue the command over and over until the repeat command is cancelled
						CommandRepeatArgs cmd = stateObject as CommandRepeatArgs;
						string ack = issueCommand (cmd.Command, cmd.CmdValue, cmd.AckRequested);
						// An "error" ack stops the repeating so that a failed device is not sent
						// the same command every 100 ms.
						if (ack.Equals("error")) {
							CancelRepeatTimer();
						}
					});
			}
		}

		/// <summary>
		/// Cancels the repeat timer.
		/// </summary>
		public void CancelRepeatTimer ()
		{
			// turn the command repeater off
			m_repeatCmdTimer.Change (System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Issues the throttled command.
		/// </summary>
		/// <returns>The throttled command.</returns>
		/// <param name="command">Command.</param>
		/// <param name="value">Value.</param>
		/// <param name="requestAck">If set to <c>true</c> request ack.</param>
		public string issueThrottledCommand (Commands command, string value, bool requestAck = false)
		{
			// The first slider event of a drag arms the throttle timer. After that, each 100 ms
			// tick reopens the gate, so at most one command goes out per tick. Events arriving
			// while the gate is closed are dropped rather than queued, and the caller gets null.
			if (this.sliderDown == false) {
				this.sliderDown = true;

				// turn the throttle timer on
				m_throttleCmdTimer.Change (100, 100);
			}
			if (m_throttledCmdOKtoSend) {
				// The gate is closed before sending, and only the next timer tick or
				// CancelThrottleTimer opens it again.
				m_throttledCmdOKtoSend = false;
				string ack = issueCommand (command, value, requestAck);
				if (ack.Equals("error")) {
					CancelThrottleTimer();
				}
				return ack;
			} else {
				return null;	// return early if the timer is disallowing a command at this moment
			}
		}

		/// <summary>
		/// Throttles the command timer event.  This just frees up the issueThrottledCommand method to go ahead and send a command.
		/// </summary>
		/// <param name="stateObject">State object.</param>
		private void ThrottleCommandTimerEvent (Object stateObject)
		{
			// Runs on the UI thread so the flag is only ever changed on the same thread that reads
			// it in issueThrottledCommand.
			RunOnUiThread (() => 
				{
					// free up the Command sender 
					m_throttledCmdOKtoSend = true;
				});
		}

		/// <summary>
		/// Cancels the throttle timer.
		/// </summary>
		public void CancelThrottleTimer ()
		{
			// turn the command repeater off
			m_throttleCmdTimer.Change (System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			// Reopens the gate and clears the drag flag so the next slider event is sent at once
			// and re-arms the timer.
			m_throttledCmdOKtoSend = true;
			this.sliderDown = false;
		}

		/// <summary>
		/// Maps the value to slider 0 to 100 range.
		/// </summary>
		/// <returns>The value to slider.</returns>
		/// <param name="rangeLow">Range low.</param>
		/// <param name="rangeHigh">Range high.</param>
		/// <param name="value">Value.</param>
		public double MapValueToSlider (double rangeLow, double rangeHigh, double value)
		{
			// Maps a device value onto 0..100. For example, with range -10..10, a value of 5 gives
			// (5 + 10) × 100 / 20 = 75. Values outside the range give results below 0 or above
			// 100. If low equals high, the double division gives infinity or NaN instead of
			// throwing.
			return (value - rangeLow) * 100.0 / (rangeHigh - rangeLow);
		}

		/// <summary>
		/// Maps the slider value 0-100 to actual value.
		/// </summary>
		/// <returns>The slider to value.</returns>
		/// <param name="rangeLow">Range low.</param>
		/// <param name="rangeHigh">Range high.</param>
		/// <param name="value">Value.</param>
		public double MapSliderToValue (double rangeLow, double rangeHigh, double value)
		{
			// This is the inverse of MapValueToSlider. For example, with range -10..10, slider 75
			// gives 75 × 20 / 100 − 10 = 5.
			return value * (rangeHigh - rangeLow) / 100.0 + rangeLow;
		}

		/// <summary>
		/// Return the Prirovo device that's currently selected
		/// </summary>
		/// <returns>The selected device.</returns>
		public PrirovoDevice GetSelectedDevice()
		{
			try {
				if (this.m_selectedTarget != null) {
					// An unknown target makes the indexer throw, and the catch turns that into
					// null, so callers only have to check for null.
					return this.m_deviceMap [this.m_selectedTarget];
				} else {
					return null;
				}

			} catch(Exception) {
				return null;
			}
		}

		/// <summary>
		/// Requests the update.
		/// </summary>
		/// <param name="updateList">Update list.</param>
		public void requestUpdate (List<NotifyCodes> updateList)
		{
			// An update is requested only for a subscribed device. Unsubscribed devices get a full
			// refresh when they subscribe.
			if ((this.m_selectedTarget != null) && (m_selectedTarget != string.Empty)) {
				PrirovoDevice device = GetSelectedDevice ();
				if (device != null && device.Subscribed) {
					device.Remote.sendUpdateRequest (updateList);
				}
			}
		}

		/// <summary>
		/// Updates the GUI with new data value from remote.
		/// </summary>
		/// <param name='notify'>
		/// Notify.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public void DisplayNotifyValue (CommandRemote source, string notify, string value, bool visible)
		{
			RunOnUiThread (() => 
				{
					PrirovoDevice device;

					device = GetSelectedDevice ();
					if (device != null) {
						// Notifications from any remote other than the selected device's are
						// ignored, so a device that is still running cannot overwrite the display.
						if (source.Equals (GetSelectedDevice ().Remote)) {
							// choose the notification to act on
							if (null != notify) {
								switch (notify) {
								case "power":
									// The power flag is set before UpdateButtonStates so buttons
									// are enabled or disabled according to the new state.
									this.m_zone1PowerOn = value.Equals ("On");
									UpdateButtonStates ();
									if (null != this.m_powerFragment) {
										this.m_powerFragment.PowerState = value;
									}
									if (null != this.m_v2powerVolumeFragment) {
										this.m_v2powerVolumeFragment.PowerState = value;
									}
									break;
								case "zone2_power":
									this.m_zone2PowerOn = value.Equals ("On");
									UpdateButtonStates ();
									if (null != this.m_zone2Fragment) {
										this.m_zone2Fragment.Zone2Power = value;
									}
									if (null != this.m_v2zone2Fragment) {
										this.m_v2zone2Fragment.Zone2Power = value;
									}
									break;
								case "zone2_volume":
									// While zone 2 is off, its fields are shown empty instead of
									// keeping stale values.
									if (!this.m_zone2PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_zone2Fragment) {
										this.m_zone2Fragment.Zone2Volume = value;
									}
									if (null != this.m_v2zone2Fragment) {
										this.m_v2zone2Fragment.Zone2Volume = value;
									}
									break;
								case "zone2_input":
									// The tuner flag is taken from the real value before it may be
									// blanked, so tuner controls follow the input even while zone
									// 2 is off.
									this.m_zone2TunerSelected = value.Equals ("Tuner");
									UpdateButtonStates ();
									if (!this.m_zone2PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_zone2Fragment) {
										this.m_zone2Fragment.Zone2Input = value;
									}
									if (null != this.m_v2zone2Fragment) {
										this.m_v2zone2Fragment.Zone2Input = value;
										// The info pane switches between tuner and info only while
										// the zone 2 panel is showing. Other panels choose their
										// own pane.
										if (!this.m_v2zone2Fragment.Hidden) {
											if (this.m_zone2TunerSelected) {
												ShowTunerView ();
											} else {
												ShowInfoView ();
											}
										}
									}
									break;
								case "center":
									// While zone 1 is off, zone 1 fields are blanked in the same
									// way.
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_trimFragment) {
										this.m_trimFragment.CenterTrim = value;
									}
									if (null != this.m_v2trimFragment) {
										this.m_v2trimFragment.CenterTrim = value;
									}
									break;
								case "subwoofer":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_trimFragment) {
										this.m_trimFragment.SubwooferTrim = value;
									}
									if (null != this.m_v2trimFragment) {
										this.m_v2trimFragment.SubwooferTrim = value;
									}
									break;
								case "surround":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_trimFragment) {
										this.m_trimFragment.SurroundTrim = value;
									}
									if (null != this.m_v2trimFragment) {
										this.m_v2trimFragment.SurroundTrim = value;
									}
									break;
								case "back":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_trimFragment) {
										this.m_trimFragment.BackTrim = value;
									}
									if (null != this.m_v2trimFragment) {
										this.m_v2trimFragment.BackTrim = value;
									}
									break;
								case "mode":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.CurrentMode = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.CurrentMode = value;
									}
									if (null != this.m_modeFragment) {
										this.m_modeFragment.CurrentMode = value;
									}
									break;
								case "selected_mode":
									Console.WriteLine ("notify Selected Mode: {0}", value);
									m_modeFragment.HighlightCurrentMode (value);
									break;
								case "selected_movie_music":
									Console.WriteLine ("notify selected_movie_music: {0}", value);
									m_modeFragment.HighlightCurrentMovieMusic (value);
									break;
								case "source_tuner":
								
									// The tuner flag is taken from the raw value before blanking,
									// so UpdateButtonStates sees the real input.
									this.m_zone1TunerSelected = value.Equals ("Tuner");
									UpdateButtonStates ();
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.Input = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.Input = value;
									}
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input = value;
									}
									break;

								case "source":
								
									this.m_zone1TunerSelected = value.Equals ("Tuner");
									UpdateButtonStates ();
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.Input = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.Input = value;
									}
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input = value;
									}
									break;
								case "input_1":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input1Button = value;
										// An input button is available only if the device reports
										// it as visible and zone 1 is on.
										this.m_v2inputsFragment.Input1ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_2":

									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input2Button = value;
										this.m_v2inputsFragment.Input2ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_3":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input3Button = value;
										this.m_v2inputsFragment.Input3ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_4":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input4Button = value;
										this.m_v2inputsFragment.Input4ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_5":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input5Button = value;
										this.m_v2inputsFragment.Input5ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_6":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input6Button = value;
										this.m_v2inputsFragment.Input6ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_7":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input7Button = value;
										this.m_v2inputsFragment.Input7ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "input_8":
								
									if (null != this.m_v2inputsFragment) {
										this.m_v2inputsFragment.Input8Button = value;
										this.m_v2inputsFragment.Input8ButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "volume":
								
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.Volume = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.Volume = value;
									}
									if (null != this.m_v2powerVolumeFragment) {
										this.m_v2powerVolumeFragment.Volume = value;
									}
									break;
								case "loudness":
								
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_loudnessFragment) {
										this.m_loudnessFragment.CurrentLoudness = value;
									}
									break;
								case "speaker_preset":
								
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_presetFragment) {
										this.m_presetFragment.CurrentPreset = value;
									}
									if (null != this.m_v2presetFragment) {
										this.m_v2presetFragment.CurrentPreset = value;
									}
									break;
								case "dim":
								
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_dimFragment) {
										this.m_dimFragment.CurrentDim = value;
									}
									break;
								case "tuner_band":
								
									if (null != this.m_tunerFragment) {
										this.m_tunerFragment.TunerBand = value;

									}
									if (null != this.m_v2tunerFragment) {
										this.m_v2tunerFragment.TunerBand = value;

									}
									break;
								case "tuner_channel":
								
									// Tuner details are shown only while at least one zone that is
									// switched on has the tuner selected. Otherwise they are
									// blanked.
									if (!(this.m_zone1TunerSelected && this.m_zone1PowerOn) && !(this.m_zone2TunerSelected && this.m_zone2PowerOn)) {
										value = string.Empty;
									}

									if (null != this.m_tunerFragment) {
										this.m_tunerFragment.TunerChannel = value;

									}
									if (null != this.m_v2tunerInfoFragment) {
										this.m_v2tunerInfoFragment.TunerChannel = value;

									}
									break;
								case "tuner_signal":
									if (!(this.m_zone1TunerSelected && this.m_zone1PowerOn) && !(this.m_zone2TunerSelected && this.m_zone2PowerOn)) {
										value = string.Empty;
									}

									if (null != this.m_tunerFragment) {
										this.m_tunerFragment.TunerSignal = value;

									}
									if (null != this.m_v2tunerInfoFragment) {
										this.m_v2tunerInfoFragment.TunerSignal = value;

									}
									break;
								case "tuner_program":
									if (!(this.m_zone1TunerSelected && this.m_zone1PowerOn) && !(this.m_zone2TunerSelected && this.m_zone2PowerOn)) {
										value = string.Empty;
									}

									if (null != this.m_tunerFragment) {
										this.m_tunerFragment.TunerProgram = value;

									}
									if (null != this.m_v2tunerInfoFragment) {
										this.m_v2tunerInfoFragment.TunerProgram = value;

									}
									break;
								case "tuner_RDS":
									if (!(this.m_zone1TunerSelected && this.m_zone1PowerOn) && !(this.m_zone2TunerSelected && this.m_zone2PowerOn)) {
										value = string.Empty;
									}

									if (null != this.m_tunerFragment) {
										this.m_tunerFragment.TunerRDS = value;

									}
									if (null != this.m_v2tunerInfoFragment) {
										this.m_v2tunerInfoFragment.TunerRDS = value;

									}
									break;
								case "audio_input":
								
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.AudioInput = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.AudioInput = value;
									}
									break;
								case "audio_bitstream":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.AudioBitstream = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.AudioBitstream = value;
									}
									break;
								case "audio_bits":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.AudioBits = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.AudioBits = value;
									}
									break;
								case "video_input":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.VideoInput = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.VideoInput = value;
									}
									break;
								case "video_format":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.VideoFormat = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.VideoFormat = value;
									}
									break;
								case "video_space":
									if (!this.m_zone1PowerOn) {
										value = string.Empty;
									}
									if (null != this.m_infoFragment) {
										this.m_infoFragment.VideoSpace = value;
									}
									if (null != this.m_v2infoFragment) {
										this.m_v2infoFragment.VideoSpace = value;
									}
									break;
								case "mode_ref_stereo":
									if (null != this.m_modeFragment) {
										// Unlike the other mode buttons, this one also requires
										// zone 1 power.
										this.m_modeFragment.RefStereoButtonAvailable = visible && this.m_zone1PowerOn;
									}
									break;
								case "mode_stereo":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.StereoButtonAvailable = visible;
									}
									break;
								case "mode_music":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.MusicButtonAvailable = visible;
									}
									break;
								case "mode_movie":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.MovieButtonAvailable = visible;
									}
									break;
								case "mode_direct":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.DirectButtonAvailable = visible;
									}
									break;
								case "mode_dolby":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.DolbyButtonAvailable = visible;
									}
									break;
								case "mode_dts":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.DTSButtonAvailable = visible;
									}
									break;
								case "mode_all_stereo":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.AllStereoButtonAvailable = visible;
									}
									break;
								case "mode_surround":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.SurroundButtonAvailable = visible;
									}
									break;
								case "mode_auto":
									if (null != this.m_modeFragment) {
										this.m_modeFragment.AutoButtonAvailable = visible;
									}
									break;
								case "treble":
									break;
								case "bass":
									break;
								default:
									break;
								}
							}
						}
					}

				});

		}

		/// <summary>
		/// Updates the button states.
		/// </summary>
		private void UpdateButtonStates()
		{
			// Zone 1 controls follow zone 1 power, and zone 2 controls follow zone 2 power. Tuner
			// controls are enabled when any zone that is switched on has the tuner selected.
			if (null != m_menuFragment)
				this.m_menuFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_inputsFragment)
				this.m_inputsFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2inputsFragment)
				this.m_v2inputsFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_volumeFragment)
				this.m_volumeFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_trimFragment)
				this.m_trimFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_modeFragment)
				this.m_modeFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_dimFragment)
				this.m_dimFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_loudnessFragment)
				this.m_loudnessFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_presetFragment)
				this.m_presetFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2presetFragment)
				this.m_v2presetFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2infoFragment)
				this.m_v2infoFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2tunerInfoFragment)
				this.m_v2tunerInfoFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2rethinkFragment)
				this.m_v2rethinkFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2menuFragment)
				this.m_v2menuFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2powerVolumeFragment)
				this.m_v2powerVolumeFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_v2trimFragment)
				this.m_v2trimFragment.EnableButtons = m_zone1PowerOn;
			if (null != m_zone2Fragment)
				this.m_zone2Fragment.EnableButtons = m_zone2PowerOn;
			if (null != m_v2zone2Fragment)
				this.m_v2zone2Fragment.EnableButtons = m_zone2PowerOn;
			if (null != m_tunerFragment)
				this.m_tunerFragment.EnableButtons = (m_zone1TunerSelected && m_zone1PowerOn) || (m_zone2TunerSelected && m_zone2PowerOn);
			if (null != m_v2tunerFragment)
				this.m_v2tunerFragment.EnableButtons = (m_zone1TunerSelected && m_zone1PowerOn) || (m_zone2TunerSelected && m_zone2PowerOn);
		}

		/// <summary>
		/// Error alert the specified title and message.
		/// </summary>
		/// <param name='title'>
		/// Title.
		/// </param>
		/// <param name='message'>
		/// Message.
		/// </param>
		public void ErrorAlert(string title, string message)
		{
			Android.App.AlertDialog.Builder alert = new AlertDialog.Builder (this);
			alert.SetTitle (title);
			alert.SetMessage (message);


			alert.SetPositiveButton ("OK", (senderAlert, EventArgs) => 
				{
					// popup shows until user taps OK
				});


			// Show is posted to the UI thread so ErrorAlert can be called from the remote's worker
			// threads.
			this.RunOnUiThread(() => 
				{
					alert.Show();
				});
		}

		/// <summary>
		/// The command repeatable arguments.
		/// </summary>
		private class CommandRepeatArgs
		{
			/// <summary>
			/// The m_repeat cmd.
			/// </summary>
			private Commands m_repeatCmd;

			/// <summary>
			/// The m_repeat value.
			/// </summary>
			private string m_repeatValue;

			/// <summary>
			/// The m_repeat ack requested.
			/// </summary>
			private bool m_repeatAckRequested;


			/// <summary>
			/// Initializes a new instance of the <see cref="MiviLio.MiviLio+CommandRepeatArgs"/> class.
			/// </summary>
			public CommandRepeatArgs() 
			{
			}

			/// <summary>
			/// Gets or sets the command.
			/// </summary>
			/// <value>
			/// The command.
			/// </value>
			public Commands Command {
				get 
				{
					return m_repeatCmd;
				} 
				set 
				{
					m_repeatCmd = value;
				}
			}

			/// <summary>
			/// Gets or sets the cmd value.
			/// </summary>
			/// <value>
			/// The cmd value.
			/// </value>
			public string CmdValue {
				get 
				{
					return m_repeatValue;
				} 
				set 
				{
					m_repeatValue = value;
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether this <see cref="MiviLio.MiviLio+CommandRepeatArgs"/> ack requested.
			/// </summary>
			/// <value>
			/// <c>true</c> if ack requested; otherwise, <c>false</c>.
			/// </value>
			public bool AckRequested {
				get 
				{
					return m_repeatAckRequested;
				} 
				set 
				{
					m_repeatAckRequested = value;
				}
			}
		}
	}
}
