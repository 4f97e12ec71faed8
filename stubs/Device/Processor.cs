// Stand-in for the home-cinema processor on the network (not the product's code): one processor
// at its own address, answering the app's packets and notifying its subscribers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Device
{
    /// <summary>
    /// One processor. Its ping listener shares UDP 7000 with the others (SO_REUSEADDR), so each
    /// hears the app's broadcast; it sends everything from its control socket, bound to its own
    /// address, as the app binds the same port numbers on the app's address.
    /// </summary>
    public class Processor : IDisposable
    {
        /// <summary>
        /// The app receives into 4096 bytes and writes a 0 after the data. Mono's LoadXml takes a
        /// NUL right after the root's '>' as the end but fails on whitespace before it, so no
        /// packet ends in whitespace.
        /// </summary>
        const int m_maxPacket = 4000;

        IPAddress m_address;
        string m_ping;
        int m_controlPort;
        int m_notifyPort;
        DeviceState m_state;
        List<IPAddress> m_subscribers = new List<IPAddress>();
        List<string> m_received = new List<string>();
        uint m_sequence;
        Socket m_controlSocket;
        Socket m_pingSocket;
        List<Thread> m_threads = new List<Thread>();
        volatile bool m_running;

        public Processor(IPAddress address, string name, string model = "Model-1", string controlVersion = "2.0", int controlPort = 7002, int notifyPort = 7003, int infoPort = 7004)
        {
            m_address = address;
            m_controlPort = controlPort;
            m_notifyPort = notifyPort;
            m_state = new DeviceState(controlVersion);
            m_ping = "<?xml version=\"1.0\" encoding=\"utf-8\"?><prirovoPing><model>" + SecurityElement.Escape(model) + "</model><name>" +
                SecurityElement.Escape(name) + "</name><control><version>" + SecurityElement.Escape(controlVersion) + "</version><controlPort>" +
                controlPort + "</controlPort><notifyPort>" + notifyPort + "</notifyPort><infoPort>" + infoPort + "</infoPort></control></prirovoPing>";
        }

        public IPAddress Address
        {
            get { return m_address; }
        }

        /// <summary>A copy of the packets received so far (pings too), as text, oldest first.</summary>
        public List<string> Received
        {
            get { lock (m_received) return new List<string>(m_received); }
        }

        /// <summary>A code's value, or null for a code the processor does not have.</summary>
        public string Get(string code)
        {
            lock (m_state) return m_state.Get(code);
        }

        /// <summary>A change made on the processor itself, notified like a command's.</summary>
        public void Set(string code, string value, bool visible = true)
        {
            lock (m_state)
            {
                m_state.Change(code, value, visible);
                Notify();
            }
        }

        /// <summary>Binds the control port on the processor's address and UDP 7000, then listens.</summary>
        public void Start()
        {
            m_controlSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Mono sets SO_REUSEADDR on every socket; cleared, a second processor on this address
            // and port fails here instead of silently sharing its packets.
            m_controlSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            m_controlSocket.Bind(new IPEndPoint(m_address, m_controlPort));
            m_pingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_pingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_pingSocket.Bind(new IPEndPoint(IPAddress.Any, 7000));
            m_running = true;
            m_threads.Add(new Thread(() => Listen(m_controlSocket, HandleControl)));
            m_threads.Add(new Thread(() => Listen(m_pingSocket, HandlePing)));
            m_threads.ForEach(thread => { thread.IsBackground = true; thread.Start(); });
        }

        public void Stop()
        {
            m_running = false;
            m_threads.ForEach(thread => thread.Join());
            m_threads.Clear();
            if (m_controlSocket != null)
            {
                m_controlSocket.Close();
                m_pingSocket.Close();
                m_controlSocket = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void Listen(Socket socket, Action<XmlElement, IPEndPoint> handle)
        {
            // The timeout lets the loop see m_running go false.
            socket.ReceiveTimeout = 250;
            byte[] buffer = new byte[65536];
            while (m_running)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    string packet = Encoding.UTF8.GetString(buffer, 0, socket.ReceiveFrom(buffer, ref from)).TrimEnd('\0', '\r', '\n', ' ');
                    lock (m_received) m_received.Add(packet);
                    Console.WriteLine(m_address + " < " + from + " " + packet.Replace("\r", string.Empty).Replace("\n", string.Empty));
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.LoadXml(packet);
                    handle(document.DocumentElement, (IPEndPoint)from);
                }
                catch (SocketException)
                {
                }
                catch (Exception e)
                {
                    Console.WriteLine(m_address + " ! " + e.Message);
                }
            }
        }

        void HandlePing(XmlElement root, IPEndPoint from)
        {
            if (root.Name == "prirovoPing")
                Send(m_ping, new IPEndPoint(from.Address, 7001));
        }

        /// <summary>
        /// Applies a command, acknowledging it when asked (naming the first child); answers
        /// subscription and update requests from the state; acknowledges an unsubscribe.
        /// Subscribers are known by address.
        /// </summary>
        void HandleControl(XmlElement root, IPEndPoint from)
        {
            string kind = root.Name;
            if (Array.IndexOf(new[] { "prirovoControl", "prirovoSubscription", "prirovoUpdate", "prirovoUnsubscribe" }, kind) < 0)
                return;
            StringBuilder reply = new StringBuilder();
            lock (m_state)
            {
                bool subscribed = m_subscribers.Remove(from.Address);
                if (kind == "prirovoSubscription" || (subscribed && kind != "prirovoUnsubscribe"))
                    m_subscribers.Add(from.Address);
                foreach (XmlNode node in root.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child == null)
                        continue;
                    if (kind == "prirovoControl")
                    {
                        if (reply.Length == 0 && child.GetAttribute("ack") == "yes")
                            reply.Append("<" + child.Name + " status=\"ack\" />");
                        m_state.Apply(child.Name, child.GetAttribute("value"));
                    }
                    else if (kind == "prirovoUnsubscribe")
                        reply.Append("<" + child.Name + " status=\"ack\" />");
                    else
                        reply.Append(m_state.Get(child.Name) == null ? "<" + child.Name + " status=\"nak\" />" : Entry(child.Name, " status=\"ack\""));
                }
                if (reply.Length > 0 || kind != "prirovoControl")
                    Send("<" + kind + ">" + reply + "</" + kind + ">", from);
                Notify();
            }
        }

        string Entry(string code, string status)
        {
            return "<" + code + status + " value=\"" + SecurityElement.Escape(m_state.Get(code)) + "\" visible=\"" + (m_state.Visible(code) ? "true" : "false") + "\" />";
        }

        /// <summary>Sends the changed codes to each subscriber's notify port, in as many numbered packets as fit.</summary>
        void Notify()
        {
            List<string> codes = m_state.TakeChanged();
            StringBuilder body = new StringBuilder();
            for (int i = 0; i <= codes.Count && m_subscribers.Count > 0; i++)
            {
                string entry = i < codes.Count ? Entry(codes[i], string.Empty) : null;
                if (body.Length > 0 && (entry == null || body.Length + entry.Length > m_maxPacket - 100))
                {
                    string packet = "<prirovoNotify sequence=\"" + (++m_sequence) + "\">" + body + "</prirovoNotify>";
                    m_subscribers.ForEach(subscriber => Send(packet, new IPEndPoint(subscriber, m_notifyPort)));
                    body.Length = 0;
                }
                body.Append(entry);
            }
        }

        void Send(string packet, IPEndPoint to)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(packet);
            if (bytes.Length > m_maxPacket)
                Console.WriteLine(m_address + " ! " + bytes.Length + " bytes overflow the app's buffer");
            try
            {
                m_controlSocket.SendTo(bytes, to);
            }
            catch (Exception e)
            {
                Console.WriteLine(m_address + " ! send to " + to + ": " + e.Message);
            }
        }
    }
}
