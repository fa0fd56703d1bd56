/*
 * Converts update wall entries from a service discovery observable into UpdateWall objects with
 * localized content, both on request and whenever the discovered set changes. Initialize
 * subscribes to the discoverer's observable so that each new array is converted and raised through
 * UpdateWallChanged, and Dispose ends that subscription. GetUpdateWallAsync reads a value from the
 * same observable and converts it the same way. The entries of a set are converted concurrently,
 * default entries are dropped, and a failing entry is logged, reported and rethrown, so the whole
 * set fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Common.Reactive;
using Microsoft.Extensions.Logging;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using CdmsUpdateWall = Foundation.Promotions.Configuration.ServiceDiscovery.Update.UpdateWall;

namespace Foundation.Promotions.Configuration
{
    internal sealed class UpdateWallConfiguration : IUpdateWallConfiguration, IInitializable, IDisposable
    {
        private readonly ILogger _logger;

        private readonly IServiceConfigurationDiscoverer<CdmsUpdateWall[]> _updateWallDiscoverer;

        private readonly IPromotionContentConfiguration _promotionContentConfiguration;

        /// <summary>
        /// Holds the subscription made in Initialize so that Dispose can end it.
        /// </summary>
        private readonly DisposableBag _disposables = new DisposableBag(1);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">    Any instance implementing <see cref="ILogger" />.</param>
        /// <param name="updateWallDiscoverer">Any instance implementing <see cref="IServiceConfigurationDiscoverer{T}"/>.</param>
        /// <param name="promotionContentConfiguration">Any instance implementing <see cref="IPromotionContentConfiguration"/>.</param>
        public UpdateWallConfiguration(ILogger<UpdateWallConfiguration> logger,
                                       IServiceConfigurationDiscoverer<CdmsUpdateWall[]> updateWallDiscoverer,
                                       IPromotionContentConfiguration promotionContentConfiguration)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _updateWallDiscoverer = Check.NotNull(updateWallDiscoverer, nameof(updateWallDiscoverer));
            _promotionContentConfiguration = Check.NotNull(promotionContentConfiguration, nameof(promotionContentConfiguration));
        }

        /// <summary>
        /// Occurs when the update wall configuration changes.
        /// </summary>
        public event ValueEventHandler<UpdateWall[]>? UpdateWallChanged;

        public void Dispose()
        {
            _disposables.Dispose();
        }

        public void Initialize()
        {
            // UpdateWallChanged is raised only from this subscription, so without a call to
            // Initialize the event never fires.
            _disposables.Add(_updateWallDiscoverer.GetObservable().Subscribe(OnUpdateWallChanged));
        }

        public async Task<UpdateWall[]> GetUpdateWallAsync()
        {
            // Reads the discoverer's observable directly, so this path does not depend on the
            // subscription made in Initialize.
            var cdmsUpdateWalls = await _updateWallDiscoverer.GetObservable().GetNextAsync().ConfigureAwait(false);

            var updateWalls = await GetUpdateWallAsync(cdmsUpdateWalls).ConfigureAwait(false);
            return updateWalls;
        }

        /// <summary>
        /// Runs as the subscription callback. Because an async void method returns no task that a
        /// caller could observe, the catch keeps a failing set from escaping. No event is raised
        /// for that set.
        /// </summary>
        private async void OnUpdateWallChanged(CdmsUpdateWall[] updateWallValues)
        {
            UpdateWall[] updateWall;
            try
            {
                updateWall = await GetUpdateWallAsync(updateWallValues).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The failing entry was already logged and reported; this set is skipped.
                return;
            }

            UpdateWallChanged.SafeEmit(this, updateWall);
        }

        private async Task<UpdateWall[]> GetUpdateWallAsync(CdmsUpdateWall[] updateWallValues)
        {
            // WhenAll keeps the input order and faults if any conversion throws, so a partial
            // array is never returned. Null results from default entries are removed, so an input
            // of [A, Default, B] yields [A, B].
            return (await Task.WhenAll(updateWallValues.Select(GetUpdateWallAsync)).ConfigureAwait(false))
                              .Where(x => x != null)
                              .Select(x => x)
                              .ToArray();
        }

        private async Task<UpdateWall?> GetUpdateWallAsync(CdmsUpdateWall cdmsUpdateWall)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            // An entry equal to the Default value yields no wall, and the array overload filters
            // out its null result.
            if (cdmsUpdateWall == CdmsUpdateWall.Default)
            {
                return null;
            }

            try
            {
                return new UpdateWall
                {
                    Id = cdmsUpdateWall.Id,
                    Content = await _promotionContentConfiguration.GetLocalizedPromotionContentAsync(cdmsUpdateWall.Content,
                                                                                                     cdmsUpdateWall.Actions,
                                                                                                     cdmsUpdateWall.Notifications)
                                                                                                  .ConfigureAwait(false),
                    IsBlocker = cdmsUpdateWall.IsBlocker,
                    MinWindowsVersion = cdmsUpdateWall.MinWindowsVersion,
                    MaxWindowsVersion = cdmsUpdateWall.MaxWindowsVersion,
                    Architecture = cdmsUpdateWall.Architecture,
                    AbstinenceInterval = cdmsUpdateWall.AbstinenceInterval
                };
            }
            catch (Exception e)
            {
                // Logging and reporting happen here, once per failing entry, and the callback's
                // catch relies on this because it only skips the set.
                _logger.LogError(e, "Failure while enumerating update wall configuration.");
                ExceptionPolicy.ReportException(e);

                // Rethrowing faults the WhenAll above, so the failure reaches both the public
                // method's caller and the change callback.
                throw;
            }
        }
    }
}
