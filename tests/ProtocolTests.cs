/*
 * Plays the processor side of the UDP protocol directly with UdpClient sockets. A test starts the
 * app-side call on a task, receives its packet with Receive, checks it and answers the sender's
 * endpoint with Reply. Only after that does it read the task's result, which would otherwise block
 * waiting for the reply. Packets are ASCII XML whose root element names the packet kind.
 */
namespace Remote.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using Launcher;
    using LormeRio;
    using Xunit;

    /// <summary>
    /// The protocol rules discovery and selection rest on, against a processor played by the test.
    /// </summary>
    public class ProtocolTests
    {
        private static UdpClient Bind(string address, int port)
        {
            // ReuseAddress lets the socket share its address and port, and the 3000 ms timeout
            // makes Receive throw rather than hang when no packet comes.
            UdpClient client = new UdpClient();
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IPAddress.Parse(address), port));
            client.Client.ReceiveTimeout = 3000;
            return client;
        }

        private static XmlElement Receive(UdpClient client, out IPEndPoint from)
        {
            from = null;
            XmlDocument packet = new XmlDocument();
            // Receive fills from with the sender's endpoint; the payload must be ASCII XML, and
            // only its root element is returned.
            packet.LoadXml(Encoding.ASCII.GetString(client.Receive(ref from)));
            return packet.DocumentElement;
        }

        private static void Reply(UdpClient client, string xml, IPEndPoint to)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(xml);
            client.Send(bytes, bytes.Length, to);
        }

        [Fact]
        public void CommandPacketsAndTheirAcknowledgements()
        {
            // The device is built by hand, so no discovery runs; Interface sets loopback as the
            // local address the packets leave from, as the from check below asserts.
            PrirovoDevice device = new PrirovoDevice
            {
                Address = IPAddress.Parse("127.0.0.2"), ControlPort = 7102, NotifyPort = 7103, InfoPort = 7104,
                Interface = new AddressInfo(IPAddress.Loopback, IPAddress.Broadcast)
            };
            CommandRemote remote = new CommandRemote(device);
            using (UdpClient processor = Bind("127.0.0.2", 7102))
            {
                try
                {
                    string[] replies =
                    {
                        "<prirovoControl><volume status=\"ack\"/></prirovoControl>",
                        "<prirovoControl><volume status=\"nak\"/></prirovoControl>",
                        "<prirovoControl><mute status=\"ack\"/></prirovoControl>",
                        "<prirovoControl><volume status=\"ack\"",
                    };
                    List<string> results = new List<string>();
                    foreach (string reply in replies)
                    {
                        string value = "-1";
                        // The acknowledged send waits for a reply, so it runs on a task while this
                        // thread plays the processor and answers it.
                        Task<string> send = Task.Run(() => remote.sendDeviceCommand(Commands.volume, ref value, true));
                        IPEndPoint from;
                        XmlElement packet = Receive(processor, out from);
                        Assert.Equal("prirovoControl", packet.Name);
                        XmlElement command = (XmlElement)packet.FirstChild;
                        Assert.Equal("volume", command.Name);
                        Assert.Equal("-1", command.GetAttribute("value"));
                        // ack is yes because the last argument asks for an acknowledgement.
                        Assert.Equal("yes", command.GetAttribute("ack"));
                        // The packet leaves from loopback, the interface's local address, and from
                        // port 7102, the same number as the device's control port.
                        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 7102), from);
                        // The replies in turn: an ack of volume, a nak, an ack of another command
                        // and XML cut off before its end.
                        Reply(processor, reply, from);
                        results.Add(send.Result);
                    }
                    // Only an ack of the same command counts; a nak, another command's ack or a
                    // broken reply give an empty result, not an error.
                    Assert.Equal(new[] { "-1", string.Empty, string.Empty, string.Empty }, results);

                    string noAck = "3";
                    // Without an acknowledgement requested, the call returns the given value even
                    // though no reply is sent, and the packet carries ack="no".
                    Assert.Equal("3", remote.sendDeviceCommand(Commands.source_3, ref noAck, false));
                    IPEndPoint sender;
                    Assert.Equal("no", ((XmlElement)Receive(processor, out sender).FirstChild).GetAttribute("ack"));
                }
                finally
                {
                    remote.ReleaseSockets();
                }
            }
        }

        [Fact]
        public void UnsubscribeAndUpdateCountOnlyAnAcknowledgedReplyAndAFailedUpdateAlerts()
        {
            // The app with no processor found: its screen takes the alerts.
            using (Host host = new Host(false))
            using (UdpClient processor = Bind("127.0.0.2", 7102))
            {
                PrirovoDevice device = new PrirovoDevice
                {
                    Address = IPAddress.Parse("127.0.0.2"), ControlPort = 7102, NotifyPort = 7103, InfoPort = 7104,
                    Interface = new AddressInfo(IPAddress.Loopback, IPAddress.Broadcast)
                };
                CommandRemote remote = new CommandRemote(device);
                remote.MainForm = (global::MiviLio.MiviLio)host.Activity;
                List<NotifyCodes> codes = new List<NotifyCodes> { NotifyCodes.volume };
                // Runs one send on a task, answers its packet with the given reply from this
                // thread and returns the send's result; the packet itself is not checked.
                Func<Func<bool>, string, bool> exchange = (send, reply) =>
                {
                    Task<bool> sent = Task.Run(send);
                    IPEndPoint from;
                    Receive(processor, out from);
                    Reply(processor, reply, from);
                    return sent.Result;
                };
                try
                {
                    // An unsubscribe counts only an ack inside a prirovoUnsubscribe reply; a nak,
                    // or an ack under another root, gives false.
                    Assert.True(exchange(() => remote.sendUnsubscribePacket(codes), "<prirovoUnsubscribe><volume status=\"ack\"/></prirovoUnsubscribe>"));
                    Assert.False(exchange(() => remote.sendUnsubscribePacket(codes), "<prirovoUnsubscribe><volume status=\"nak\"/></prirovoUnsubscribe>"));
                    Assert.False(exchange(() => remote.sendUnsubscribePacket(codes), "<prirovoUpdate><volume status=\"ack\"/></prirovoUpdate>"));
                    // Update requests follow the same rule; an empty code list with an empty
                    // update reply still counts as success.
                    Assert.True(exchange(() => remote.sendUpdateRequest(codes), "<prirovoUpdate><volume status=\"ack\" value=\"-40.0\"/></prirovoUpdate>"));
                    Assert.True(exchange(() => remote.sendUpdateRequest(new List<NotifyCodes>()), "<prirovoUpdate></prirovoUpdate>"));
                    Assert.False(exchange(() => remote.sendUpdateRequest(codes), "<prirovoUpdate><volume status=\"nak\"/></prirovoUpdate>"));
                    Assert.False(exchange(() => remote.sendUpdateRequest(codes), "<prirovoUnsubscribe><volume status=\"ack\"/></prirovoUnsubscribe>"));
                    Assert.True(host.WaitFor(() => host.Activity.Dialogs.Count == 2));
                    Assert.Contains("alert: Update Request Error / Check network connection [OK]", host.Screen());
                }
                finally
                {
                    remote.ReleaseSockets();
                }
            }
        }

        [Fact]
        public void PingRepliesBecomeDevicesAndOneWithAPortThatIsNotANumberIsDropped()
        {
            using (UdpClient listener = Bind("0.0.0.0", 7000))
            {
                // GetTransponderList waits for ping replies, so it runs on a task; the listener on
                // port 7000 of every local address catches the ping.
                Task<List<PrirovoDevice>> ping = Task.Run(() => new PingTransponders().GetTransponderList());
                IPEndPoint from;
                Assert.Equal("prirovoPing", Receive(listener, out from).Name);
                IPEndPoint app = new IPEndPoint(from.Address, 7001);
                // Port 0 lets the system pick the source port; the source address is what becomes
                // the device's Address.
                using (UdpClient good = Bind("127.0.0.2", 0))
                using (UdpClient bad = Bind("127.0.0.3", 0))
                {
                    Reply(good, "<prirovoPing><model>Model-2</model><name>Den</name><control><version>1.0</version>" +
                        "<controlPort>7002</controlPort><notifyPort>7003</notifyPort><infoPort>7004</infoPort></control></prirovoPing>", app);
                    // controlPort "seven" is not a number, so this reply is dropped and only Den
                    // remains.
                    Reply(bad, "<prirovoPing><name>Hall</name><control><controlPort>seven</controlPort></control></prirovoPing>", app);
                    List<PrirovoDevice> devices = ping.Result;
                    PrirovoDevice device = Assert.Single(devices);
                    Assert.Equal("Den", device.Name);
                    Assert.Equal("Model-2", device.Model);
                    Assert.Equal("1.0", device.ControlVersion);
                    Assert.Equal(IPAddress.Parse("127.0.0.2"), device.Address);
                    Assert.Equal(new[] { 7002, 7003, 7004 }, new[] { device.ControlPort, device.NotifyPort, device.InfoPort });
                    Assert.Equal(IPAddress.Loopback, device.Interface.LocalAddress);
                    Assert.Equal(IPAddress.Parse("127.255.255.255"), device.Interface.BroadcastAddress);
                }
            }
        }
    }
}
