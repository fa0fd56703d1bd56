namespace Suite.Client.Av
{
    using System;
    using System.Collections.Generic;
    using Suite.Common.Av.Communication;

    /// <summary>
    /// The threats the service quarantined during one scan, as last reported to the client.
    /// </summary>
    public sealed record CurrentScanThreats
    {
        public Guid Id { get; init; }

        public IReadOnlyCollection<IQuarantinedItem> QuarantinedThreats { get; init; } = Array.Empty<IQuarantinedItem>();
    }
}
