/*
 * Pairs an identifier with a collection of quarantined items, which defaults to empty rather than
 * null.
 */
namespace Suite.Service.Av
{
    using System;
    using System.Collections.Generic;
    using Suite.Common.Av.Communication;

    public sealed record CurrentScanThreats
    {
        public Guid Id { get; set; }

        public IReadOnlyCollection<IQuarantinedItem> QuarantinedThreats { get; init; } = Array.Empty<IQuarantinedItem>();
    }
}
