using System;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Interop;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Refresh icon cache after reboot service.
    /// </summary>
    internal sealed class RefreshIconCacheService : IContainerScopeService
    {
        /// <summary>
        /// Tells the shell that file associations changed, which makes it refresh its icons.
        /// </summary>
        private const long ShcneAssocChanged = 0x08000000L;
        /// <summary>
        /// With this flag both item pointers may be zero, as passed in Refresh.
        /// </summary>
        private const uint ShcnfIdList = 0u;

        private readonly IInstallerStageActions _installerStageActions;
        private readonly DisposableBag _disposableBag;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshIconCacheService"/> class.
        /// </summary>
        /// <param name="installerStageActions">Installer stage actions.</param>
        public RefreshIconCacheService(IInstallerStageActions installerStageActions)
        {
            installerStageActions.NotNull("installerStageActions");
            _installerStageActions = installerStageActions;
            _disposableBag = new DisposableBag();
        }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        public void Initialize()
        {
            // The registration is held in the bag so that Dispose removes it; Refresh runs once
            // setup reaches Finished.
            _disposableBag.Add(_installerStageActions.RegisterAction(InstallerStage.Finished, Refresh));
        }

        public void Dispose()
        {
            _disposableBag.Dispose();
        }

        /// <summary>
        /// Refresh routine.
        /// </summary>
        private static void Refresh(object? data)
        {
            UnsafeNativeMethods.SHChangeNotify(ShcneAssocChanged, ShcnfIdList, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
