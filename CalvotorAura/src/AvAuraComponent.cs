using Calvotor.Abstractions.OnUsbScan;
using Calvotor.Aura.Common;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Aura.Manager;
using Calvotor.Aura.UsbManager;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Aura
{
    /// <summary>
    /// Registers the Aura engine's side of the antivirus: the native engine's services, the
    /// scanners over it, its manager, updates and USB monitoring.
    /// </summary>
    public sealed class AvAuraComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // The shared services, such as the engine's installation path, come in through this
            // component.
            registrar.AddComponent<AvAuraCommonComponent>();

            // The native engine: one communication service opens its libraries for every service
            // over it.
            registrar.RegisterSingleton(
                new[] { typeof(ICommunicationService), typeof(ICommunicationBridge), typeof(ICommunicationServiceEvents) },
                typeof(CommunicationService));
            // CommunicationService takes these two loaders. It loads the libraries on Open and
            // unloads them on Close.
            registrar.RegisterSingleton<IBkComDllLoader, BkComDllLoader>();
            registrar.RegisterSingleton<ILiveUpdateDllLoader, LiveUpdateDllLoader>();
            registrar.RegisterSingleton<IDriverCommunicationDllLoader, DriverCommunicationDllLoader>();
            registrar.RegisterSingleton<IScanService, IScanServiceControls, ScanService>();
            registrar.RegisterSingleton<IScanServiceSettings, ScanServiceSettings>();
            registrar.RegisterSingleton<IOnAccessService, OnAccessService>();
            registrar.RegisterSingleton<IUpdateService, UpdateService>();
            registrar.RegisterSingleton<IUpdateMergeService, UpdateMergeService>();
            registrar.RegisterSingleton<ISelfProtectionService, SelfProtectionService>();
            registrar.RegisterSingleton<IUsbManagerService, UsbManagerService>();
            registrar.RegisterSingleton<IUSBScanService, USBScanService>();
            registrar.RegisterSingleton<IAuthService, AuthService>();
            registrar.RegisterSingleton<ILoggingService, LoggingService>();

            // Also registered under the internal interface, which starts and stops monitoring with
            // the engine and is not public.
            registrar.RegisterSingleton<IUSBScanManager, IUSBScanManagerInternal, USBScanManager>();
            registrar.RegisterSingleton<IUsbManagerControl, UsbManagerControl>();

            registrar.AddComponent<Scanner.ScannerComponent>();
            registrar.AddComponent<AvManagerComponent>();
        }
    }
}
