// Stand-in for the home-cinema processor on the network (not the product's code): the values it
// reports for each notify code and how each command changes them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Device
{
    /// <summary>
    /// A value and a visible flag per notify code, in the app's subscription order (power before
    /// the codes whose display depends on it), and what each command does to them. Processor
    /// locks around it.
    /// </summary>
    internal class DeviceState
    {
        static readonly string[] s_codes = {
            "power", "zone2_power", "input_1", "input_2", "input_3", "input_4", "input_5", "input_6",
            "input_7", "input_8", "mode_ref_stereo", "mode_stereo", "mode_music", "mode_movie",
            "mode_direct", "mode_dolby", "mode_dts", "mode_all_stereo", "mode_auto", "mode_surround",
            "source_tuner", "source", "dim", "mode", "center", "subwoofer", "surround", "back", "volume",
            "loudness", "speaker_preset", "zone2_volume", "zone2_input", "tuner_band", "tuner_channel",
            "tuner_signal", "tuner_program", "tuner_RDS", "audio_input", "audio_bitstream", "audio_bits",
            "video_input", "video_format", "video_space", "treble", "bass", "selected_movie_music",
            "selected_mode" };

        /// <summary>Per source (0 the tuner, 1..8 the inputs): the values of s_sourceCodes.</summary>
        static readonly string[] s_sourceCodes = { "audio_input", "audio_bitstream", "audio_bits", "video_format", "video_space" };
        static readonly string[,] s_sources = {
            { "Tuner", "PCM", "16 bit", "None", "None" }, { "HDMI 1", "Dolby TrueHD", "24 bit", "2160p24", "YCbCr 4:2:2" },
            { "HDMI 2", "Dolby Digital", "16 bit", "1080i60", "RGB" }, { "HDMI 3", "PCM", "24 bit", "1080p60", "RGB" },
            { "HDMI 4", "DTS-HD MA", "24 bit", "2160p60", "YCbCr 4:2:0" }, { "Coax 1", "PCM", "16 bit", "None", "None" },
            { "Optical 1", "DTS", "16 bit", "None", "None" }, { "Analog 1", "PCM", "24 bit", "None", "None" },
            { "Analog 2", "PCM", "24 bit", "None", "None" } };

        // The direct modes: name (ModeFragment's table), availability code, command.
        static readonly string[] s_modes = { "Auto", "Stereo", "All Stereo", "Surround", "Direct", "Dolby", "dts", "Reference Stereo" };
        static readonly string[] s_modeCodes = { "mode_auto", "mode_stereo", "mode_all_stereo", "mode_surround", "mode_direct", "mode_dolby", "mode_dts", "mode_ref_stereo" };
        static readonly string[] s_modeCommands = { "auto", "stereo", "all_stereo", "surround_mode", "direct", "dolby", "dts", "reference_stereo" };

        /// <summary>The stations on air, which are also the presets: band, frequency, program, RDS text.</summary>
        static readonly string[,] s_stations = {
            { "FM", "88.1", "WCLS", "Bach Cello Suite No 1" }, { "FM", "91.5", "KJAZ", "Late night jazz" },
            { "FM", "94.7", "WNWS", "News on the hour" }, { "FM", "98.5", "KROK", "Classic rock all day" },
            { "FM", "101.1", "WPOP", "Top 40 countdown" }, { "AM", "560", "", "" }, { "AM", "1010", "", "" } };

        List<string> m_order = new List<string>();
        Dictionary<string, string> m_values = new Dictionary<string, string>();
        HashSet<string> m_hidden = new HashSet<string>();
        HashSet<string> m_changed = new HashSet<string>();
        /// <summary>Each volume's last level other than "Mute", which unmuting restores.</summary>
        Dictionary<string, string> m_level = new Dictionary<string, string> { { "volume", "-40.0" }, { "zone2_volume", "-50.0" } };
        Dictionary<string, double> m_frequency = new Dictionary<string, double> { { "FM", 98.5 }, { "AM", 1010 } };
        double m_trimStep;
        int m_source;
        int m_zone2Source;

        /// <summary>Control version 1.0 steps trims by 1 dB, 2.0 by 0.5 dB (its sliders send twice the level).</summary>
        public DeviceState(string controlVersion)
        {
            m_trimStep = controlVersion == "1.0" ? 1.0 : 0.5;
            foreach (string code in s_codes)
                Put(code, "0.0");
            string[] names = { "Blu-ray", "Cable", "Game", "Media", "CD", "TV", "Phono", "Aux" };
            for (int i = 0; i < names.Length; i++)
                Put("input_" + (i + 1), names[i], i < 7);
            string[] values = { "power", "On", "zone2_power", "Off", "dim", "Bright", "loudness", "Off", "speaker_preset", "Preset 1",
                "volume", "-40.0", "zone2_volume", "-50.0", "zone2_input", "Tuner", "selected_movie_music", "Movie", "selected_mode", "Auto" };
            for (int i = 0; i < values.Length; i += 2)
                Put(values[i], values[i + 1]);
            Put("mode_movie", "Movie");
            Put("mode_music", "Music");
            Select(1);
            Tune("FM", 98.5);
            m_changed.Clear();
        }

        public string Get(string code)
        {
            string value;
            return m_values.TryGetValue(code, out value) ? value : null;
        }

        public bool Visible(string code)
        {
            return m_values.ContainsKey(code) && !m_hidden.Contains(code);
        }

        /// <summary>
        /// Takes the codes to notify since the last call: the changed ones; all when zone 1 power
        /// changed (the app blanks or refills fields and availability only as values arrive);
        /// zone 2's when its power changed; the tuner's when a zone's power or source changed.
        /// </summary>
        public List<string> TakeChanged()
        {
            bool all = m_changed.Contains("power"), zone2 = m_changed.Contains("zone2_power");
            bool tuner = zone2 || m_changed.Contains("source") || m_changed.Contains("zone2_input");
            List<string> codes = m_order.FindAll(c => all || m_changed.Contains(c) || (zone2 && c.StartsWith("zone2_")) || (tuner && c.StartsWith("tuner_")));
            m_changed.Clear();
            return codes;
        }

        /// <summary>
        /// A change made on the processor itself. A source named like an input selects it with its
        /// audio and video; renaming the current input renames the source.
        /// </summary>
        public void Change(string code, string value, bool visible)
        {
            Put(code, value, visible);
            int index = Index(value);
            if ((code == "source" || code == "source_tuner") && index >= 0)
                Select(index);
            else if (code == "zone2_input" && index >= 0)
                m_zone2Source = index;
            else
            {
                if (code == "input_" + m_source)
                    Select(m_source);
                if (code == "input_" + m_zone2Source)
                    Put("zone2_input", value);
            }
        }

        /// <summary>
        /// Applies a command ("1"/"-1" for steps, dB for set commands). The tuner always answers,
        /// zone 2 needs zone 2 on, the rest zone 1 on; menu, cursor and info change nothing.
        /// </summary>
        public void Apply(string command, string value)
        {
            double number = Number(value);
            int dir = number < 0 ? -1 : 1;
            string band = Get("tuner_band");
            switch (command)
            {
                case "power_on": Put("power", "On"); return;
                case "power_off": case "standby": Put("power", "Off"); return;
                case "zone2_power": Put("zone2_power", Get("zone2_power") == "On" ? "Off" : "On"); return;
                case "zone2_power_on": Put("zone2_power", "On"); return;
                case "zone2_power_off": Put("zone2_power", "Off"); return;
                case "zone1_band": case "zone2_band": band = band == "FM" ? "AM" : "FM"; Tune(band, m_frequency[band]); return;
                case "band_am": Tune("AM", m_frequency["AM"]); return;
                case "band_fm": Tune("FM", m_frequency["FM"]); return;
                case "frequency": Tune(band, m_frequency[band] + dir * (band == "FM" ? 0.1 : 10)); return;
                case "seek": case "channel": Seek(dir); return;
            }
            if (command.StartsWith("zone2_"))
            {
                if (Get("zone2_power") == "On")
                    Zone(command.Substring(6), "zone2_", dir, number);
            }
            else if (Get("power") == "On")
                Zone(command, string.Empty, dir, number);
        }

        /// <summary>A zone's commands, without "zone2_"; zone 2 has only volume and input.</summary>
        void Zone(string command, string zone, int dir, double number)
        {
            string volume = zone + "volume";
            switch (command)
            {
                case "volume": Level(volume, Number(m_level[volume]) + number); return;
                case "set_volume": Level(volume, number); return;
                case "mute": Put(volume, Get(volume) == "Mute" ? m_level[volume] : "Mute"); return;
                case "mute_on": Put(volume, "Mute"); return;
                case "mute_off": Put(volume, m_level[volume]); return;
                case "input":
                    if (zone == string.Empty)
                        Select(Step(Sources(), m_source, dir));
                    else
                        Put("zone2_input", SourceName(m_zone2Source = Step(Sources(), m_zone2Source, dir)));
                    return;
            }
            if (zone != string.Empty)
                return;
            int mode = Array.IndexOf(s_modeCommands, command), input;
            if (mode >= 0 && Visible(s_modeCodes[mode]))
                Mode(mode);
            else if (command.StartsWith("source_") && int.TryParse(command.Substring(7), out input) && Visible("input_" + input))
                Select(input);
            else if (command.EndsWith("_trim_set"))
                Trim(command.Substring(0, command.Length - 9), m_trimStep == 1.0 ? number : number / 2);
            switch (command)
            {
                case "source_tuner": Select(0); break;
                case "input_up": Select(Step(Sources(), m_source, 1)); break;
                case "input_down": Select(Step(Sources(), m_source, -1)); break;
                case "dim": Cycle("dim", "Bright", "Dim", "Dark", "Off"); break;
                case "loudness": Cycle("loudness", "Off", "On"); break;
                case "speaker_preset": Cycle("speaker_preset", "Preset 1", "Preset 2", "Dirac"); break;
                case "preset1": Put("speaker_preset", "Preset 1"); break;
                case "preset2": Put("speaker_preset", "Preset 2"); break;
                case "dirac": Put("speaker_preset", "Dirac"); break;
                case "mode": case "mode_up": case "mode_down":
                    dir = command == "mode_down" ? -1 : command == "mode_up" ? 1 : dir;
                    Mode(Step(Available(), Array.IndexOf(s_modes, Get("selected_mode")), dir));
                    break;
                case "movie": Put("selected_movie_music", "Movie"); break;
                case "music": Put("selected_movie_music", "Music"); break;
                case "center": case "subwoofer": case "surround": case "back":
                    Trim(command, Number(Get(command)) + number * m_trimStep);
                    break;
            }
        }

        void Put(string code, string value, bool visible)
        {
            Put(code, value);
            if (visible ? m_hidden.Remove(code) : m_hidden.Add(code))
                m_changed.Add(code);
        }

        void Put(string code, string value)
        {
            if (!m_values.ContainsKey(code))
                m_order.Add(code);
            if (Get(code) != (value ?? string.Empty))
                m_changed.Add(code);
            m_values[code] = value ?? string.Empty;
            if (m_level.ContainsKey(code) && !double.IsNaN(Number(value)))
                m_level[code] = value;
        }

        void Cycle(string code, params string[] values)
        {
            Put(code, values[(Array.IndexOf(values, Get(code)) + 1) % values.Length]);
        }

        /// <summary>A volume in dB, -96 to 11 by 0.5; setting one unmutes it.</summary>
        void Level(string code, double level)
        {
            if (!double.IsNaN(level))
                Put(code, Format(Math.Round(Math.Max(-96, Math.Min(11, level)) * 2) / 2));
        }

        /// <summary>A trim, -12 to 12 dB by the trim step; an absent channel ("None") stays so.</summary>
        void Trim(string code, double level)
        {
            if (Get(code) != "None" && !double.IsNaN(level))
                Put(code, Format(Math.Round(Math.Max(-12, Math.Min(12, level)) / m_trimStep) * m_trimStep));
        }

        /// <summary>The sources to choose from: the tuner, then each available input.</summary>
        List<int> Sources()
        {
            List<int> sources = new List<int> { 0 };
            for (int i = 1; i <= 8; i++)
                if (Visible("input_" + i))
                    sources.Add(i);
            return sources;
        }

        string SourceName(int index)
        {
            return index == 0 ? "Tuner" : Get("input_" + index);
        }

        int Index(string name)
        {
            foreach (int i in Sources())
                if (SourceName(i) == name)
                    return i;
            return -1;
        }

        static int Step(List<int> list, int current, int dir)
        {
            return list[((Math.Max(0, list.IndexOf(current)) + dir) % list.Count + list.Count) % list.Count];
        }

        /// <summary>Zone 1's source, with the audio and video that come with it and the modes they allow.</summary>
        void Select(int index)
        {
            m_source = index;
            Put("source_tuner", SourceName(index));
            Put("source", SourceName(index));
            for (int i = 0; i < 5; i++)
                Put(s_sourceCodes[i], s_sources[index, i]);
            Put("video_input", s_sources[index, 3] == "None" ? "None" : s_sources[index, 0]);
            // No Dolby for a DTS stream nor dts for a Dolby one; a mode that goes falls back to Auto.
            string stream = s_sources[index, 1];
            for (int i = 0; i < s_modes.Length; i++)
                Put(s_modeCodes[i], s_modes[i], !(s_modes[i] == "Dolby" && stream.StartsWith("DTS")) && !(s_modes[i] == "dts" && stream.StartsWith("Dolby")));
            int mode = Array.IndexOf(s_modes, Get("selected_mode"));
            Mode(mode >= 0 && Visible(s_modeCodes[mode]) ? mode : 0);
        }

        List<int> Available()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < s_modes.Length; i++)
                if (Visible(s_modeCodes[i]))
                    list.Add(i);
            return list;
        }

        void Mode(int index)
        {
            Put("mode", s_modes[index]);
            Put("selected_mode", s_modes[index]);
        }

        /// <summary>Tunes, wrapping round the band: FM 87.5-108.0 MHz by 0.1, AM 530-1710 kHz by 10.</summary>
        void Tune(string band, double frequency)
        {
            bool fm = band == "FM";
            double low = fm ? 87.5 : 530, high = fm ? 108.0 : 1710, step = fm ? 0.1 : 10;
            frequency = frequency > high + step / 2 ? low : frequency < low - step / 2 ? high : Math.Round(frequency / step) * step;
            m_frequency[band] = frequency;
            int station = -1;
            for (int i = 0; i < s_stations.GetLength(0); i++)
                if (s_stations[i, 0] == band && Math.Abs(Number(s_stations[i, 1]) - frequency) < step / 2)
                    station = i;
            Put("tuner_band", band);
            Put("tuner_channel", frequency.ToString(fm ? "0.0" : "0", CultureInfo.InvariantCulture) + (fm ? " MHz" : " kHz"));
            Put("tuner_signal", station < 0 ? "No Signal" : fm ? "Stereo" : "Mono");
            Put("tuner_program", station < 0 ? string.Empty : s_stations[station, 2]);
            Put("tuner_RDS", station < 0 ? string.Empty : s_stations[station, 3]);
        }

        /// <summary>Tunes the band's next station (preset) up or down, wrapping round.</summary>
        void Seek(int dir)
        {
            string band = Get("tuner_band");
            List<double> stations = new List<double>();
            for (int i = 0; i < s_stations.GetLength(0); i++)
                if (s_stations[i, 0] == band)
                    stations.Add(Number(s_stations[i, 1]));
            double now = m_frequency[band];
            int next = dir > 0 ? stations.FindIndex(f => f - now > 0.05) : stations.FindLastIndex(f => now - f > 0.05);
            Tune(band, stations[next >= 0 ? next : dir > 0 ? 0 : stations.Count - 1]);
        }

        /// <summary>Reads "-40.0", "+1", "-42,5" or "- 3.5"; NaN for anything else.</summary>
        static double Number(string text)
        {
            double number;
            if (text != null && double.TryParse(text.Replace(" ", string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            return double.NaN;
        }

        static string Format(double level)
        {
            return (Math.Abs(level) < 0.001 ? 0.0 : level).ToString("0.0", CultureInfo.InvariantCulture);
        }
    }
}
