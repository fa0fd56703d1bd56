using Foundation.Annotations;

namespace Suite.Service.ServiceProcess
{
    /// <summary>
    /// Brings up the client, which shows the running USB scan, when no client is open.
    /// </summary>
    internal sealed class USBScanUIEvents : IUSBScanUIEvents
    {
        private readonly IClientLauncherService _clientLauncherService;

        public USBScanUIEvents(IClientLauncherService clientLauncherService)
        {
            _clientLauncherService = Check.NotNull(clientLauncherService, nameof(clientLauncherService));
        }

        public void ShowUSBScanUIIfClosed()
        {
            // An open client already receives the scan through its callbacks.
            if (!ClientStartupOnLoadService.IsClientLoaded())
            {
                _clientLauncherService.StartInUserSession();
            }
        }
    }
}
