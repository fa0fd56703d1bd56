/*
 * Defines the composition setup of the installer application. RootComponents registers shared
 * singletons and the services component, HeadlessComponents adds nothing, and
 * InteractiveComponents adds the view models, views, interactive services and dialogs. The nested
 * private classes supply the fixed product identity, paths and tracking name that those
 * registrations resolve to. ProductInstance reads the DIST_CHANNEL bootstrapper variable for its
 * Tag, which DistributionChannelInfo then compares.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Common.Security.Instance;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common.ServiceDiscovery;
using Foundation.Installer.Common.Tracking;
using Foundation.ServiceDiscovery;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Suite.Common.ServiceDiscovery;
using Suite.Installer.Bootstrapper.Presentation;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;
using Suite.Installer.Bootstrapper.Presentation.Views;
using Suite.Installer.Bootstrapper.ServiceDiscovery;
using Suite.Installer.Bootstrapper.Services;
using Suite.Identity;

namespace Suite.Installer.Bootstrapper
{
    /// <summary>
    ///     The DaldaTro application which implements the bootstrapper component.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
    internal sealed class SuiteInstallerApplication : InstallerApplication
    {
        protected override IEnumerable<ICompositionComponent> RootComponents
        {
            get
            {
                // One inline component registers all shared services as singletons, so each
                // interface resolves to one instance per container; for example, ProductInstance,
                // and with it DeviceHash, is built once.
                yield return CompositionComponent.Create(
                    registrar =>
                    {
                        registrar.RegisterSingleton<IFileSystem, FileSystem>();
                        registrar.RegisterSingleton<IProductInstance, ProductInstance>();
                        registrar.RegisterSingleton<IPathCatalog, PathCatalog>();
                        registrar.RegisterSingleton<IRebootRequiredService, RebootRequiredService>();
                        registrar.RegisterSingleton<ITrackingApiCallSource, TrackingApiCallSource>();
                        registrar.RegisterSingleton<IServiceDiscoveryProductInfo, ServiceDiscoveryProductInfo>();
                        registrar.RegisterSingleton<IServiceDiscoveryResourcesProvider, ServiceDiscoveryResourceProvider>();
                        registrar.RegisterSingleton<IServiceDiscoveryApiVersionProvider, SuiteServiceDiscoveryApiVersionProvider>();
                        // Registered as its own concrete type; its constructor receives the
                        // IProductInstance registered above.
                        registrar.RegisterSingleton<DistributionChannelInfo>();
                    });

                yield return new Services.ServicesComponent();
            }
        }

        protected override IEnumerable<ICompositionComponent> HeadlessComponents
        {
            // An empty sequence, so headless runs get no components from this override.
            get { yield break; }
        }

        protected override IEnumerable<ICompositionComponent> InteractiveComponents
        {
            get
            {
                yield return new BootstrapperViewModelsComponent();
                yield return new BootstrapperViewsComponent();
                yield return new InteractiveComponent();
                // Dialogs are placed in the ModalOverlay presentation region.
                yield return new SdkDialogsComponent(PresentationRegions.ModalOverlay);
            }
        }

        private sealed class ServiceDiscoveryProductInfo : IServiceDiscoveryProductInfo
        {
            public string Brand => "daldatro";

            public string Product => "daldatro";

            /// <summary>
            /// Comes from Defs.PRODUCT_VERSION, the same string ProductInstance parses for its
            /// Version.
            /// </summary>
            public string Version => Defs.PRODUCT_VERSION;
        }

        private sealed class TrackingApiCallSource : ITrackingApiCallSource
        {
            public string ApiCallName => "identity_clog";
        }

        /// <summary>
        /// Holds ApplicationCommonDataPath, fixed at construction from the machine-wide application
        /// data folder and the product's CanonicalName.
        /// </summary>
        private sealed class PathCatalog : IPathCatalog
        {
            public PathCatalog(IProductInstance instance)
            {
                Foundation.Annotations.Check.NotNull(instance, nameof(instance));

                // For example, with CommonApplicationData at C:\ProgramData this yields
                // C:\ProgramData\DaldaTroApp. The folder is not created here.
                ApplicationCommonDataPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    instance.CanonicalName);
            }

            public string ApplicationCommonDataPath { get; }
        }

        private sealed class ProductInstance : IProductInstance
        {
            private readonly BootstrapperApplication _bootstrapperApplication;

            public ProductInstance([NotNull] BootstrapperApplication bootstrapperApplication)
            {
                // Check.NotNull passes the argument back, which lets the check and the assignment
                // happen in one step.
                _bootstrapperApplication = Foundation.Annotations.Check.NotNull(bootstrapperApplication, nameof(bootstrapperApplication));

                DisplayName = "DaldaTro";
                CanonicalName = "DaldaTroApp";
                AlternativeCanonicalName = "daldatro";
                // Version.Parse throws a FormatException unless PRODUCT_VERSION is a valid version
                // string, so a bad value stops construction.
                Version = Version.Parse(Defs.PRODUCT_VERSION);
                // Parsed with the invariant culture, so the result does not depend on the
                // machine's regional settings; a non-integer VERSION_BUILD throws.
                Release = int.Parse(Defs.VERSION_BUILD, CultureInfo.InvariantCulture);
                // Computed once here and stored. The value provider is built from the prefix
                // "UA-", the two strings passed to the version provider factory and a true flag,
                // and its Value becomes the hash.
                DeviceHash = InstanceIdFactory
                    .CreateValueProvider(
                        "UA-",
                        InstanceIdVersionProviderFactory.Create("Software\\DaldaTroApp", "hash_v"),
                        true)
                    .Value;
                // The help link is an empty string, not null.
                HelpLink = string.Empty;
            }

            public string DisplayName { get; }

            public string CanonicalName { get; }

            public string AlternativeCanonicalName { get; }

            public Version Version { get; }

            public int Release { get; }

            /// <summary>
            /// Read on every access: the DIST_CHANNEL bootstrapper variable when it is set,
            /// otherwise the empty string, which never equals the "2" that DistributionChannelInfo
            /// looks for.
            /// </summary>
            public string Tag =>
                _bootstrapperApplication.TryGetStringVariable("DIST_CHANNEL", out var distChannel)
                    ? distChannel
                    : string.Empty;

            public string DeviceHash { get; }

            public string HelpLink { get; }
        }
    }
}
