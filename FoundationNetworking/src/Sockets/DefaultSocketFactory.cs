/*
 * Creates IPv4 TCP stream sockets, and disposes a given socket after checking it is not null.
 */
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Networking;

namespace Foundation.Networking.Sockets
{
    public sealed class DefaultSocketFactory : ISocketFactory
    {
        public Socket CreateSocket()
        {
            return new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public void DestroySocket(Socket socket)
        {
            Check.NotNull(socket, "socket");
            socket.Dispose();
        }
    }
}
