// Stand-in for the platform's backends: runs BackendServer on 127.0.0.1 until standard input closes.
// Usage: PlatformBackendServer --port N [--user EMAIL:PASSWORD]... [--token-lifetime SECONDS] [--vpn-login NAME:PASSWORD]
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PlatformBackendServer
{
    internal static class Program
    {
        private const string Usage = "Usage: PlatformBackendServer --port N [--user EMAIL:PASSWORD]... [--token-lifetime SECONDS] [--vpn-login NAME:PASSWORD]";

        private static int Main(string[] args)
        {
            int? port = null;
            var users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var tokenLifetime = TimeSpan.FromHours(1);
            string? vpnLogin = null;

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
                    case "--token-lifetime" when value != null:
                        tokenLifetime = TimeSpan.FromSeconds(int.Parse(value, CultureInfo.InvariantCulture));
                        i++;
                        break;
                    case "--vpn-login" when value != null && value.Contains(":"):
                        vpnLogin = value;
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            if (port == null)
            {
                Console.Error.WriteLine("The port is missing (--port N).");
                return 2;
            }

            var prefix = new Uri(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port.Value));
            using (var server = new BackendServer(new BackendState(prefix, users, tokenLifetime) { VpnLogin = vpnLogin }))
            {
                server.Start();
                Console.WriteLine("Listening on " + prefix);

                // Runs until the starter closes standard input.
                while (Console.In.ReadLine() != null)
                {
                }
            }

            return 0;
        }
    }
}
