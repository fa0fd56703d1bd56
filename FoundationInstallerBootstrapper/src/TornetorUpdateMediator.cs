using System;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper
{
    /// <summary>
    /// Raises TornetorDetected when a Tornetor installation is reported; the sender is this mediator
    /// and the event args are null.
    /// </summary>
    internal sealed class TornetorUpdateMediator: INotifyTornetorUpdate
    {
        private readonly ILogger _logger;
        public event EventHandler TornetorDetected;

        public TornetorUpdateMediator(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));
        }

        public void ReportTornetorInstallation()
        {
            // Does nothing when no handler is attached.
            TornetorDetected?.Invoke(this, null);
        }
    }
}
