using Foundation.Sdk.Presentation.Threading;
using ApplyRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed partial class RebootPromptService
    {
        /// <summary>
        /// When the packages left a restart pending, asks on the UI thread whether to restart now;
        /// a restart that fails is reported, one that starts closes the window.
        /// </summary>
        private void HandleFinished(object? data)
        {
            if (_applyResult.RebootRequired == ApplyRestart.None || _rebootService.IsRebooting)
            {
                return;
            }

            _uiThreadScheduler.Invoke(() =>
            {
                if (!_wellKnownDialogs.ShowRebootRequiredDialog())
                {
                    return;
                }

                int errorCode = _rebootService.Reboot();
                if (errorCode != 0)
                {
                    _logger.Log("Failed to reboot: 0x{0:X8}.", errorCode);
                    _wellKnownDialogs.ShowRebootFailedDialog();
                    return;
                }

                _mainWindowControls.Close();
            });
        }
    }
}
