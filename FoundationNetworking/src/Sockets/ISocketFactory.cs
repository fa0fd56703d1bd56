using System.Net.Sockets;

namespace Foundation.Networking.Sockets
{
    /// <summary>
    /// Creates the sockets a component connects through, and takes them back when it is done.
    /// </summary>
    public interface ISocketFactory
    {
        Socket CreateSocket();

        void DestroySocket(Socket socket);
    }
}
