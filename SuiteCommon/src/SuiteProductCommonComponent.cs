/*
 * Registers the product's shared services with a composition registrar: product identity, paths,
 * distribution and environment info, feature-condition resolution, process, power, timer, thread
 * and file-system services. Most are singletons, so each resolves once per container, while timers
 * and sleep-prevention tasks are transient.
 */
#region Using Directives

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Power;
using Foundation.Common.Process;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Features.Toggling;
using Suite.Common.Account;
using Suite.Common.EnvironmentInfo;
using Suite.Common.Features.Entitlements;
using System.IO.Abstractions;
using ITimer = Foundation.Common.Threading.ITimer;

#endregion

namespace Suite.Common
{
    public sealed class SuiteProductCommonComponent : ICompositionComponent
    {
        #region Implementation of ICompositionComponent

        /// <summary>
        ///     Registers the specified registrar.
        /// </summary>
        /// <param name="registrar">The registrar.</param>
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IStaticProductInfo, SuiteStaticProductInfo>();
            registrar.RegisterSingleton<IProductInstance, SuiteProductInstance>();
            // SuitePathCatalog's constructor takes an IStaticProductInfo, which the registration
            // above supplies, and it builds its data paths from that product's canonical name.
            registrar.RegisterSingleton<IPathCatalog, SuitePathCatalog>();

            registrar.RegisterSingleton<IDistributionChannelInfo, DistributionChannelInfo>();
            registrar.RegisterSingleton<IEnvironmentInfoProvider, EnvironmentInfoProvider>();

            // Appended rather than registered, so this resolver joins any other
            // IFeatureConditionResolver entries instead of replacing them.
            registrar.AppendToSingletonCollection<IFeatureConditionResolver, PremiumEntitlementFeatureConditionResolver>();

            registrar.RegisterSingleton<IPartnerInfoService, PartnerInfoService>();

            registrar.AppendContainerScopeService<QuirksLoggingService>();

            registrar.RegisterSingleton<IProcessManager, ProcessManager>();
            // PowerModeEvents joins the IPowerModeEvents collection, while a single
            // IPowerModeEvents request resolves to PowerModeEventsAggregator, so the two
            // registrations stay apart.
            registrar.AppendToSingletonCollection<IPowerModeEvents, PowerModeEvents>();
            registrar.RegisterSingleton<IPowerModeEvents, PowerModeEventsAggregator>();
            // Transient, so each consumer gets its own timer instance instead of sharing one.
            registrar.RegisterTransient<ITimer, TimerSafe>();

            registrar.RegisterSingleton<ISystemBootTimeProvider, SystemBootTimeProvider>();
            registrar.RegisterSingleton<IThreadAffinityManager, ThreadAffinityManager>();
            registrar.RegisterSingleton<IThreadExecutionState, ThreadExecutionState>();
            registrar.RegisterTransient<IPreventSleepTask, PreventSleepTask>();

            registrar.RegisterSingleton<IFileSystem, FileSystem>();
        }

        #endregion
    }
}
