/*
 * Wires the antivirus update guards and trigger into the update runner. Register adds the
 * scan-in-progress guard, the reboot guard and the scan-in-progress trigger as singletons, then
 * appends a container scope service. That service receives those same singleton instances together
 * with the guard and trigger plugin registers. Its Initialize registers the instances, and it
 * keeps each returned registration so that Dispose releases them together. Because the types are
 * singletons, the guard the trigger consults is the same instance placed in the guard register.
 */
using System.Collections.Immutable;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Update.Runner;
using Microsoft.Extensions.Logging;
using NLog;
using Calvotor.Abstractions.OnDemandScan;

namespace Suite.Service.Av.Update;

internal sealed class AvServiceUpdateComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        // register singletons
        registrar.RegisterSingleton<ScanInProgressUpdateRunnerGuard>();
        registrar.RegisterSingleton<RebootUpdateRunnerGuard>();

        registrar.RegisterSingleton<ScanInProgressUpdateRunnerTrigger>();

        registrar.AppendContainerScopeService<TrackingServices>();
    }

    private sealed class TrackingServices : IContainerScopeService
    {
        private readonly IPluginRegister<IUpdateRunnerGuard> _guardPluginRegister;
        private readonly IPluginRegister<IUpdateRunnerTrigger> _triggerPluginRegister;
        private readonly ScanInProgressUpdateRunnerGuard _scanInProgressUpdateRunnerGuard;
        private readonly RebootUpdateRunnerGuard _rebootUpdateRunnerGuard;
        private readonly ScanInProgressUpdateRunnerTrigger _scanInProgressUpdateRunnerTrigger;
        /// <summary>
        /// Holds the handle returned by each Register call, so disposing the bag disposes every
        /// handle collected so far.
        /// </summary>
        private readonly DisposableBag _disposables;

        public TrackingServices(
            IPluginRegister<IUpdateRunnerGuard> guardPluginRegister,
            IPluginRegister<IUpdateRunnerTrigger> triggerPluginRegister,
            ScanInProgressUpdateRunnerGuard scanInProgressUpdateRunnerGuard,
            RebootUpdateRunnerGuard rebootUpdateRunnerGuard,
            ScanInProgressUpdateRunnerTrigger scanInProgressUpdateRunnerTrigger)
        {
            Check.NotNull(guardPluginRegister, nameof(guardPluginRegister));
            Check.NotNull(triggerPluginRegister, nameof(triggerPluginRegister));
            Check.NotNull(scanInProgressUpdateRunnerGuard, nameof(scanInProgressUpdateRunnerGuard));
            Check.NotNull(rebootUpdateRunnerGuard, nameof(rebootUpdateRunnerGuard));
            Check.NotNull(scanInProgressUpdateRunnerTrigger, nameof(scanInProgressUpdateRunnerTrigger));

            _guardPluginRegister = guardPluginRegister;
            _triggerPluginRegister = triggerPluginRegister;
            _scanInProgressUpdateRunnerGuard = scanInProgressUpdateRunnerGuard;
            _rebootUpdateRunnerGuard = rebootUpdateRunnerGuard;
            _scanInProgressUpdateRunnerTrigger = scanInProgressUpdateRunnerTrigger;

            _disposables = new DisposableBag();
        }

        public void Initialize()
        {
            // Both guards go into the guard register and the trigger goes into the trigger
            // register. Each handle is added to the bag as soon as it is returned, so Dispose
            // still covers earlier registrations if a later call throws.
            _disposables.Add(_guardPluginRegister.Register(_scanInProgressUpdateRunnerGuard));
            _disposables.Add(_guardPluginRegister.Register(_rebootUpdateRunnerGuard));
            _disposables.Add(_triggerPluginRegister.Register(_scanInProgressUpdateRunnerTrigger));
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
