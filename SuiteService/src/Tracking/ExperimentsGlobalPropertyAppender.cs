/*
 * Publishes the enabled suite features as a global tracking property and refreshes it whenever the
 * feature configuration changes. Initialize subscribes to the discoverer's observable. Each
 * configuration it emits is filtered to enabled entries, mapped from key to GroupId, and handed to
 * the global property appender. Updates flow only after Initialize has run, and Dispose ends the
 * subscription through the disposable bag.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Tracking.Distribution.Events;
using Suite.Service.ServiceDiscovery.SuiteFeatures;

namespace Suite.Service.Tracking
{
    internal sealed class ExperimentsGlobalPropertyAppender : IContainerScopeService, IDisposable
    {
        #region Construction and Disposal

        public ExperimentsGlobalPropertyAppender(IServiceConfigurationDiscoverer<SuiteFeaturesConfig> configurationDiscoverer,
                                                 IGlobalPropertyAppender globalPropertyAppender)
        {
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            Check.NotNull(globalPropertyAppender, nameof(globalPropertyAppender));

            _configurationDiscoverer = configurationDiscoverer;
            _globalPropertyAppender = globalPropertyAppender;
            // Sized for the single subscription that Initialize adds.
            _disposables = new DisposableBag(1);
        }

        #endregion

        #region Interface Impl: IContainerScopeService

        public void Initialize()
        {
            // Each call adds another subscription to the bag, so calling this twice would handle
            // every change twice until disposal.
            _disposables.Add(_configurationDiscoverer.GetObservable().Subscribe(OnConfigurationChanged));
        }

        #endregion

        #region Interface Impl: IDisposable

        public void Dispose()
        {
            _disposables.Dispose();
        }

        #endregion

        #region Function Declarations
    
        private void OnConfigurationChanged(SuiteFeaturesConfig e)
        {
            // Entries A (enabled, GroupId 3) and B (disabled) yield {A: 3}, with GroupId boxed as
            // object to fit the property value type.
            var experiments = e.Where(x => x.Value.Enabled)
                               .ToDictionary(x => x.Key, x => x.Value.GroupId as object);

            // The same property name is used on every change, so each emission carries the full
            // current set, and an all-disabled configuration sends an empty dictionary.
            _globalPropertyAppender.AddGlobalProperty("ExperimentGroups", experiments);
        }

        #endregion

        #region Instance Data
        
        private readonly IServiceConfigurationDiscoverer<SuiteFeaturesConfig> _configurationDiscoverer;
        private readonly IGlobalPropertyAppender _globalPropertyAppender;
        private readonly DisposableBag _disposables;

        #endregion
    }
}
