using System;
using System.Collections.Concurrent;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Diagnostics;
using Calvotor.Abstractions.Drivers.Container;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.Exceptions;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.QuarantineBackup;
using Foundation.Bcl;
using Foundation.Bcl.Contracts;
using Foundation.Bcl.Contracts.DataItems;
using Foundation.Bcl.IO;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Concurrency;
using Foundation.Common.DateTime;
using Foundation.Common.Diagnostics.Tracing;
using Foundation.Common.Diagnostics.Tracing.Extensions;
using Foundation.Common.Operation;
using Foundation.Logging.LoggerFactory;
using Microsoft.Extensions.Logging.Abstractions;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Package.OnDemandScan;
using Suite.Common.Av.Remediation;
using Suite.Common.Av.Settings;
using Suite.Common.Av.Statistics;
using Suite.Common.Av.Time;
using Suite.Common.Av.Web;
using Suite.Common.Av.Web.ScanTargetParser.Interfaces;
using Suite.Common.ServicesProxy;


namespace Suite.Client.Av
{
    /// <summary>
    /// Publishes the current scan summary and its threats as separate properties, each with its own
    /// change event, so subscribers can listen only to the part they show.
    /// </summary>
    public interface ICurrentScanInfoService
    {
        /// <summary>
        /// Raised when CurrentScanInfo changes; handlers should read the property again rather than
        /// expect data in the arguments.
        /// </summary>
        event EventHandler CurrentScanInfoChanged;

        /// <summary>
        /// Raised separately for threat changes so threat lists can refresh without reacting to
        /// every progress tick.
        /// </summary>
        event EventHandler CurrentScanThreatsChanged;

        CurrentScanInfo CurrentScanInfo { get; }

        CurrentScanThreats CurrentScanThreats { get; }
    }

}
