/*
 * Decorator that stores target assembly details, computed from the ExceptionInfo, under the
 * TargetVersion key for every non-canceled exception, then calls the next previewer.
 */
using System;
using NLog;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Diagnostics.AppDetails;

namespace Foundation.Diagnostics.ExceptionPreviewers {
    internal sealed class TargetAssemblyVersionPreviewerDecorator : IExceptionPreviewer {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IDetailsFactory detailsFactory;
        private readonly IExceptionPreviewer nextPreviewer;

        public TargetAssemblyVersionPreviewerDecorator(IExceptionPreviewer nextPreviewer, IDetailsFactory detailsFactory) {
            this.nextPreviewer = Check.NotNull(nextPreviewer, nameof(nextPreviewer));
            this.detailsFactory = Check.NotNull(detailsFactory, nameof(detailsFactory));
        }

        private IExceptionPreviewer NextPreviewer => nextPreviewer;

        private void ReportTargetAppDetails(ExceptionInfo info) {
            try {
                // Only an ArgumentOutOfRangeException from the details factory is logged and
                // tolerated, which leaves TargetVersion unset. Any other exception escapes
                // PreviewException before the next previewer is called.
                info[KnownExceptionKeys.TargetVersion] = detailsFactory.GetTargetAssemblyDetails(info);
            }
            catch (ArgumentOutOfRangeException ex) {
                Log.Error(ex, "Failed while reporting target assembly details.");
            }
        }

        public void PreviewException(PreviewExceptionEventArgs args) {
            Check.NotNull(args, nameof(args));
            // Canceled arguments return here, so later previewers never see them.
            if (args.Cancel) {
                return;
            }
            ReportTargetAppDetails(args.Info);
            NextPreviewer.PreviewException(args);
        }
    }
}
