/*
 * Holds what discovery learned about one device: its identity, its address, and the ports and
 * protocol version from its ping reply. PingTransponders fills it, and CommandRemote reads the
 * address and ports from it.
 */
using System.Net;
using LormeRio;

namespace LormeRio
{
    public class PrirovoDevice
    {
        private string m_deviceModel;
        private string m_deviceName;
        private IPAddress m_deviceAddress;
        private int m_controlPort;
        private int m_notifyPort;
        private int m_infoPort;
        private string m_controlVersion;
        private bool m_subscribed;
        private AddressInfo m_localInterface;
        private CommandRemote m_commandRemote;

        public PrirovoDevice()
        {
            m_subscribed = false;
        }

        public string Model
        {
            get { return m_deviceModel; }
            set { m_deviceModel = value; }
        }
        public string Name
        {
            get { return m_deviceName; }
            set { m_deviceName = value; }
        }
        public IPAddress Address
        {
            get { return m_deviceAddress; }
            set { m_deviceAddress = value; }
        }
        public string ControlVersion
        {
            get { return m_controlVersion; }
            set { m_controlVersion = value; }
        }
        public int ControlPort
        {
            get { return m_controlPort; }
            set { m_controlPort = value; }
        }
        public int NotifyPort
        {
            get { return m_notifyPort; }
            set { m_notifyPort = value; }
        }
        public int InfoPort
        {
            get { return m_infoPort; }
            set { m_infoPort = value; }
        }
        /// <summary>
        /// Set by PingTransponders to the local address the reply came in on; CommandRemote binds
        /// its sockets to this LocalAddress, so it must be set before a CommandRemote is built for
        /// the device.
        /// </summary>
        public AddressInfo Interface
        {
            get { return m_localInterface; }
            set { m_localInterface = value; }
        }
        /// <summary>
        /// Only stored here; this class never creates or uses the CommandRemote it holds.
        /// </summary>
        public CommandRemote Remote
        {
            get { return m_commandRemote; }
            set { m_commandRemote = value; }
        }

        /// <summary>
        /// Starts false; nothing in this class changes it except the setter.
        /// </summary>
        public bool Subscribed
        {
            get { return m_subscribed; }
            set { m_subscribed = value; }
        }

    }
}
