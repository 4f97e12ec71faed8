/*
 * A fragment that inflates the v2rethink layout and, on each resume, passes its update list to the
 * shared remote-control object. ClearDisplay first sends an empty value for every code on the
 * selected device's remote, then requestUpdate is called with the same list. Hidden and
 * EnableButtons keep their values in fields, so settings made before the view exists are applied
 * once OnCreateView inflates it.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using MiviLio;
using LormeRio;

namespace Remote_Droid
{
    public class v2RethinkFragment : Fragment
    {
        /// <summary>
        /// Static, so every instance shares the object last passed to the one-argument constructor;
        /// the parameterless constructor leaves it as it was.
        /// </summary>
        private static MiviLio.MiviLio m_remoteControl;
        
        private View m_v2RethinkView;
        private TextView m_txtRethink;
		private bool m_enableButtons;
        private bool m_hidden;

        /// <summary>
        /// Empty, so ClearDisplay sends nothing and requestUpdate receives an empty list.
        /// </summary>
        private List<NotifyCodes> m_updateList = new List<NotifyCodes>()
        {
        };

        public v2RethinkFragment()
        {
        }

        public v2RethinkFragment(MiviLio.MiviLio remoteControl)
        {
            v2RethinkFragment.m_remoteControl = remoteControl;
        }

        public override void OnActivityCreated( Android.OS.Bundle savedInstanceState )
        {
            base.OnActivityCreated( savedInstanceState );
        }

        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState )
        {
            base.OnCreateView( inflater, container, savedInstanceState );
            
            // Inflate the layout for this fragment
            m_v2RethinkView = inflater.Inflate( Resource.Layout.v2rethink_layout, container, false );

			// Reapplies the stored flags now that the view exists; before inflation the setters
			// only update the fields.
			this.Hidden = m_hidden;
			this.EnableButtons = m_enableButtons;
            return m_v2RethinkView;
        }
        public override void OnSaveInstanceState( Android.OS.Bundle savedInstanceState )
        {
            base.OnSaveInstanceState( savedInstanceState );
        }

        public override void OnResume()
        {
            base.OnResume();
            RequestUpdate();
        }

        public void RequestUpdate()
        {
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

		public bool Hidden
		{
			get { return m_v2RethinkView.Visibility == ViewStates.Invisible; }
			set 
			{
				m_hidden = value;
				if ( m_v2RethinkView != null )
				{
					// Invisible rather than Gone, so the panel keeps its layout space while
					// hidden.
					m_v2RethinkView.Visibility = ( value ) ? ViewStates.Invisible : ViewStates.Visible;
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
