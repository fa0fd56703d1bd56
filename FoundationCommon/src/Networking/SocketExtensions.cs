using System.Net.Sockets;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// Task-based forms of the socket operations .NET Framework only offers as Begin/End pairs.
    /// </summary>
    public static class SocketExtensions
    {
        /// <summary>
        /// Sends count bytes of the buffer from offset; completes with the number of bytes sent.
        /// </summary>
        public static Task<int> SendAsync([NotNull] this Socket socket, byte[] buffer, int offset, int count)
        {
            Check.NotNull(socket, nameof(socket));
            return Task<int>.Factory.FromAsync(
                (callback, state) => socket.BeginSend(buffer, offset, count, SocketFlags.None, callback, state),
                socket.EndSend,
                null);
        }

        /// <summary>
        /// Closes the connection; reuseSocket tells whether the socket may connect again.
        /// </summary>
        public static Task DisconnectAsync([NotNull] this Socket socket, bool reuseSocket)
        {
            Check.NotNull(socket, nameof(socket));
            return Task.Factory.FromAsync(
                (callback, state) => socket.BeginDisconnect(reuseSocket, callback, state),
                socket.EndDisconnect,
                null);
        }
    }
}
