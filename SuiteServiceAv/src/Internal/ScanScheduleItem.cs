/*
 * A serializable record for one scheduled on-demand scan, holding its schedule rule, scan type,
 * paths and reason. Its defaults are a Never rule, no paths and an empty reason, so an item built
 * without initializers never runs. ToString formats only type and rule with invariant culture,
 * leaving out paths and reason.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Foundation.Common;
using Suite.Common.Av;
using Suite.Common.Scheduling;

namespace Suite.Service.Av.Internal;

[Serializable]
internal record ScanScheduleItem
{
    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global", Justification = "DataSerializer")]
    public ScheduleRule Rule { get; init; } = ScheduleRule.Never;

    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global", Justification = "DataSerializer")]
    public OnDemandScanType ScanType { get; init; }

    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global", Justification = "DataSerializer")]
    public string[] ScanPaths { get; init; } = Array.Empty<string>();

    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global", Justification = "DataSerializer")]
    public Reason Reason { get; init; } = Reason.Empty;
    
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Type: {0}; Rule: {1}", ScanType, Rule);
    }
}
