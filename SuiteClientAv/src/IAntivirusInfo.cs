/*
 * Exposes read-only antivirus status: the states of two on-access drivers, an up-to-date flag with
 * an optional last-update time, and an observable list of engine detail items.
 */
using System;
using Foundation.Common;
using Foundation.Common.Collections;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Communication;
using EngineInfoDetailsItem = Suite.Common.Communication.EngineInfoDetailsItem;

namespace Suite.Client.Av
{
    public interface IAntivirusInfo
    {
        AvDriverState OnAccessMiniFilterDriverState { get; }

        AvDriverState OnAccessSecurityEnhancementDriverState { get; }

        bool IsUpToDate { get; }

        DateTimeOffset? AvUpdatedAt { get; }

        IObservableReadOnlyCollection<EngineInfoDetailsItem> EngineInfoDetails { get; }
    }
}
