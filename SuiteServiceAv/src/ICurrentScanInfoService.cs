using System;

namespace Suite.Service.Av;

/// <summary>
/// The progress and the threats of the running on-demand scan.
/// </summary>
public interface ICurrentScanInfoService
{
    event EventHandler CurrentScanInfoChanged;

    event EventHandler CurrentScanThreatsChanged;

    CurrentScanInfo CurrentScanInfo { get; }

    CurrentScanThreats CurrentScanThreats { get; }
}
