using System.Net;
using System.Net.Sockets;

namespace Program.Tests
{
    internal static class LoopbackPort
    {
        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on at the moment of asking.
        /// </summary>
        public static int Free()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
