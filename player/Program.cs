// The player's start: boots the Initialize scene, then runs typed commands from standard input.
using System;

namespace Player
{
    public static class Program
    {
        // Usage: Player [--prefs FILE] [--version X] [--proxy URL]   (no --proxy: the http_proxy variable)
        public static int Main(string[] args)
        {
            string prefs = null;
            string version = "1.0.0";
            string proxy = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--prefs":
                        prefs = args[i + 1];
                        break;
                    case "--version":
                        version = args[i + 1];
                        break;
                    case "--proxy":
                        proxy = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("unknown option: " + args[i]);
                        return 2;
                }
            }

            var host = new Host(prefs, version, proxy);
            // Unity seeds its Random differently at each start.
            UnityEngine.Random.InitState(Environment.TickCount);
            host.Load("Initialize");
            host.Wait(0.5f);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                var output = host.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            return 0;
        }
    }
}
