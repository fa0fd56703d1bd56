// Stand-in for the VPN user backend: runs BackendServer on 127.0.0.1 until standard input closes.
// Usage: VpnBackendServer --port N [--user NAME:PASSWORD]... [--location CODE]...
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VpnBackendServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int? port = null;
            var users = new Dictionary<string, string>(StringComparer.Ordinal);
            var locations = new List<string>();

            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port" when value != null:
                        port = int.Parse(value, CultureInfo.InvariantCulture);
                        i++;
                        break;
                    case "--user" when value != null && value.Contains(":"):
                        var separator = value.IndexOf(':');
                        users[value.Substring(0, separator)] = value.Substring(separator + 1);
                        i++;
                        break;
                    case "--location" when value != null:
                        locations.Add(value);
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("Usage: VpnBackendServer --port N [--user NAME:PASSWORD]... [--location CODE]...");
                        return 2;
                }
            }

            if (port == null)
            {
                Console.Error.WriteLine("The port is missing (--port N).");
                return 2;
            }

            using (var server = new BackendServer(new BackendState(users, locations)))
            {
                server.Start(port.Value);
                Console.WriteLine("Listening on " + server.Prefix);
                Console.Out.Flush();

                // Runs until whoever started it closes its standard input.
                while (Console.In.ReadLine() != null)
                {
                }
            }

            return 0;
        }
    }
}
