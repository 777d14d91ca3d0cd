// A plain stand-in for the game's server: the console program that serves it on a loopback port.
using System;
using System.Threading;

namespace CockpitServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080, tokenSeconds = 3600;
            string dataFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) dataFile = args[++i];
                else if (args[i] == "--token-seconds" && i + 1 < args.Length) tokenSeconds = int.Parse(args[++i]);
                else
                {
                    Console.Error.WriteLine("usage: CockpitServer [--port N] [--data FILE] [--token-seconds N]");
                    return 2;
                }
            }

            var server = new Server(port, dataFile) { TokenLifetimeSeconds = tokenSeconds, Log = Console.WriteLine };
            server.Start();
            Console.WriteLine("CockpitServer listening on " + server.Url);

            // Runs until Ctrl+C or SIGTERM; end of stdin does not stop it (it is often run in the background).
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
