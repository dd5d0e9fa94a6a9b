// Stand-in for the game's servers, as one console program: see GameServer and HttpService.
// Options: --data FILE (default data/server.json), --http PORT (8080), --login PORT (9000), --game PORT (9001).
using System;
using System.Threading;

namespace StubServer
{
    public static class Program
    {
        static void Main(string[] args)
        {
            string data = Option(args, "--data", "data/server.json");
            GameServer server = new GameServer(data);
            server.Start(int.Parse(Option(args, "--http", "8080")), int.Parse(Option(args, "--login", "9000")), int.Parse(Option(args, "--game", "9001")));
            Console.WriteLine("data " + System.IO.Path.GetFullPath(data) + "; HTTP (the game's http_proxy) http://127.0.0.1:" + server.HttpPort
                + "; login node 127.0.0.1:" + server.LoginPort + "; game node 127.0.0.1:" + server.GamePort);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Option(string[] args, string name, string fallback)
        {
            int i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
    }
}
