/*
 * Cancels closing of the main window when the shutdown approvers refuse, asking them with exit
 * code 0.
 */
using System.ComponentModel;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Window;

namespace Foundation.Sdk.Presentation.Shutdown
{
    internal sealed class MainWindowClosingHandler : IMainWindowClosingHandler
    {
        private readonly IApplicationShutdownApprover mShutdownApprover;

        public MainWindowClosingHandler(IApplicationShutdownApprover shutdownApprover)
        {
            mShutdownApprover = Check.NotNull(shutdownApprover, nameof(shutdownApprover));
        }

        public void HandleClosing(CancelEventArgs cancelEventArgs)
        {
            if (!mShutdownApprover.ApproveShutdown(0))
            {
                // Cancel is only ever set to true here and never reset, so a Cancel value that is
                // already true stays true when approval is given.
                cancelEventArgs.Cancel = true;
            }
        }
    }
}
