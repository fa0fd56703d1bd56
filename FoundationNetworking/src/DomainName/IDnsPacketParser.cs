using System;

namespace Foundation.Networking.DomainName
{
    public interface IDnsPacketParser
    {
        /// <summary>
        /// Reads the questions and address answers of a DNS response packet; a packet that is
        /// not a successful response gives <see cref="DnsResponse.Empty"/>, a malformed one throws
        /// <see cref="System.IO.InvalidDataException"/>.
        /// </summary>
        DnsResponse ParseResponse(ReadOnlySpan<byte> data);
    }
}
