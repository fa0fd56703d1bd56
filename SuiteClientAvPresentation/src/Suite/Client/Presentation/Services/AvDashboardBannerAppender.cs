/*
 * Keeps a dashboard banner registered while an on-demand antivirus scan is scanning or paused, and
 * withdraws it otherwise. Initialize subscribes to scan-state changes and applies the current
 * state at once. Each change either leases or releases a single registration of the banner factory
 * in the dashboard plugin register. Dispose ends the subscription and then releases any lease
 * still held.
 */
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels;
using System;
using Foundation.Annotations;

namespace Suite.Client.Presentation.Services
{
    internal sealed class AvDashboardBannerAppender : IContainerScopeService
    {
        private readonly IAntivirusStatusInfo antivirusStatusInfo;
        private readonly IPluginRegister<IFactory<IDashboardBannerViewModel>> dashboardBannerPlugin;
        private readonly IFactory<IAvDashboardBannerViewModel> dashboardBannerFactory;
        private readonly DisposableBag disposables;
        private readonly object sync;
        /// <summary>
        /// Non-null exactly while the banner factory is registered; always read and written under
        /// sync.
        /// </summary>
        private IDisposable? dashboardBannerLease;

        public AvDashboardBannerAppender(
            IAntivirusStatusInfo antivirusStatusInfo,
            IPluginRegister<IFactory<IDashboardBannerViewModel>> dashboardBannerPlugin,
            IFactory<IAvDashboardBannerViewModel> dashboardBannerFactory)
        {
            Check.NotNull(antivirusStatusInfo);
            Check.NotNull(dashboardBannerPlugin);
            Check.NotNull(dashboardBannerFactory);

            disposables = new DisposableBag(1);
            sync = new object();

            this.antivirusStatusInfo = antivirusStatusInfo;
            this.dashboardBannerPlugin = dashboardBannerPlugin;
            this.dashboardBannerFactory = dashboardBannerFactory;
        }

        public void Dispose()
        {
            disposables.Dispose();
            // The subscription is ended first, so no later state change can lease the banner again
            // after this release.
            ReleaseDashboardBanner();
        }

        public void Initialize()
        {
            // The subscription is kept in the bag so that Dispose ends it.
            disposables.Add(antivirusStatusInfo.Bind(static info => info.ScanState, ScanStateChanged));

            // Applies the state already present at startup, so a scan running before Initialize
            // still shows the banner.
            ScanStateChanged();
        }

        private void ScanStateChanged()
        {
            switch (antivirusStatusInfo.ScanState)
            {
                // Moving from Scanning to Paused, or back, keeps the existing lease, because
                // LeaseDashboardBanner registers only when no lease is held.
                case AvOnDemandScanState.Scanning:
                case AvOnDemandScanState.Paused:
                    LeaseDashboardBanner();
                    break;

                // Every other state releases the banner; releasing when no lease is held does
                // nothing.
                default:
                    ReleaseDashboardBanner();
                    break;
            }
        }

        private void ReleaseDashboardBanner()
        {
            lock (sync)
            {
                // Clearing the field after disposing lets a later lease register again and stops
                // repeated releases from disposing the same lease twice.
                if (dashboardBannerLease != null)
                {
                    dashboardBannerLease.Dispose();
                    dashboardBannerLease = null;
                }
            }
        }

        private void LeaseDashboardBanner()
        {
            lock (sync)
            {
                // The lock makes the null check and the registration one step, so concurrent
                // callers register the factory at most once.
                dashboardBannerLease ??= dashboardBannerPlugin.Register(dashboardBannerFactory);
            }
        }
    }
}
