/*
 * Decorates the initializing state runner so that it runs only when this process holds the
 * single-instance scope. If TryCapture fails, an installer error is reported and the wrapped
 * runner is never called; a successful capture is held until the scope is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Installer.Common;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Automaton;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Single instance guard.
    /// </summary>
    internal sealed class SingleInstanceGuard : IInitializingInstallerStateRunner
    {
        /// <summary>
        /// Reported as the error code alongside the resource message when capture fails.
        /// </summary>
        private const int AnotherInstallationInProgressErrorCode = 1626;

        private readonly IInitializingInstallerStateRunner _decoratee;
        private readonly IErrorControls _errorControls;
        private readonly ISingleInstanceScope _singleInstanceScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleInstanceGuard"/> class.
        /// </summary>
        public SingleInstanceGuard(IErrorControls errorControls, ISingleInstanceScope singleInstanceScope, IInitializingInstallerStateRunner decoratee)
        {
            errorControls.NotNull(nameof(errorControls));
            singleInstanceScope.NotNull(nameof(singleInstanceScope));
            decoratee.NotNull(nameof(decoratee));

            _errorControls = errorControls;
            _singleInstanceScope = singleInstanceScope;
            _decoratee = decoratee;
        }

        /// <summary>
        /// Run asynchronously.
        /// </summary>
        public async Task RunAsync(IStateBase<InstallerStage> state, object? data, CancellationToken cancellationToken)
        {
            if (!_singleInstanceScope.TryCapture())
            {
                // Fire-and-forget: the report runs on a pool thread, so RunAsync returns without
                // awaiting it, and a token cancelled beforehand prevents the report from starting.
                _ = Task.Run(() => _errorControls.ReportInstallerError(AnotherInstallationInProgressErrorCode, Properties.Resources.AnotherInstallationInProgress_Message, null, null), cancellationToken);
                return;
            }

            await _decoratee.RunAsync(state, data, cancellationToken).ConfigureAwait(false);
        }
    }
}
