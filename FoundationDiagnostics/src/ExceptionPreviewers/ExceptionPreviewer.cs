/*
 * Previewer with no successor. It marks the ExceptionInfo either as canceled, or as previewed with
 * process details attached, and writes a trace line in both cases.
 */
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Diagnostics.AppDetails;
using NLog;

namespace Foundation.Diagnostics.ExceptionPreviewers {
    internal class ExceptionPreviewer : IExceptionPreviewer {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IDetailsFactory detailsFactory;

        public ExceptionPreviewer(IDetailsFactory detailsFactory) {
            this.detailsFactory = Check.NotNull(detailsFactory, nameof(detailsFactory));
        }

        public void PreviewException(PreviewExceptionEventArgs args) {
            Check.NotNull(args, nameof(args));
            ExceptionInfo info = args.Info;
            // The type name is read before the Cancel check, so ExceptionObject must be non-null
            // even for canceled arguments.
            string typeName = info.ExceptionObject.GetType().FullName;
            if (args.Cancel) {
                info[KnownExceptionKeys.IsCanceled] = true;
                Log.Trace(CultureInfo.InvariantCulture, "Dropping handling of '{0}'.", typeName);
                return;
            }
            // Process details are gathered only for arguments that were not canceled.
            info[KnownExceptionKeys.Process] = detailsFactory.GetProcessDetails();
            info[KnownExceptionKeys.IsPreviewed] = true;
            Log.Trace(CultureInfo.InvariantCulture, "Previewing '{0}'.", typeName);
        }
    }
}
