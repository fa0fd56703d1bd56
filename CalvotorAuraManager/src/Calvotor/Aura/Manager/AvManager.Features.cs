using System;
using System.Threading.Tasks;
using Foundation.Common.Threading;
using Foundation.Sdk.Features;
using Microsoft.Extensions.Logging;
using Suite.Common.Av.Configuration;

namespace Calvotor.Aura.Manager;

internal partial class AvManager
{
    /// <summary>
    /// The on-access protection follows the AV feature: switched on, initialization runs again and
    /// starts it; switched off, it is stopped while the engine keeps running.
    /// </summary>
    private void HandleFeatureManagerOnFeatureChanged(object? sender, FeatureChangedEventArgs e)
    {
        if (!e.FeatureKey.Equals(AvFeatureKeys.Av))
        {
            return;
        }

        _logger.LogTrace("AV feature changed: {IsFeatureEnabled}", e.IsFeatureEnabled);
        if (e.IsFeatureEnabled)
        {
            _taskQueue
                .WithOperationName($"{nameof(AvManager)}::{nameof(HandleFeatureManagerOnFeatureChanged)}: {e.IsFeatureEnabled}")
                .Enqueue(InitializeInternalAsync);
        }
        else
        {
            _taskQueue
                .WithOperationName($"{nameof(AvManager)}::{nameof(HandleFeatureManagerOnFeatureChanged)}: {e.IsFeatureEnabled}")
                .Enqueue(_ =>
                {
                    UninitializeAv();
                    return Task.CompletedTask;
                });
        }
    }
}
