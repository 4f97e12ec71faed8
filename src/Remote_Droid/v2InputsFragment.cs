/*
 * Shows the zone-input selector: a tuner button, eight numbered input buttons and up/down step
 * buttons, and each click sends a command through the static remote-control object. InputNames
 * links each button to the input name it stands for. The Input and EnableButtons setters walk that
 * map to colour the current input, the other live buttons and the unavailable ones. Enabled and
 * hidden state set before the view exists is cached in fields and reapplied at the end of
 * OnCreateView. The current input is read from the tagged DataFragment in OnStart and written back
 * in OnStop, and OnResume blanks and re-requests the input notify values.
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
    /// <summary>
    /// Needs a fragment tagged "dataFragment" in the same FragmentManager, because OnStart and
    /// OnStop read and write through it without a null check.
    /// </summary>
    public class v2InputsFragment : Fragment
    {
	    /// <summary>
	    /// Static, so every instance shares the object last passed to the one-argument constructor;
	    /// an instance built with the parameterless constructor sends its commands through that
	    /// shared value, which is null if no such constructor has run.
	    /// </summary>
	    static MiviLio.MiviLio m_remoteControl;

	    View m_InputsView;
        DataFragment m_dataFragment;

        TextView m_btnTunerInput;
        TextView m_btnInput1;
        TextView m_btnInput2;
	    TextView m_btnInput3;
        TextView m_btnInput4;
        TextView m_btnInput5;
        TextView m_btnInput6;
    	TextView m_btnInput7;
        TextView m_btnInput8;
		ImageButton m_btnInputUp;
		ImageButton m_btnInputDown;

        /// <summary>
        /// Cached with m_hidden so values set while no view exists can be applied when OnCreateView
        /// builds the buttons.
        /// </summary>
        bool m_enableButtons;
        /// <summary>
        /// Compared by string equality against the names in InputNames, such as "Tuner".
        /// </summary>
        string m_currentInput;
        bool m_hidden;
        /// <summary>
        /// Maps each button to its input name, and only buttons present here are recoloured by
        /// Input and EnableButtons. The tuner entry is added in OnActivityCreated, and each
        /// numbered entry only when its InputNButton setter runs with the view built.
        /// </summary>
        Dictionary<TextView, string> InputNames;

    	/// <summary>
    	/// The ten notify codes (tuner source, current source and inputs 1 to 8) that RequestUpdate
    	/// blanks and then asks the remote to send again.
    	/// </summary>
    	List<NotifyCodes> m_updateList;

		// default constructor
		public v2InputsFragment()
		{
            InputNames = new Dictionary<TextView, string>();
			
			m_updateList = new List<NotifyCodes>();
			m_updateList.Add(NotifyCodes.source_tuner);
			m_updateList.Add(NotifyCodes.source);
			m_updateList.Add(NotifyCodes.input_1);
			m_updateList.Add(NotifyCodes.input_2);
			m_updateList.Add(NotifyCodes.input_3);
			m_updateList.Add(NotifyCodes.input_4);
			m_updateList.Add(NotifyCodes.input_5);
			m_updateList.Add(NotifyCodes.input_6);
			m_updateList.Add(NotifyCodes.input_7);
			m_updateList.Add(NotifyCodes.input_8);
		}

        /// <summary>
        /// Builds the same code list as the parameterless constructor, then stores the remote in
        /// the static field that all instances share.
        /// </summary>
        public v2InputsFragment(MiviLio.MiviLio remoteControl) : base()
        {
            InputNames = new Dictionary<TextView, string>();
            
            m_updateList = new List<NotifyCodes>();

			m_updateList.Add(NotifyCodes.source_tuner);
			m_updateList.Add(NotifyCodes.source);
			m_updateList.Add(NotifyCodes.input_1);
			m_updateList.Add(NotifyCodes.input_2);
			m_updateList.Add(NotifyCodes.input_3);
			m_updateList.Add(NotifyCodes.input_4);
			m_updateList.Add(NotifyCodes.input_5);
			m_updateList.Add(NotifyCodes.input_6);
			m_updateList.Add(NotifyCodes.input_7);
			m_updateList.Add(NotifyCodes.input_8);
			
            m_remoteControl = remoteControl;         
        }

	    /// <summary>
	    /// Runs after OnCreateView in the fragment lifecycle, so m_btnTunerInput is already set; a
	    /// null key would make the dictionary indexer throw.
	    /// </summary>
	    public override void OnActivityCreated (Bundle savedInstanceState)
	    {
		    base.OnActivityCreated (savedInstanceState);

            // set up input press lookup table
            InputNames.Clear();
            InputNames[m_btnTunerInput] = "Tuner";
	    }
	    
	    public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	    {
		    base.OnCreateView (inflater, container, savedInstanceState);

			// Looked up each time the view is built; if no fragment has this tag the field stays
			// null and OnStart will throw.
			m_dataFragment = (DataFragment)FragmentManager.FindFragmentByTag("dataFragment");
			
		    // attachToRoot is false because the fragment manager adds the returned view to the
		    // container itself.
		    m_InputsView = inflater.Inflate(Resource.Layout.fragment_inputs, container, false);

            m_btnTunerInput = m_InputsView.FindViewById<TextView>(Resource.Id.btnTunerInput);
            m_btnInput1 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput1);
            m_btnInput2 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput2);
            m_btnInput3 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput3);
            m_btnInput4 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput4);
            m_btnInput5 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput5);
            m_btnInput6 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput6);
            m_btnInput7 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput7);
            m_btnInput8 = m_InputsView.FindViewById<TextView>(Resource.Id.btnInput8);

			m_btnInputUp = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInputUp);
			m_btnInputDown = m_InputsView.FindViewById<ImageButton>(Resource.Id.btnInputDown);

			// add event handlers
			m_btnTunerInput.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_tuner, "0", true); 
				};
			m_btnInput1.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_1, "0", true); 
				};
			m_btnInput2.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_2, "0", true); 
				};
			m_btnInput3.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_3, "0", true); 
				};
			m_btnInput4.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_4, "0", true); 
				};
			m_btnInput5.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_5, "0", true); 
				};
			m_btnInput6.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_6, "0", true); 
				};
			m_btnInput7.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_7, "0", true); 
				};
			m_btnInput8.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.source_8, "0", true); 
				};
			// Up and down share Commands.input and differ only in the "1" or "-1" argument, so
			// they step through the inputs instead of naming one.
			m_btnInputUp.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.input, "1", true); 
				};
			m_btnInputDown.Click +=
				delegate { 
					m_remoteControl.issueCommand(Commands.input, "-1", true); 
				};
		    
		    // Applies the state cached while no view existed; EnableButtons also recolours the
		    // mapped buttons when the fragment is added.
		    EnableButtons = m_enableButtons;
		    Hidden = m_hidden;
		    return m_InputsView;
	    }
	    
	    public override void OnStart()
	    {
	        base.OnStart();
	        // Restores the remembered input; the setter recolours the buttons because the fragment
	        // is added by now.
	        Input = m_dataFragment.Z1Input;
	    }
	    
	    public override void OnStop()
	    {
	        base.OnStop();
	        // Saves the input in the DataFragment so the next OnStart, of this instance or a new
	        // one, can restore it.
	        m_dataFragment.Z1Input = Input;
	    }

		public override void OnResume ()
		{
			base.OnResume ();
			
			// Every resume blanks and re-requests the input values, so a screen coming back does
			// not keep showing old ones.
			RequestUpdate();
		}

    	public void StartFragment()
    	{
    	}
		
		public void RequestUpdate()
		{
			// Blanking comes first so old values are gone before replies arrive; requestUpdate is
			// still sent when ClearDisplay found no selected device.
			ClearDisplay(m_updateList);
			m_remoteControl.requestUpdate(m_updateList);
		}

		private void ClearDisplay(List<NotifyCodes> notifyList)
		{
			// With no selected device nothing is blanked. Each code is passed by its enum name
			// with an empty value, e.g. NotifyCodes.input_1 becomes "input_1".
			PrirovoDevice device = m_remoteControl.GetSelectedDevice();
			if(device != null)
			{
				foreach(NotifyCodes code in notifyList)
				{
					m_remoteControl.DisplayNotifyValue(device.Remote, code.ToString(), string.Empty, true);
				}
			}
		}

	    // fragment data access methods
	    
	    public string Input {
		    get {return m_currentInput;}
		    set {
                // Stored even when the fragment is not added, so a later OnStop still saves it;
                // colours change only while added.
                m_currentInput = value;    
                
                if(IsAdded)
                {
                    // highlight current input
                    foreach (KeyValuePair<TextView, string> pair in InputNames) 
                    {
                    	// A button gets input_color only when its name equals the value and it is
                    	// enabled. With value "Tuner", the enabled tuner button is highlighted,
                    	// every other enabled mapped button gets the unselected colour, and
                    	// disabled ones get the unavailable colour whatever their name. Two
                    	// buttons with the same name are both highlighted.
                    	if (pair.Value.Equals(value) && pair.Key.Enabled) 
		                    pair.Key.SetTextColor(Resources.GetColor(Resource.Color.input_color));
		                else if (pair.Key.Enabled)
                            pair.Key.SetTextColor(Resources.GetColor(Resource.Color.button_unselected_color));
                        else
                            pair.Key.SetTextColor(Resources.GetColor(Resource.Color.button_unavailable_color));
                    }                    
                }
            }
	    }
        
        public bool Hidden {
            // The getter reads the live view, so it throws before OnCreateView; the setter caches
            // into m_hidden and touches the view only once it exists. Invisible keeps the view's
            // layout space.
            get { return m_InputsView.Visibility == ViewStates.Invisible; }
            set {
				m_hidden = value;
                if(m_InputsView != null)
                {
                  	m_InputsView.Visibility = (value == true) ? ViewStates.Invisible : ViewStates.Visible;
                }
            }
        }

	    /// <summary>
	    /// The setter updates both the label and the InputNames entry used for matching, but only
	    /// once the view exists; a name set earlier is not cached and is lost. It does not
	    /// recolour, so the new name counts from the next Input or EnableButtons set. The getter
	    /// throws before OnCreateView.
	    /// </summary>
	    public string Input1Button {
		    get {return m_btnInput1.Text;}
		    set {
			    if(m_btnInput1 != null)
			    {
					m_btnInput1.Text = value;
                	InputNames[m_btnInput1] = value;
			    }
		    }
	    }
        /// <summary>
        /// Same pattern as Input1Button, for button 2.
        /// </summary>
        public string Input2Button {
		    get {return m_btnInput2.Text;}
		    set {
		    	if(m_btnInput2 != null)
			    {
			    	m_btnInput2.Text = value;
                	InputNames[m_btnInput2] = value;
			    }
		    }
	    }

	    /// <summary>
	    /// Same pattern as Input1Button; the getter throws before OnCreateView.
	    /// </summary>
	    public string Input3Button {
		    get {return m_btnInput3.Text;}
		    set {
	       		if(m_btnInput3 != null)
			    {
			    	m_btnInput3.Text = value;
                	InputNames[m_btnInput3] = value;
			    }
		    }
	    }

	    public string Input4Button {
		    get {return m_btnInput4.Text;}
		    set {
		    	if(m_btnInput4 != null)
			    {
			    	m_btnInput4.Text = value;
   					InputNames[m_btnInput4] = value;
			    }
		    }
	    }

	    public string Input5Button {
		    get {return m_btnInput5.Text;}
            set {
		    	if(m_btnInput5 != null)
			    {
			    	m_btnInput5.Text = value;
   					InputNames[m_btnInput5] = value;
			    }
		    }
	    }

	    public string Input6Button {
		    get {return m_btnInput6.Text;}
            set {
		    	if(m_btnInput6 != null)
			    {
			    	m_btnInput6.Text = value;
   					InputNames[m_btnInput6] = value;
			    }
		    }
	    }

	    public string Input7Button {
		    get {return m_btnInput7.Text;}
            set {
		    	if(m_btnInput7 != null)
			    {
			    	m_btnInput7.Text = value;
                	InputNames[m_btnInput7] = value;
			    }
		    }
	    }

	    /// <summary>
	    /// Last of the eight name setters; as with the others, the value counts for highlighting
	    /// only after the next Input or EnableButtons set.
	    /// </summary>
	    public string Input8Button {
		    get {return m_btnInput8.Text;}
            set {
		    	if(m_btnInput8 != null)
			    {
			    	m_btnInput8.Text = value;
                	InputNames[m_btnInput8] = value;
			    }
		    }
	    }

	    /// <summary>
	    /// Toggles one button without caching and without recolouring. The Input setter later reads
	    /// Enabled to choose the unavailable colour, and any EnableButtons set overwrites this
	    /// per-button state.
	    /// </summary>
	    public bool Input1ButtonAvailable {
		    get {return m_btnInput1.Enabled;}
            set {
		    	if(m_btnInput1 != null) m_btnInput1.Enabled = value;
		    }
	    }
	    public bool Input2ButtonAvailable {
		    get {return m_btnInput2.Enabled;}
            set {
		    	if(m_btnInput2 != null) m_btnInput2.Enabled = value;
		    }
	    }

	    public bool Input3ButtonAvailable {
		    get {return m_btnInput3.Enabled;}
            set {
		    	if(m_btnInput3 != null) m_btnInput3.Enabled = value;
		    }
	    }

	    public bool Input4ButtonAvailable {
		    get {return m_btnInput4.Enabled;}
            set {
		    	if(m_btnInput4 != null) m_btnInput4.Enabled = value;
		    }
	    }

	    public bool Input5ButtonAvailable {
		    get {return m_btnInput5.Enabled;}
            set {
		    	if(m_btnInput5 != null) m_btnInput5.Enabled = value;
		    }
	    }

	    public bool Input6ButtonAvailable {
		    get {return m_btnInput6.Enabled;}
            set {
		    	if(m_btnInput6 != null) m_btnInput6.Enabled = value;
		    }
	    }

	    public bool Input7ButtonAvailable {
		    get {return m_btnInput7.Enabled;}
            set {
		    	if(m_btnInput7 != null) m_btnInput7.Enabled = value;
		    }
	    }

	    /// <summary>
	    /// Same pattern as Input1ButtonAvailable, for button 8.
	    /// </summary>
	    public bool Input8ButtonAvailable {
		    get {return m_btnInput8.Enabled;}
            set {
		    	if(m_btnInput8 != null) m_btnInput8.Enabled = value;
		    }
	    }

	    public bool EnableButtons {
		    get {return m_enableButtons;}
		    set {
			    m_enableButtons = value;
			    // m_btnTunerInput stands in for the whole view: once it is found, the other ten
			    // buttons are assumed found too.
			    if(m_btnTunerInput != null)
				{
			    	m_btnTunerInput.Enabled = m_enableButtons;
			    	m_btnInput1.Enabled = m_enableButtons;
					m_btnInput2.Enabled = m_enableButtons;
					m_btnInput3.Enabled = m_enableButtons;
					m_btnInput4.Enabled = m_enableButtons;
					m_btnInput5.Enabled = m_enableButtons;
					m_btnInput6.Enabled = m_enableButtons;
					m_btnInput7.Enabled = m_enableButtons;
					m_btnInput8.Enabled = m_enableButtons;
					m_btnInputUp.Enabled = m_enableButtons;
					m_btnInputDown.Enabled = m_enableButtons;	

					// All buttons were just given the same Enabled state. When enabling, only the
					// name equal to m_currentInput gets input_color; when disabling, every mapped
					// button gets the unavailable colour.
					if(IsAdded)
					{
	                    // set button colors appropriately
	                    foreach (KeyValuePair<TextView, string> pair in InputNames) 
	                    {
	                        if (m_enableButtons) 
	                        {
		                    	if (pair.Value.Equals(m_currentInput)) 
		                        	pair.Key.SetTextColor(Resources.GetColor(Resource.Color.input_color));
		                    	else 
		                        	pair.Key.SetTextColor(Resources.GetColor(Resource.Color.button_unselected_color));
							} else {
		                        	pair.Key.SetTextColor(Resources.GetColor(Resource.Color.button_unavailable_color));
		                    }
	                    }                    
					}
				}
		    }
	    }
    }
}
