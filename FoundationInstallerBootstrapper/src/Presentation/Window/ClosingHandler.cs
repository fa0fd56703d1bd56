/*
 * Shuts the application down with exit code 0 when ClosingMediator raises Closed, listening only
 * between Initialize and Dispose.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation;

namespace Foundation.Installer.Bootstrapper.Presentation.Window
{
    internal sealed class ClosingHandler : IContainerScopeService, IDisposable
    {
        private readonly ClosingMediator _closingMediator;
        private readonly IApplicationControls _applicationControls;

        public ClosingHandler(ClosingMediator closingMediator, IApplicationControls applicationControls)
        {
            Check.NotNull(closingMediator, nameof(closingMediator));
            Check.NotNull(applicationControls, nameof(applicationControls));

            _closingMediator = closingMediator;
            _applicationControls = applicationControls;
        }

#region IContainerScopeService

        public void Initialize()
        {
            _closingMediator.Closed += HandleClosed;
        }

        public void Dispose()
        {
            _closingMediator.Closed -= HandleClosed;
        }

#endregion // IContainerScopeService

#region Event handlers

        private void HandleClosed(object sender, EventArgs e)
        {
            // Shutdown is queued to the thread pool rather than run inside the Closed handler, so
            // Close and whatever called it return without the shutdown running on their stack.
            Task.Run(() => { _applicationControls.Shutdown(0); });
        }

#endregion // Event handlers
    }
}
