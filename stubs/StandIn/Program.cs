// Stand-in game servers: a plain replacement for the game's servers, for trying the library on
// one machine. It listens on 127.0.0.1 only and answers from the data files in its data folder.
//
//   dotnet run --project stubs/StandIn -- [--data DIR] [--NAME PORT ...]
//
// Ports come from the command line, else from DIR/settings.json ({"base": 0, ...}); 0 picks a free
// port. It prints each server's name and port, then serves until it is stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataDirectory = Path.Combine(AppContext.BaseDirectory, "data");
            var ports = new Dictionary<string, int>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                {
                    dataDirectory = args[i + 1];
                }
            }
            string settings = Path.Combine(dataDirectory, "settings.json");
            if (File.Exists(settings))
            {
                ports = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(settings));
            }
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] != "--data")
                {
                    ports[args[i].TrimStart('-')] = int.Parse(args[i + 1]);
                }
            }

            var host = new Host(dataDirectory);
            host.Start(ports);
            foreach (Server server in host.servers)
            {
                Console.WriteLine("{0} 127.0.0.1:{1}", server.name, server.port);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
