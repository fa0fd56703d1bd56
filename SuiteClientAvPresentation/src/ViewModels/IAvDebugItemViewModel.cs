/*
 * Debug entry for antivirus state: two driver-state strings, a nullable last-update time, and an
 * observable read-only list of engine details that the view can follow as it changes.
 */
using System;
using Foundation.Common.Collections;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvDebugItemViewModel : IDebugItemViewModel
    {
        string OnAccessMiniFilterDriverState { get; }

        string OnAccessSecurityEnhancementDriverState { get; }

        DateTimeOffset? AvUpdatedAt { get; }

        IObservableReadOnlyCollection<EngineInfoDetailsItem> EngineInfoDetails { get; }
    }
}
