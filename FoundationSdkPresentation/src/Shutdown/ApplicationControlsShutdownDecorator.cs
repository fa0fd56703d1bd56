/*
 * Wraps another application-controls implementation so that a shutdown request is passed on only
 * after the shutdown approver accepts the given exit code; a refused request returns silently with
 * no other effect.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Shutdown
{
    internal sealed class ApplicationControlsShutdownDecorator : IApplicationControls
    {
        private readonly IApplicationControls mApplicationControls;
        private readonly IApplicationShutdownApprover mShutdownApprover;

        public ApplicationControlsShutdownDecorator(IApplicationControls applicationControls, IApplicationShutdownApprover shutdownApprover)
        {
            mApplicationControls = Check.NotNull(applicationControls, nameof(applicationControls));
            mShutdownApprover = Check.NotNull(shutdownApprover, nameof(shutdownApprover));
        }

        public void Shutdown(int exitCode)
        {
            // The same exit code is offered for approval and then forwarded unchanged.
            if (!mShutdownApprover.ApproveShutdown(exitCode))
                return;

            mApplicationControls.Shutdown(exitCode);
        }
    }
}
