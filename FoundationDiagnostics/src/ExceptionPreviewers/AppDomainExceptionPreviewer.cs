/*
 * Decorator for exceptions that arrive on the AppDomain process path: it sends a crash report
 * through the diagnostics launcher, then passes the arguments to the next previewer. The report
 * runs as fire-and-forget async work, so PreviewException returns without waiting and the chain
 * continues at once. Report failures are logged and handed to ExceptionPolicy.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Diagnostics.Launcher;
using NLog;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.ExceptionPreviewers {
    internal sealed class AppDomainExceptionPreviewer : IExceptionPreviewer {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IDiagnosticsLauncher diagnosticsLauncher;
        private readonly IExceptionPreviewer nextPreviewer;

        public AppDomainExceptionPreviewer(IExceptionPreviewer nextPreviewer, IFileSystem fileSystem, IDiagnosticsLauncher diagnosticsLauncher) {
            this.nextPreviewer = Check.NotNull(nextPreviewer, nameof(nextPreviewer));
            Check.NotNull(fileSystem, nameof(fileSystem));
            this.diagnosticsLauncher = Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));
        }

        private IExceptionPreviewer NextPreviewer => nextPreviewer;

        /// <summary>
        /// Because the method is async void, no caller can await it or observe its errors, so every
        /// failure has to be caught here.
        /// </summary>
        private async void ReportToAppLauncherServiceAsLauncherIsNotAvailable(Exception exception) {
            try {
               // ConfigureAwait(false) lets the continuation run without returning to the caller's
               // synchronization context.
               await diagnosticsLauncher.ReportCrashAsync(exception).ConfigureAwait(false);
            }
            catch (Exception ex) {
                Log.Error(ex);
                ExceptionPolicy.ReportException(ex);
            }
        }

        public void PreviewException(PreviewExceptionEventArgs args) {
            Check.NotNull(args, nameof(args));
            // Canceled arguments stop here and are not passed to the next previewer.
            if (args.Cancel) {
                return;
            }
            ReportFromAppDomainProcessSource(args.Info);
            NextPreviewer.PreviewException(args);
        }

        private void ReportFromAppDomainProcessSource(ExceptionInfo exceptionInfo) {
            if (exceptionInfo.Path != ExceptionPath.AppDomainExceptionProcessSource) {
                return;
            }
            // ExceptionObject may hold a non-Exception object; such values are skipped without a
            // report.
            var exception = exceptionInfo.ExceptionObject as Exception;
            if (exception == null) {
                return;
            }
            ReportToAppLauncherServiceAsLauncherIsNotAvailable(exception);
        }
    }
}
