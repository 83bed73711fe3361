// Stands in for the Unity player: `Player --server URL --data DIR [--referrer TYPE]`, then one command a line on standard input.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080/", data = "playerdata", referrer = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--referrer" && i + 1 < args.Length) referrer = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Player [--server URL] [--data DIR] [--referrer TYPE]");
                    return 2;
                }
            }
            bool echo = Console.IsInputRedirected;
            using (var host = PlayerHost.Start(server, data, referrer))
            {
                Console.Write(host.TakeOutput());
                string line;
                while (!host.Stopped && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    if (echo) Console.WriteLine("> " + line.Trim());
                    Console.Write(host.Run(line));
                }
            }
            return 0;
        }
    }
}
