// Stand-in for Android's host part: starts the app on a phone display (or a tablet display with
// --tablet) and takes typed lines from standard input until "quit" or the end of input.
namespace Launcher
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using Android.OS;

    public static class Program
    {
        public static int Main(string[] args)
        {
            Host host = new Host(Array.IndexOf(args, "--tablet") >= 0);
            Console.WriteLine(host.Screen());
            Console.WriteLine(Host.Usage);
            BlockingCollection<string> typed = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string read;
                while ((read = Console.ReadLine()) != null)
                {
                    typed.Add(read);
                }
                typed.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            // The UI loop: a typed line runs once the one before it has finished.
            string line;
            while (!typed.IsCompleted)
            {
                if (typed.TryTake(out line))
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                    Console.Write(host.Run(line));
                }
                else
                {
                    Looper.RunPending(50);
                }
            }
            host.Dispose();
            return 0;
        }
    }
}
