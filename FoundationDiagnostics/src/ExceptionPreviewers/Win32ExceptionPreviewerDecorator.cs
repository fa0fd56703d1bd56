/*
 * Decorator that copies the native error code and HResult of a Win32Exception into the
 * ExceptionInfo, then forwards to the next previewer.
 */
using System.ComponentModel;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Diagnostics.ExceptionPreviewers {
    internal sealed class Win32ExceptionPreviewerDecorator : IExceptionPreviewer {
        private readonly IExceptionPreviewer nextPreviewer;

        public Win32ExceptionPreviewerDecorator(IExceptionPreviewer nextPreviewer) {
            this.nextPreviewer = Check.NotNull(nextPreviewer, nameof(nextPreviewer));
        }

        private IExceptionPreviewer NextPreviewer => nextPreviewer;

        public void PreviewException(PreviewExceptionEventArgs args) {
            Check.NotNull(args, nameof(args));
            if (args.Cancel) {
                return;
            }
            // The top-level exception wins. BaseException is consulted only when the top-level
            // object is not a Win32Exception, so at most one exception's codes are recorded.
            var exception = args.Info.ExceptionObject as Win32Exception;
            if (exception != null) {
                ExtractWin32Error(args.Info, exception);
            }
            else {
                var baseException =  args.Info.BaseException as Win32Exception;
                if (baseException != null) {
                    ExtractWin32Error(args.Info, baseException);
                }
            }
            NextPreviewer.PreviewException(args);
        }

        /// <summary>
        /// NativeErrorCode is the Win32 error number, while ErrorCode is the HResult that
        /// Win32Exception inherits from ExternalException.
        /// </summary>
        internal static void ExtractWin32Error(ExceptionInfo info, Win32Exception win32Exception) {
            info[KnownExceptionKeys.NativeErrorCode] = win32Exception.NativeErrorCode;
            info[KnownExceptionKeys.Win32ErrorCode] = win32Exception.ErrorCode;
        }
    }
}
