/*
 * Lists local IPv4 networks through libc getifaddrs, producing for each up, non-loopback Ethernet
 * interface its address and subnet broadcast address. One pass over the native list merges, per
 * interface name, the IPv4 record (address, netmask) and the link-layer record (MAC, index, type)
 * into a single entry. The list is then freed, and only afterwards are entries filtered and
 * converted into AddressInfo values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;

namespace LormeRio
{
    class NetworkEnumerator
    {
        const int AF_INET = 2;
        const int AF_INET6 = 30;
        const int AF_LINK = 18;

        [DllImport("libc")]
        static extern int getifaddrs(out IntPtr ifap);

        [DllImport("libc")]
        static extern void freeifaddrs(IntPtr ifap);

        struct NetInterfaceInfo
        {
            public string Name;
            public IPAddress Netmask;
            public IPAddress Address;
            public byte[] MacAddress;
            public ushort Index;
            public byte Type;
        }

        public NetworkEnumerator() { }

        public static List<AddressInfo> FindNetworks()
        {
            List<AddressInfo> networkList = new List<AddressInfo>();
            Dictionary<string, NetInterfaceInfo> netMap = new Dictionary<string, NetInterfaceInfo>();

            IntPtr ifap;
            if (getifaddrs(out ifap) != 0) {
                throw new SystemException("getifaddrs() failed");
            }

            try {
                // The native list is a linked list; each record is copied into a managed struct
                // and followed through ifa_next until it reaches null.
                for (IntPtr buff = ifap; buff != IntPtr.Zero;) {
                    ifaddrs addr = (ifaddrs)Marshal.PtrToStructure(buff, typeof(ifaddrs));

                    // Keeps interfaces that are up and not loopback, and that have an address.
                    if (addr.ifa_addr != IntPtr.Zero && (addr.ifa_flags & (uint)IFF.UP) != 0 && (addr.ifa_flags & (uint)IFF.LOOPBACK) == 0)
                    {
                        sockaddr sockAddr = (sockaddr)Marshal.PtrToStructure(addr.ifa_addr, typeof(sockaddr));

                        NetInterfaceInfo item;

                        // An interface name appears once per address family, so the entry built
                        // from an earlier record is fetched and extended. If an interface has
                        // several IPv4 addresses, the last one read wins.
                        if (!netMap.TryGetValue(addr.ifa_name, out item))
                            item = new NetInterfaceInfo();

                        if (sockAddr.sa_family == AF_INET) {
                            sockaddr_in ipv4Addr = (sockaddr_in)Marshal.PtrToStructure(addr.ifa_netmask, typeof(sockaddr_in));
                            item.Netmask = new System.Net.IPAddress(ipv4Addr.sin_addr);
                            ipv4Addr = (sockaddr_in)Marshal.PtrToStructure(addr.ifa_addr, typeof(sockaddr_in));
                            item.Address = new System.Net.IPAddress(ipv4Addr.sin_addr);
                            // NetInterfaceInfo is a struct, so the updated copy must be stored
                            // back; Remove then Add replaces any earlier entry.
                            netMap.Remove(addr.ifa_name);
                            netMap.Add(addr.ifa_name, item);

                        } else if (sockAddr.sa_family == AF_LINK) {
                            sockaddr_dl dlAddr = new sockaddr_dl();
                            dlAddr.Read(addr.ifa_addr);
                            item.MacAddress = new byte[dlAddr.sdl_alen];
                            // In a link-layer address record the sdl_nlen bytes of interface name
                            // come first in sdl_data, so the hardware address is copied from that
                            // offset, limited by what remains in the array.
                            Array.Copy(dlAddr.sdl_data, dlAddr.sdl_nlen, item.MacAddress, 0, Math.Min(item.MacAddress.Length, dlAddr.sdl_data.Length - dlAddr.sdl_nlen));
                            item.Index = dlAddr.sdl_index;
                            item.Type = dlAddr.sdl_type;
                            netMap.Remove(addr.ifa_name);
                            netMap.Add(addr.ifa_name, item);
                        }
                    }

                    buff = addr.ifa_next;
                }
            }
            finally {
                // Runs even if marshalling throws; every value used later has already been copied
                // into managed objects.
                freeifaddrs(ifap);
            }

            foreach (KeyValuePair<string, NetInterfaceInfo> infoPair in netMap)
            {
                // Only Ethernet links are kept. Interfaces with no link-layer entry have Type 0 and
                // are skipped.
                if (infoPair.Value.Type == (byte)IFT.IFT_ETHER)
                {
                    //  Only walk interfaces that have an address
                    if (infoPair.Value.Address != null)
                    {
                        //  Find the local addresses and add them to the system
                        if (AddrToLong(infoPair.Value.Address.GetAddressBytes()) != 0)
                        {
                            long addr = AddrToLong(infoPair.Value.Address.GetAddressBytes());
                            long mask = AddrToLong(infoPair.Value.Netmask.GetAddressBytes());
                            IPAddress broadcast = new IPAddress((~mask | addr) & 4294967295L);
                            networkList.Add(new AddressInfo(infoPair.Value.Address, broadcast));
                        }
                    }
                }
            }

            return networkList;
        }

        static long AddrToLong(byte[] addressBytes)
        {
            long ret = 0;
            for (int i = 3; i >= 0; i--)
            {
                ret = ret * 256 + addressBytes[i];
            }
            return ret;
        }
    }
}
