using System;
using System.Net;
using System.Net.Sockets;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    public static class IPEndPointExtensions
    {
        /// <summary>
        /// Reads an endpoint from the bytes of a native socket address (sockaddr_in or
        /// sockaddr_in6): the family first, then the port in network byte order, then the
        /// address. Bytes of another family give null.
        /// </summary>
        public static IPEndPoint CreateFromBytes([NotNull] byte[] socketAddress)
        {
            Check.NotNull(socketAddress, nameof(socketAddress));

            var family = (AddressFamily)BitConverter.ToUInt16(socketAddress, 0);
            var port = (socketAddress[2] << 8) | socketAddress[3];
            switch (family)
            {
                case AddressFamily.InterNetwork:
                    return new IPEndPoint(new IPAddress(new[] { socketAddress[4], socketAddress[5], socketAddress[6], socketAddress[7] }), port);
                case AddressFamily.InterNetworkV6:
                    var address = new byte[16];
                    Buffer.BlockCopy(socketAddress, 8, address, 0, 16);
                    return new IPEndPoint(new IPAddress(address, BitConverter.ToUInt32(socketAddress, 24)), port);
                default:
                    return null;
            }
        }
    }
}
