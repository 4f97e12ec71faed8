/*
 * Talks to a device over UDP using small XML packets. Commands and subscribe, unsubscribe and
 * update requests go out on the control socket, and each then waits up to a second for an XML
 * acknowledgement. A background thread reads notify packets that the device sends unprompted.
 * Acknowledged values and notifications are passed to the main form through DisplayNotifyValue,
 * and command and update failures are passed through ErrorAlert. The sockets are static, so all
 * instances share them: the constructor's ConnectSockets call binds them once, and ReleaseSockets
 * closes them for everyone. MainForm must be set before any reply or failure reaches it, and
 * notifications are read only after StartThreads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Xml;
using System.Threading;
using LormeRio;

namespace LormeRio
{
    public class CommandRemote
    {
        IPAddress m_deviceAddress;
        int m_controlPort;
        int m_notifyPort;
        int m_infoPort;
        /// <summary>
        /// Static, like the other sockets and local endpoints, so every CommandRemote shares one
        /// set, and the first instance to connect fixes which local ports are bound.
        /// </summary>
        static Socket m_commandSocket;
        static Socket m_notifySocket = null;
        static Socket m_infoSocket;
        static IPEndPoint m_commandLocalEndPoint;
        static IPEndPoint m_notifyLocalEndPoint;
        static IPEndPoint m_infoLocalEndPoint;
        IPEndPoint m_commandRemoteEndPoint;
        IPEndPoint m_notifyRemoteEndPoint;
        IPEndPoint m_infoRemoteEndPoint;
        Thread m_notifyThread;
        /// <summary>
        /// Loop flag for NotifyThread: set true when the thread starts and cleared by CloseThreads.
        /// </summary>
        bool m_runNotifyThread;
        MiviLio.MiviLio m_mainForm;
        

        /// <summary>
        /// The port fields must be assigned before ConnectSockets runs, because it builds its local
        /// endpoints from them rather than from the device.
        /// </summary>
        public CommandRemote(PrirovoDevice device)
        {
            m_deviceAddress = device.Address;
            m_controlPort = device.ControlPort;
            m_notifyPort = device.NotifyPort;
            m_infoPort = device.InfoPort;

            // Connect to the device using the UDP control and notify ports
            ConnectSockets(device);

            // Save the remote ends of the socket connections
            m_commandRemoteEndPoint = new IPEndPoint(device.Address, m_controlPort);
            m_notifyRemoteEndPoint = new IPEndPoint(device.Address, m_notifyPort);
            m_infoRemoteEndPoint = new IPEndPoint(device.Address, m_infoPort);
        }

        public MiviLio.MiviLio MainForm
        {
            get { return m_mainForm; }
            set { m_mainForm = value; }
        }

        /// <summary>
        /// Each socket is created only while its static slot is null, binding the device's local
        /// interface address on the same port number the device uses. A later instance whose device
        /// has different ports therefore reuses the sockets bound to the first device's ports.
        /// Command receives time out after 1000 ms and notify or info receives after 5000 ms.
        /// </summary>
        public void ConnectSockets(PrirovoDevice device)
        {
            if (m_commandSocket == null)
            {
                m_commandSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_commandSocket.ReceiveTimeout = 1000;
                m_commandLocalEndPoint = new IPEndPoint(device.Interface.LocalAddress, m_controlPort);
                m_commandSocket.Bind(m_commandLocalEndPoint);
            }
            if (m_notifySocket == null)
            {
                m_notifySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_notifySocket.ReceiveTimeout = 5000;
                m_notifyLocalEndPoint = new IPEndPoint(device.Interface.LocalAddress, m_notifyPort);
                m_notifySocket.Bind(m_notifyLocalEndPoint);
            }
            if (m_infoSocket == null)
            {
                m_infoSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_infoSocket.ReceiveTimeout = 5000;
                m_infoLocalEndPoint = new IPEndPoint(device.Interface.LocalAddress, m_infoPort);
                m_infoSocket.Bind(m_infoLocalEndPoint);
            }
        }

        /// <summary>
        /// Closes and clears the shared sockets, which affects every instance; a later
        /// ConnectSockets call creates and binds fresh ones.
        /// </summary>
        public void ReleaseSockets()
        {
            if (m_notifySocket != null)
            {
                m_notifySocket.Close();
                m_notifySocket = null;
            }
            if (m_commandSocket != null)
            {
                m_commandSocket.Close();
                m_commandSocket = null;
            }
            if (m_infoSocket != null)
            {
                m_infoSocket.Close();
                m_infoSocket = null;
            }
        }

        // Start the notify thread
        public void StartThreads()
        {
            m_notifyThread = new Thread(new ThreadStart(NotifyThread));
            m_notifyThread.Start();
        }

        // Close any open threads at shutdown
        public void CloseThreads()
        {
            // The flag is cleared first so the loop exits on its next check, then Abort interrupts
            // a blocked receive, and Join waits for the thread to finish before the reference is
            // dropped.
            if (m_notifyThread != null)
            {
                m_runNotifyThread = false;
                m_notifyThread.Abort();
                m_notifyThread.Join();
                m_notifyThread = null;
            }
        }

        /// <summary>
        /// Returns one of three results. It returns value itself when no ack is requested or when
        /// the ack is positive. It returns an empty string when the reply times out, fails to parse
        /// or is not a positive ack. It returns "error" when building or sending the packet throws.
        /// For example, value "3" with requestAck true and a reply whose matching element has
        /// status="ack" returns "3".
        /// </summary>
        public string sendDeviceCommand(Commands command, ref string value, bool requestAck)
        {
            string sendResult = string.Empty;
            try
            {
                string packet = GenerateCommandPacket(command, value, requestAck);
                m_commandSocket.SendTo(Encoding.ASCII.GetBytes(packet), m_commandRemoteEndPoint);

                // Check if Ack was requested
                if (requestAck)
                {
                    //Obtain UDP response
                    byte[] buffer = new byte[4096];
                    // Seeded with the device endpoint only because ReceiveFrom needs an initial
                    // value; it is overwritten with the actual sender, which is not checked here.
                    EndPoint responseEndPoint = m_commandRemoteEndPoint;
                    try
                    {
                        // Blocks for at most the 1000 ms receive timeout; a timeout throws and
                        // lands in the inner catch, leaving the result empty with no alert.
                        int responseSize = m_commandSocket.ReceiveFrom(buffer, ref responseEndPoint);
                        if (responseSize != 0)
                        {
                            if (ParseAckResponse(command, buffer, responseSize) == true)
                            {
                                sendResult = value;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    sendResult = value;
                }
            }
            catch (Exception)
            {
                sendResult = "error";
            }

            // Only the outer catch produces "error", so a missing or negative acknowledgement
            // returns silently.
            if (sendResult.Equals("error"))
            {
                MainForm.ErrorAlert("Send Command Error", "Check network connection");
            }
            return sendResult;
        }

        /// <summary>
        /// The command name becomes the element name, so it must be a valid XML name. For value "3"
        /// with an ack, this yields an XML declaration naming utf-8, then prirovoControl wrapping
        /// the command element with value="3" and ack="yes". Characters outside ASCII become '?'
        /// when the packet is encoded for sending.
        /// </summary>
        private string GenerateCommandPacket(Commands command, string value, bool requestAck)
        {
            XmlDocument packet = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriterWithEncoding(sb, System.Text.Encoding.UTF8);

            packet.LoadXml("<prirovoControl></prirovoControl>");
            XmlElement commandElement = packet.CreateElement(command.ToString());
            commandElement.SetAttribute("value", value);
            commandElement.SetAttribute("ack", requestAck ? "yes" : "no");
            packet.DocumentElement.AppendChild(commandElement);
            packet.Save(sw);
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Succeeds only if the first child of the reply's root is named after the command and
        /// carries status="ack". Parse errors are not caught here; they reach the caller's inner
        /// catch.
        /// </summary>
        private bool ParseAckResponse(Commands command, byte[] buffer, int size)
        {
            bool ret = false;
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            // A zero byte is written just past the received data, and a trailing newline (byte 10)
            // is also replaced by zero. The whole buffer is then decoded with the system default
            // encoding.
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);

            XmlElement ackElement = response.DocumentElement.FirstChild as XmlElement;
            if (ackElement.Name == command.ToString())
            {
                string responseStatus = ackElement.GetAttribute("status");
                if (responseStatus.Equals("ack"))
                {
                    ret = true;
                }
            }
            return ret;
        }



        // Issue a subscription packet, wait for an Ack from the device, and report whether it was acknowledged
        public bool sendSubscriptionPacket(List<NotifyCodes> subscriptionList)
        {
            // Every failure, including a timeout or a send error, yields false without an alert,
            // unlike sendDeviceCommand and sendUpdateRequest.
            bool ret = false;
            try
            {
                string packet = GenerateSubscriptionPacket(subscriptionList);
                m_commandSocket.SendTo(Encoding.ASCII.GetBytes(packet), m_commandRemoteEndPoint);

                //Obtain UDP response
                byte[] buffer = new byte[4096];
                EndPoint responseEndPoint = m_commandRemoteEndPoint;
                try
                {
                    int responseSize = m_commandSocket.ReceiveFrom(buffer, ref responseEndPoint);
                    if (responseSize != 0)
                    {
                        ret = ParseSubscriptionAckResponse(buffer, responseSize);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Each code becomes an empty child element named after it; for two codes the root holds
        /// two empty elements, and an empty list leaves the root empty.
        /// </summary>
        private string GenerateSubscriptionPacket(List<NotifyCodes> subscriptionList)
        {
            XmlDocument packet = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            // The writer reports UTF-8, so Save names utf-8 in the XML declaration instead of the
            // UTF-16 a plain StringWriter reports.
            StringWriter sw = new StringWriterWithEncoding(sb, System.Text.Encoding.UTF8);

            packet.LoadXml("<prirovoSubscription></prirovoSubscription>");
            foreach (NotifyCodes code in subscriptionList)
            {
                packet.DocumentElement.AppendChild(packet.CreateElement(code.ToString()));
            }
            packet.Save(sw);
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// The root must be named prirovoSubscription. Each child with status="ack" sends its name
        /// and value to the main form, with visible true only when that attribute is exactly
        /// "true". The result is true if at least one child was acknowledged.
        /// </summary>
        private bool ParseSubscriptionAckResponse(byte[] buffer, int size)
        {
            bool ret = false;
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);

            if (response.DocumentElement.Name == "prirovoSubscription")
            {
                string notifyValue = string.Empty;
                foreach (XmlElement ackElement in response.DocumentElement)
                {
                    string responseStatus = ackElement.GetAttribute("status");
                    if (responseStatus.Equals("ack"))
                    {
                        ret = true;
                        notifyValue = ackElement.GetAttribute("value");
                        bool visible = ackElement.GetAttribute("visible").Equals("true");
                        MainForm.DisplayNotifyValue(this, ackElement.Name, notifyValue, visible);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same exchange as sendSubscriptionPacket with a prirovoUnsubscribe root; failures return
        /// false without an alert.
        /// </summary>
        public bool sendUnsubscribePacket(List<NotifyCodes> subscriptionList)
        {
            bool ret = false;
            try
            {
                string packet = GenerateUnsubscribePacket(subscriptionList);
                m_commandSocket.SendTo(Encoding.ASCII.GetBytes(packet), m_commandRemoteEndPoint);

                //Obtain UDP response
                byte[] buffer = new byte[4096];
                EndPoint responseEndPoint = m_commandRemoteEndPoint;
                try
                {
                    int responseSize = m_commandSocket.ReceiveFrom(buffer, ref responseEndPoint);
                    if (responseSize != 0)
                    {
                        ret = ParseUnsubscribeAckResponse(buffer, responseSize);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private string GenerateUnsubscribePacket(List<NotifyCodes> subscriptionList)
        {
            XmlDocument packet = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriterWithEncoding(sb, System.Text.Encoding.UTF8);

            packet.LoadXml("<prirovoUnsubscribe></prirovoUnsubscribe>");
            foreach (NotifyCodes code in subscriptionList)
            {
                packet.DocumentElement.AppendChild(packet.CreateElement(code.ToString()));
            }
            packet.Save(sw);
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// True when at least one child under a prirovoUnsubscribe root has status="ack"; unlike
        /// the subscription and update replies, nothing is passed to the main form.
        /// </summary>
        private bool ParseUnsubscribeAckResponse(byte[] buffer, int size)
        {
            bool ret = false;
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);

            if (response.DocumentElement.Name == "prirovoUnsubscribe")
            {
                foreach (XmlElement ackElement in response.DocumentElement)
                {
                    string responseStatus = ackElement.GetAttribute("status");
                    if (responseStatus.Equals("ack"))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        // Issue an update request packet, wait for an Ack from the device, and report whether it was acknowledged
        public bool sendUpdateRequest(List<NotifyCodes> updateList)
        {
            // Raises an alert whenever the result is false, whether from a send failure, a timeout
            // or a reply with no acknowledgement.
            bool ret = false;
            try
            {
                string packet = GenerateUpdatePacket(updateList);
                m_commandSocket.SendTo(Encoding.ASCII.GetBytes(packet), m_commandRemoteEndPoint);

                //Obtain UDP response
                byte[] buffer = new byte[4096];
                EndPoint responseEndPoint = m_commandRemoteEndPoint;
                try
                {
                    int responseSize = m_commandSocket.ReceiveFrom(buffer, ref responseEndPoint);
                    if (responseSize != 0)
                    {
                        ret = ParseUpdateAckResponse(buffer, responseSize);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }

            if (ret == false)
            {
                MainForm.ErrorAlert("Update Request Error", "Check network connection");
            }
            return ret;
        }

        /// <summary>
        /// An empty list gives an empty prirovoUpdate root, which is the case
        /// ParseUpdateAckResponse treats as acknowledged when the reply is empty too.
        /// </summary>
        private string GenerateUpdatePacket(List<NotifyCodes> updateList)
        {
            XmlDocument packet = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriterWithEncoding(sb, System.Text.Encoding.UTF8);

            packet.LoadXml("<prirovoUpdate></prirovoUpdate>");
            foreach (NotifyCodes code in updateList)
            {
                packet.DocumentElement.AppendChild(packet.CreateElement(code.ToString()));
            }
            packet.Save(sw);
            sw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Returns true if any child has status="ack", or for an empty reply to an empty request.
        /// Acknowledged children update the main form just as subscription replies do.
        /// </summary>
        private bool ParseUpdateAckResponse(byte[] buffer, int size)
        {
            bool ret = false;
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);

            if (response.DocumentElement.Name == "prirovoUpdate")
            {
                // The reply to an empty request has no child to acknowledge.
                ret = !response.DocumentElement.HasChildNodes;
                string notifyValue = string.Empty;
                foreach (XmlElement ackElement in response.DocumentElement)
                {
                    string responseStatus = ackElement.GetAttribute("status");
                    if (responseStatus.Equals("ack"))
                    {
                        ret = true;
                        notifyValue = ackElement.GetAttribute("value");
                        bool visible = ackElement.GetAttribute("visible").Equals("true");
                        MainForm.DisplayNotifyValue(this, ackElement.Name, notifyValue, visible);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike the ack parsers, this one checks neither the root name nor a status attribute:
        /// every child element is passed to the main form.
        /// </summary>
        private void ParseNotifyResponse(byte[] buffer, int size)
        {
            string notifyValue = string.Empty;
            XmlDocument response = new XmlDocument();
            response.XmlResolver = null;
            buffer[size] = 0;
            if (buffer[size - 1] == (byte)10)
                buffer[size - 1] = 0;
            string responseString = System.Text.Encoding.Default.GetString(buffer);
            response.LoadXml(responseString);

            // A missing or non-numeric sequence attribute makes Convert throw, and the notify
            // thread's catch then drops that datagram.
            uint sequence = Convert.ToUInt32(response.DocumentElement.GetAttribute("sequence"));

            foreach (XmlElement ackElement in response.DocumentElement)
            {
                notifyValue = ackElement.GetAttribute("value");
                bool visible = ackElement.GetAttribute("visible").Equals("true");
                MainForm.DisplayNotifyValue(this, ackElement.Name, notifyValue, visible);
            }
        }
        
        // Watch for notify messages from the device and pass them to the main form
        private void NotifyThread()
        {
            // One buffer is reused for every datagram the thread receives.
            byte[] recvBuffer = new byte[4096];
            m_runNotifyThread = true;

            while (m_runNotifyThread)
            {
                //Obtain UDP response
                int recvSize;
                // Reset on every pass, because ReceiveFrom replaces it with the sender of the last
                // datagram.
                EndPoint recvEndPoint = m_notifyRemoteEndPoint;

                if (m_notifySocket != null)
                {
                    try
                    {
                        // The 5000 ms receive timeout bounds each wait, so the loop rechecks the
                        // flag at least that often; a timeout is absorbed by the catch.
                        recvSize = m_notifySocket.ReceiveFrom(recvBuffer, ref recvEndPoint);
                        if (recvSize != 0)
                        {
                            // Only the sender's IP address is compared, not its port, so
                            // notifications from any port on the device are accepted.
                            if (((System.Net.IPEndPoint)recvEndPoint).Address.Equals(m_notifyRemoteEndPoint.Address))
                            {
                                ParseNotifyResponse(recvBuffer, recvSize);
                            }
                        }
                        recvSize = 0;
                    }
                    catch (Exception)
                    {
                        recvSize = 0;
                    }
                }
            }
        }

    }
}
