/*
 * Declares sequential-layout structs that match BSD-style native interface and socket-address
 * records, each with a length byte ahead of the family byte, so a linked list of interfaces can be
 * walked through pointers and each address read according to its family. sockaddr_dl is filled
 * field by field from a pointer because its trailing data varies in length. IFF and IFT hold the
 * bit and type values tested against ifa_flags and sdl_type. NotifyCodes and Commands number the
 * status items and commands used in requestUpdate and issueCommand calls, and their member names
 * also serve as strings elsewhere.
 */
namespace LormeRio
{
    using System;
    using System.Runtime.InteropServices;

    #region IPUtils

    /// <summary>
    /// Field order and sizes must match the native record for marshaling from a pointer to work;
    /// ifa_next points at the next record, and IntPtr.Zero ends the list.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ifaddrs
    {
        public IntPtr ifa_next;
        /// <summary>
        /// When the struct is read, this is marshaled from a pointer to a null-terminated ANSI
        /// string into a managed string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string ifa_name;
        /// <summary>
        /// Holds a set of IFF bits; for example 0x49 is UP, LOOPBACK and RUNNING.
        /// </summary>
        public uint ifa_flags;
        /// <summary>
        /// Points at an address whose family byte, readable through sockaddr, tells whether
        /// sockaddr_in or sockaddr_dl describes it.
        /// </summary>
        public IntPtr ifa_addr;
        public IntPtr ifa_netmask;
        public IntPtr ifa_dstaddr;
        public IntPtr ifa_data;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct sockaddr_in
    {
        public byte sin_len;
        public byte sin_family;
        public ushort sin_port;
        /// <summary>
        /// The IPv4 address is stored in network byte order, so when it is read as a little-endian
        /// uint its lowest byte is the first octet.
        /// </summary>
        public uint sin_addr;
    }

    /// <summary>
    /// Declares only the length and family bytes, which is enough to learn an address's type before
    /// reading the full record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct sockaddr
    {
        public byte sa_len;
        public byte sa_family;
    }

    /// <summary>
    /// Link-level address (AF_LINK): index, type and the name, address and selector lengths, then
    /// sdl_data holding the interface name followed by the hardware address.
    /// </summary>
    internal struct sockaddr_dl
    {
        public byte sdl_len;
        public byte sdl_family;
        public ushort sdl_index;
        public byte sdl_type;
        /// <summary>
        /// Gives the length of the interface name at the start of sdl_data; the hardware address
        /// starts at index sdl_nlen and spans sdl_alen bytes.
        /// </summary>
        public byte sdl_nlen;
        public byte sdl_alen;
        public byte sdl_slen;
        public byte[] sdl_data;

        /// <summary>
        /// Reads the fixed header, then sdl_len less those 8 bytes (at least 12) into sdl_data.
        /// </summary>
        public void Read(IntPtr ptr)
        {
            sdl_len = Marshal.ReadByte(ptr, 0);
            sdl_family = Marshal.ReadByte(ptr, 1);
            // Read as a signed 16-bit value in native byte order and then cast, so indexes above
            // 32767 keep their bit pattern.
            sdl_index = (ushort)Marshal.ReadInt16(ptr, 2);
            sdl_type = Marshal.ReadByte(ptr, 4);
            sdl_nlen = Marshal.ReadByte(ptr, 5);
            sdl_alen = Marshal.ReadByte(ptr, 6);
            sdl_slen = Marshal.ReadByte(ptr, 7);
            // For example, sdl_len 26 yields 18 data bytes, while any sdl_len of 20 or less still
            // copies 12.
            sdl_data = new byte[Math.Max(12, sdl_len - 8)];
            Marshal.Copy(IntPtr.Add(ptr, 8), sdl_data, 0, sdl_data.Length);
        }
    }


    /// <summary>
    /// Values combine bitwise; test a single flag with (flags &amp; (uint)IFF.UP) != 0.
    /// </summary>
    [Flags]
    internal enum IFF
    {
        UP = 0x1,
        BROADCAST = 0x2,
        DEBUG = 0x4,
        LOOPBACK = 0x8,
        POINTOPOINT = 0x10,
        NOTRAILERS = 0x20,
        RUNNING = 0x40,
        NOARP = 0x80,
        PROMISC = 0x100,
        ALLMULTI = 0x200,
        OACTIVE = 0x400,
        SIMPLEX = 0x800,
        LINK0 = 0x1000,
        LINK1 = 0x2000,
        LINK2 = 0x4000,
        MULTICAST = 0x8000
    }

    /// <summary>
    /// Interface type codes that are compared against sockaddr_dl.sdl_type.
    /// </summary>
    [Flags]
    internal enum IFT
    {
        IFT_ETHER = 0x6
    }

    #endregion

    #region NotifyCodes

    /// <summary>
    /// Status items a device reports. v2PowerVolumeFragment passes a member's ToString() as a
    /// display key, so renaming a member changes that key. Values run contiguously from 0 to 51.
    /// </summary>
    public enum NotifyCodes
    {
        none = 0,
        standby = 1,
        power = 2,
        source_tuner = 3,
        source = 4,
        dim = 5,
        mode = 6,
        speaker_preset = 7,
        center = 8,
        subwoofer = 9,
        surround = 10,
        back = 11,
        volume = 12,
        loudness = 13,
        zone2_power = 14,
        zone2_volume = 15,
        zone2_input = 16,
        tuner_band = 17,
        tuner_channel = 18,
        tuner_signal = 19,
        tuner_program = 20,
        tuner_RDS = 21,
        audio_input = 22,
        audio_bitstream = 23,
        audio_bits = 24,
        video_input = 25,
        video_format = 26,
        video_space = 27,
        input_1 = 28,
        input_2 = 29,
        input_3 = 30,
        input_4 = 31,
        input_5 = 32,
        input_6 = 33,
        input_7 = 34,
        input_8 = 35,
        mode_ref_stereo = 36,
        mode_stereo = 37,
        mode_music = 38,
        mode_movie = 39,
        mode_direct = 40,
        mode_dolby = 41,
        mode_dts = 42,
        mode_all_stereo = 43,
        mode_auto = 44,
        mode_surround = 45,
        treble = 46,
        bass = 47,
        selected_mode = 48,
        selected_movie_music = 49,
        menu = 50,
        menu_update = 51
    }

    #endregion

    #region Commands

    /// <summary>
    /// Sent through issueCommand with a string argument: for volume the argument is a step such as
    /// "1" or "-1", and for set_volume it is an absolute level.
    /// </summary>
    public enum Commands
    {
        none = 0,
        standby = 1,
        source_tuner = 2,
        source_1 = 3,
        source_2 = 4,
        source_3 = 5,
        source_4 = 6,
        source_5 = 7,
        source_6 = 8,
        source_7 = 9,
        source_8 = 10,
        menu = 11,
        up = 12,
        down = 13,
        left = 14,
        right = 15,
        enter = 16,
        dim = 17,
        mode = 18,
        info = 19,
        mute = 20,
        reference_stereo  = 21,
        music = 22,
        movie = 23,
        center = 24,
        subwoofer = 25,
        surround = 26,
        back = 27,
        input = 28,
        power_on = 29,
        power_off = 30,
        volume = 31,
        set_volume = 32,
        loudness = 33,
        speaker_preset = 34,
        zone2_power = 35,
        zone2_volume = 36,
        zone2_set_volume = 37,
        zone2_input = 38,
        zone1_band = 39,
        zone2_band = 40,
        frequency = 41,
        seek = 42,
        channel = 43,
        stereo = 44,
        direct = 45,
        dolby = 46,
        dts = 47,
        all_stereo = 48,
        surround_mode = 49,
        auto = 50,
        preset1 = 51,
        preset2 = 52,
        dirac = 53,
        hdmi1 = 54,
        hdmi2 = 55,
        hdmi3 = 56,
        hdmi4 = 57,
        hdmi5 = 58,
        hdmi6 = 59,
        hdmi7 = 60,
        hdmi8 = 61,
        coax1 = 62,
        coax2 = 63,
        coax3 = 64,
        coax4 = 65,
        optical1 = 66,
        optical2 = 67,
        optical3 = 68,
        optical4 = 69,
        ARC = 70,
        usb_stream = 71,
        tuner = 72,
        analog1 = 73,
        analog2 = 74,
        analog3 = 75,
        analog4 = 76,
        analog5 = 77,
        analog71 = 78,
        front_in = 79,

        zone2_analog1 = 80,
        zone2_analog2 = 81,
        zone2_analog3 = 82,
        zone2_analog71 = 83,
        zone2_analog8 = 84,
        zone2_analog5 = 85,
        zone2_front_in = 86,
        zone2_analog4 = 87,
        zone2_ARC = 88,
        zone2_ethernet = 89,
        zone2_follow_main = 90,

        zone2_coax1 = 91,
        zone2_coax2 = 92,
        zone2_coax3 = 93,
        zone2_coax4 = 94,

        zone2_optical1 = 95,
        zone2_optical2 = 96,
        zone2_optical3 = 97,
        zone2_optical4 = 98,
        zone2_usba = 99,
        zone2_usb_stream = 100,
        zone2_mute_on = 101,
        zone2_mute_off = 102,
        zone2_mute = 103,

        center_trim_set = 104,
        subwoofer_trim_set = 105,
        surround_trim_set = 106,
        back_trim_set = 107,
        
        zone2_power_off = 108,
        zone2_power_on = 109,
        mode_up = 110,
        mode_down = 111,
        mute_on = 112,
        mute_off = 113,
        bass_up = 114,
        bass_down = 115,
        treble_up = 116,
        treble_down = 117,
        input_up = 118,
        input_down = 119,
        loudness_on = 120,
        loudness_off = 121,
        band_am = 122,
        band_fm = 123,

        /// <summary>
        /// channel_n equals 123 + n, so channel_1 is 124 and channel_20 is 143.
        /// </summary>
        channel_1 = 124,
        channel_2 = 125,
        channel_3 = 126,
        channel_4 = 127,
        channel_5 = 128,
        channel_6 = 129,
        channel_7 = 130,
        channel_8 = 131,
        channel_9 = 132,
        channel_10 = 133,
        channel_11 = 134,
        channel_12 = 135,
        channel_13 = 136,
        channel_14 = 137,
        channel_15 = 138,
        channel_16 = 139,
        channel_17 = 140,
        channel_18 = 141,
        channel_19 = 142,
        channel_20 = 143
    }

    #endregion
}
