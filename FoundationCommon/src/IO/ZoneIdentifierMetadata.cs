namespace Foundation.Common.IO
{
    /// <summary>
    /// The contents of a downloaded file's Zone.Identifier stream.
    /// </summary>
    public sealed class ZoneIdentifierMetadata
    {
        public ZoneIdentifierMetadata(int? zoneId, string? referrer, string? host)
        {
            ZoneId = zoneId;
            Referrer = referrer;
            Host = host;
        }

        /// <summary>
        /// The security zone (3: Internet).
        /// </summary>
        public int? ZoneId { get; }

        public string? Referrer { get; }

        /// <summary>
        /// The address the file itself came from.
        /// </summary>
        public string? Host { get; }
    }
}
