/*
 * Supplies the service's feature toggles to the toggling framework, turning on the update-trace
 * feature under the condition that the experiment named suite-update-trace is enabled.
 */
using System.Collections.Generic;

using Foundation.Sdk.Features.Toggling;
using Foundation.Update.Features;

using App.Common.Sdk.ServiceDiscovery.Experiments.Features;
using Foundation.Sdk.Features.Fluent;
using ConditionFactory = App.Common.Sdk.ServiceDiscovery.Experiments.Features.ConditionFactory;

namespace Suite.Service
{
    internal sealed class FeatureToggleCatalog : IFeatureToggleCatalog
    {
        /// <summary>
        /// An iterator that yields toggles lazily on each enumeration; another toggle needs another
        /// yield return.
        /// </summary>
        public IEnumerable<IFeatureToggle> GetFeatureToggles()
        {
            yield return FeatureToggle
                .Enable(UpdateFeatureKeys.UpdateTrace).When(ConditionFactory.ExperimentIsEnabled("suite-update-trace"));
        }
    }
}
