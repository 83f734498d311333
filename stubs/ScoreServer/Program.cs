// Stand-in for the game's PHP score server: the command line that starts it.
namespace ScoreServer
{
    public static class Program
    {
        /// <summary>
        /// ScoreServer [--port N] [--version X.Y.Z] [--data FILE]: defaults 8765, 1.0.0, scores.txt.
        /// Runs until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = 8765;
            string version = "1.0.0";
            string dataFile = "scores.txt";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--version":
                        version = args[i + 1];
                        break;
                    case "--data":
                        dataFile = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("usage: ScoreServer [--port N] [--version X.Y.Z] [--data FILE]");
                        Environment.Exit(2);
                        break;
                }
            }

            var server = Server.Start(port, version, dataFile);
            Console.WriteLine("[ScoreServer] listening on 127.0.0.1:{0}, version {1}, data {2}", server.Port, version, dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
