/*
 * Receives installer error reports. Each report replaces the stored ErrorData, is written to the
 * logger, and is then raised through the Error event. The same class also implements the error
 * controls and error result interfaces.
 */
using System;
using Foundation.Annotations;
using Foundation.Installer;
using Foundation.Common;
using INotifyInstallerError = Foundation.Installer.Bootstrapper.INotifyInstallerError;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Bootstrapper.Services;


namespace Foundation.Installer.Bootstrapper
{
    internal sealed class InstallerErrorMediator : 
        INotifyInstallerError,
        IErrorControls,
        IErrorResult
    {
        public InstallerErrorMediator(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));
        }

        public event EventHandler<ValueEventArgs<ErrorData>>? Error;

        public ErrorData? ErrorData { get; private set; }

        public void ReportInstallerError(int errorCode, string errorDescription, string errorGroup, string errorReason)
        {
            // ErrorData is assigned before logging and before raising Error. Handlers that read
            // the property therefore see this report, not the previous one.
            this.ErrorData = new(errorCode, errorDescription, errorGroup, errorReason);
            _logger.Log("{0}: {1}", nameof(this.ReportInstallerError), this.ErrorData);
            Error?.Invoke(this, new(this.ErrorData));
        }

        readonly ILogger _logger;
    }
}
