/*
 * Publishes the experiment toggles as one compact global property, ucr_experiments, rebuilt from
 * each configuration the discoverer emits. Nothing is subscribed until Initialize runs, and
 * Dispose ends the subscription. Each toggle whose value reads as a boolean becomes its name
 * followed by 1 or 0, and these are joined with no separator. Other toggles are left out.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Tracking.Distribution.Events;

using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;
using System.Collections.Generic;

using ExperimentsToggles = App.Common.Sdk.ServiceDiscovery.Experiments.ExperimentsToggles;

#nullable enable
namespace App.Common.Sdk.Tracking
{
internal sealed class UcrExperimentsGlobalPropertyAppender : IContainerScopeService, IDisposable
{
    private readonly IServiceConfigurationDiscoverer<ExperimentsToggles> _configurationDiscoverer;
    private readonly IGlobalPropertyAppender _globalPropertyAppender;
    private readonly DisposableBag _subscriptions;

    public UcrExperimentsGlobalPropertyAppender(
        [NotNull] IGlobalPropertyAppender globalPropertyAppender,
        [NotNull] IServiceConfigurationDiscoverer<ExperimentsToggles> configurationDiscoverer)
    {
        globalPropertyAppender.CheckNotNull(nameof(globalPropertyAppender));
        configurationDiscoverer.CheckNotNull(nameof(configurationDiscoverer));

        _globalPropertyAppender = globalPropertyAppender;
        _configurationDiscoverer = configurationDiscoverer;
        _subscriptions = new(subscriptionsCapacity: 1);
    }

    public void Initialize()
    {
        _subscriptions.Add(_configurationDiscoverer.GetObservable().Subscribe(e =>
        {
            // With toggles a=true, b="False" and c=5 this yields a1b0; c is skipped because "5"
            // does not parse as a bool.
            var ucrExperiments = string.Join("", GetAllUcrExperiments(e));
            _globalPropertyAppender.AddGlobalProperty("ucr_experiments", ucrExperiments);
        }));
    }

    public void Dispose()
    {
        _subscriptions.Dispose();
    }

    private static IEnumerable<string> GetAllUcrExperiments(ExperimentsToggles experiments)
    {
        foreach ((string name, object enabled) in experiments)
        {
            // Parsing the ToString form accepts both real bools and strings such as True or false,
            // ignoring case.
            if (bool.TryParse(enabled.ToString(), out bool isEnabled))
            {
                yield return $"{name}{(isEnabled ? "1" : "0")}";
            }
        }
    }
}
}
