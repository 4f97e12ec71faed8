/*
 * Pairs a local IPv4 address with its subnet's broadcast address. NetworkEnumerator and
 * PingTransponders build these. Pings go to BroadcastAddress, and CommandRemote binds its sockets
 * to LocalAddress.
 */
using System.Net;

namespace LormeRio
{
    public class AddressInfo
    {
        private IPAddress m_localAddress;
        private IPAddress m_broadcastAddress;

        public AddressInfo(IPAddress local, IPAddress broadcast)
        {
            m_localAddress = local;
            m_broadcastAddress = broadcast;
        }

        public IPAddress LocalAddress
        {
            get { return m_localAddress; }
            set { m_localAddress = value; }
        }

        public IPAddress BroadcastAddress
        {
            get { return m_broadcastAddress; }
            set { m_broadcastAddress = value; }
        }
    }
}
