/*
 * Exposes the current scan's info and threats as two properties next to two plain EventHandler
 * events named for changes to each, so consumers subscribe and then read the matching property.
 */
using System;
using System.Collections.Concurrent;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Bcl;
using Foundation.Common;
using Foundation.Common.Collections;
using Microsoft.Extensions.Logging.Abstractions;
using Suite.Common.Av;
using Suite.Common.Av.Communication;


namespace Suite.Client.Av
{
    public interface ICurrentScanInfoService
    {
        event EventHandler CurrentScanInfoChanged;

        event EventHandler CurrentScanThreatsChanged;

        CurrentScanInfo CurrentScanInfo { get; }

        CurrentScanThreats CurrentScanThreats { get; }
    }

}
