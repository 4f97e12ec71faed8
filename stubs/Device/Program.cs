// Stand-in for the home-cinema processor on the network (not the product's code): starts one
// processor per address on this machine and runs until stdin closes or a line "quit".
using System;
using System.Collections.Generic;
using System.Net;

namespace Device
{
    public static class Program
    {
        /// <summary>
        /// --set CODE=VALUE and --hide CODE change a code before the start (--set back=None for an
        /// absent channel, --hide input_3 for an unavailable input); lines "set CODE VALUE" and
        /// "hide CODE" on stdin change it while running.
        /// </summary>
        public static int Main(string[] args)
        {
            List<IPAddress> addresses = new List<IPAddress>();
            List<string> changes = new List<string>();
            Dictionary<string, string> o = new Dictionary<string, string> { { "--name", "Theater" }, { "--model", "Model-1" },
                { "--version", "2.0" }, { "--control-port", "7002" }, { "--notify-port", "7003" }, { "--info-port", "7004" } };
            List<Processor> processors = new List<Processor>();
            try
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : null;
                    if (args[i] == "--address" && value != null)
                        addresses.Add(IPAddress.Parse(value));
                    else if ((args[i] == "--set" || args[i] == "--hide") && value != null)
                        changes.Add(args[i].Substring(2) + " " + (value.Contains("=") ? value.Remove(value.IndexOf('='), 1).Insert(value.IndexOf('='), " ") : value));
                    else if (o.ContainsKey(args[i]) && value != null)
                        o[args[i]] = value;
                    else
                        throw new ArgumentException("usage: Device [--address A]... [--name N] [--model M] [--version 1.0|2.0] [--control-port P] [--notify-port P] [--info-port P] [--set CODE=VALUE]... [--hide CODE]...");
                }
                if (addresses.Count == 0)
                    addresses.Add(IPAddress.Parse("127.0.0.2"));
                foreach (IPAddress address in addresses)
                {
                    Processor processor = new Processor(address, o["--name"], o["--model"], o["--version"], int.Parse(o["--control-port"]), int.Parse(o["--notify-port"]), int.Parse(o["--info-port"]));
                    changes.ForEach(change => Change(processor, change));
                    processor.Start();
                    processors.Add(processor);
                    Console.WriteLine("{0}: {1} \"{2}\" control {3}, ports control {4} notify {5} info {6}, ping on UDP 7000", address,
                        o["--model"], o["--name"], o["--version"], o["--control-port"], o["--notify-port"], o["--info-port"]);
                }
                Console.WriteLine("ready");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                    processors.ForEach(processor => Change(processor, line.Trim()));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return e is ArgumentException ? 2 : 1;
            }
            finally
            {
                processors.ForEach(processor => processor.Stop());
            }
        }

        static void Change(Processor processor, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            if (words[0] == "set" && words.Length > 1)
                processor.Set(words[1], words.Length > 2 ? words[2] : string.Empty);
            else if (words[0] == "hide" && words.Length > 1)
                processor.Set(words[1], processor.Get(words[1]), false);
            else if (line.Length > 0)
                Console.WriteLine("stdin lines: set CODE VALUE | hide CODE | quit");
        }
    }
}
