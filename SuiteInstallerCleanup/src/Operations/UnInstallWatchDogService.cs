/*
 * Stops the watchdog service by delegating to IWatchDogService.StopWatchDogService. A null service
 * makes construction fail with ArgumentNullException.
 */
using Foundation.Annotations;
using Foundation.Logging;
using System;
using Suite.Installer.Cleanup.Service;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class UnInstallWatchDogService : OperationBase
    {        
        private IWatchDogService _watchDogService;

        public UnInstallWatchDogService(IWatchDogService watchDogService)
        {
            _watchDogService = watchDogService ?? throw new ArgumentNullException(nameof(watchDogService));
            _watchDogService = watchDogService;
        }
        
        protected override void ExecuteCore()
        {
            _watchDogService.StopWatchDogService();
        }
    }
}
