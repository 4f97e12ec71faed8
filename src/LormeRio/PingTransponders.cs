/*
 * Discovers devices on the Wi-Fi network by broadcasting an XML ping and parsing the XML replies.
 * The constructor derives the phone's Wi-Fi address and subnet broadcast address from Android's
 * DHCP information. GetTransponderList then, for each such address, binds a reply socket,
 * broadcasts the ping and turns each reply into a PrirovoDevice tagged with the local interface it
 * arrived on. Pings go to port 7000, and replies are expected on port 7001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using LormeRio;

namespace LormeRio
{
    public class PingTransponders
    {
        const int m_transponderPingPort = 7000;
        const int m_transponderReplyPort = 7001;

        List<AddressInfo> m_localAddrs = new List<AddressInfo>();
        List<string> m_transponderList = new List<string>();
        List<PrirovoDevice> m_deviceList = new List<PrirovoDevice>();

        public PingTransponders()
        {
            WifiManager wifiManager = Application.Context.GetSystemService(Context.WifiService) as WifiManager;

            DhcpInfo dhcpInfo = wifiManager.DhcpInfo;
            // DhcpInfo holds addresses as ints; the mask keeps the low 32 bits after sign
            // extension to long, so a mask whose int is negative still gives the right unsigned
            // value.
            IPAddress subnetMask = new IPAddress(dhcpInfo.Netmask & 4294967295L);

            long localIp = dhcpInfo.IpAddress;
            // Without a Wi-Fi address the list stays empty, and GetTransponderList then sends
            // nothing and returns an empty list.
            if (localIp != 0)
            {
                subnetMask.Address = (~subnetMask.Address | localIp) & 4294967295L;
                m_localAddrs.Add(new AddressInfo( new IPAddress(dhcpInfo.IpAddress & 4294967295L), subnetMask));
            }
        }

        public List<PrirovoDevice> GetTransponderList()
        {
            Socket pingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            pingSocket.EnableBroadcast = true;

            // The returned list is this same field, cleared on every call, so a list obtained
            // earlier is emptied and refilled by the next discovery.
            m_deviceList.Clear();

            foreach (AddressInfo addrInfo in m_localAddrs)
            {
                bool receiveMultiple = true;

                // A reply socket is bound to port 7001 on each local address in turn and closed
                // before the next, so only one is bound at a time.
                Socket replySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                IPEndPoint replyEndPoint = new IPEndPoint(addrInfo.LocalAddress, m_transponderReplyPort);
                replySocket.Bind(replyEndPoint);
                replySocket.ReceiveTimeout = 1500;

                SendPingPacket(addrInfo, pingSocket);

                // Collects replies until one wait exceeds the 1500 ms timeout or fails to parse;
                // every reply received in time becomes a device.
                while (receiveMultiple == true)
                {
                    receiveMultiple = GetPingResponse(replySocket, addrInfo);
                }

                // Close the reply socket once we have all the responses
                replySocket.Close();
            }

            // Close the send socket once we have broadcast on all available networks
            pingSocket.Close();

            return m_deviceList;
        }
        private void SendPingPacket(AddressInfo destination, Socket pingSocket)
        {         
            IPEndPoint remoteEndPoint = new IPEndPoint(destination.BroadcastAddress, m_transponderPingPort);

            string packet = GeneratePingPacket();

            pingSocket.SendTo(Encoding.ASCII.GetBytes(packet), remoteEndPoint);

        }
        private bool GetPingResponse(Socket responseSocket, AddressInfo localInterface)
        {
            bool ret = false;
            // Wait for a response.  Should only wait as long as the Rx timeout
            byte[] buffer = new byte[2048];
            IPEndPoint receiveIPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            EndPoint responseEndPoint = receiveIPEndPoint;

            try
            {
                // Any exception, whether a timeout or a malformed reply, returns false and stops
                // collecting on this network.
                int responseSize = responseSocket.ReceiveFrom(buffer, ref responseEndPoint);
                if (responseSize != 0)
                {
                    // The device address comes from the datagram's source, not from the reply
                    // body.
                    PrirovoDevice deviceInfo = ParsePingResponse(buffer, responseSize, ((IPEndPoint)responseEndPoint).Address);
                    deviceInfo.Interface = localInterface;
                    m_deviceList.Add(deviceInfo);
                    ret = true;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        #region Ping Packet
        // Generate an XML Ping packet
        private string GeneratePingPacket()
        {
            XmlDocument packet = new XmlDocument();
            // A single empty prirovoPing element; the UTF-8 writer makes Save add a declaration
            // naming utf-8.
            packet.LoadXml("<prirovoPing/>");
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriterWithEncoding(sb, System.Text.Encoding.UTF8);
            packet.Save(sw);
            sw.Flush();
            return sb.ToString();
        }
        #endregion


        /// <summary>
        /// Reads model, name and a control section holding version and the three port numbers;
        /// unknown elements are skipped, and ports left out stay 0. A non-numeric port makes
        /// Convert throw, which GetPingResponse catches.
        /// </summary>
        private PrirovoDevice ParsePingResponse(byte[] buffer, int size, IPAddress deviceAddr)
        {
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            PrirovoDevice device = new PrirovoDevice();
            device.Address = deviceAddr;
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);
            foreach( XmlElement element in response.DocumentElement)
            {
                switch (element.Name)
                {
                    case "model":
                        device.Model = element.InnerText;
                        break;
                    case "name":
                        device.Name = element.InnerText;
                        break;
                    case "control":
                        foreach (XmlElement control in element)
                        {
                            switch (control.Name)
                            {
                                case "version":
                                    device.ControlVersion = control.InnerText;
                                    break;
                                case "controlPort":
                                    device.ControlPort = Convert.ToInt32(control.InnerText);
                                    break;
                                case "notifyPort":
                                    device.NotifyPort = Convert.ToInt32(control.InnerText);
                                    break;
                                case "infoPort":
                                    device.InfoPort = Convert.ToInt32(control.InnerText);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return device;
        }
    }
}
