/*
 * Decorator that checks whether the exception, or any exception yielded by Flatten, is an
 * OutOfMemoryException. If so, it attaches memory details from the details factory under the
 * Memory key before forwarding to the next previewer. Canceled arguments are neither enriched nor
 * forwarded.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Extensions;
using Foundation.Diagnostics.AppDetails;

namespace Foundation.Diagnostics.ExceptionPreviewers {
    internal sealed class OutOfMemoryExceptionPreviewerDecorator : IExceptionPreviewer {
        private readonly IDetailsFactory detailsFactory;
        private readonly IExceptionPreviewer nextPreviewer;

        public OutOfMemoryExceptionPreviewerDecorator(IExceptionPreviewer nextPreviewer, IDetailsFactory detailsFactory) {
            this.nextPreviewer = Check.NotNull(nextPreviewer, nameof(nextPreviewer));
            this.detailsFactory = Check.NotNull(detailsFactory, nameof(detailsFactory));
        }

        private IExceptionPreviewer NextPreviewer => nextPreviewer;

        private void ReportOutOfMemoryBreadcrumbs(ExceptionInfo info) {
            if (!IsOutOfMemoryException(info)) {
                return;
            }
            info[KnownExceptionKeys.Memory] = detailsFactory.GetMemoryDetails();
        }

        public void PreviewException(PreviewExceptionEventArgs args) {
            Check.NotNull(args, nameof(args));
            if (args.Cancel) {
                return;
            }
            ReportOutOfMemoryBreadcrumbs(args.Info);
            NextPreviewer.PreviewException(args);
        }

        /// <summary>
        /// The top-level object is tested directly first, then the sequence from Flatten is
        /// scanned. A non-Exception object makes the cast null, and ?? turns that into false. For
        /// example, an AggregateException wrapping an OutOfMemoryException fails the first test, so
        /// the scan decides the result.
        /// </summary>
        internal static bool IsOutOfMemoryException(ExceptionInfo exceptionInfo) {
            object exceptionObject = exceptionInfo.ExceptionObject;
            if (exceptionObject is OutOfMemoryException) {
                return true;
            }
            var exception = exceptionObject as Exception;
            return exception?.Flatten().Any(e => e is OutOfMemoryException) ?? false;
        }
    }
}
