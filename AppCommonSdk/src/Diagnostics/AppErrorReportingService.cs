/*
 * Turns exceptions reported through ExceptionManager into tracked app_error events. Initialize
 * installs the exception policy, registers PreviewException as a handler and subscribes
 * AppendExceptionInfo to the PreviewException event. Dispose removes both and then tears the
 * policy down, so the hooks live only between those two calls. The previewer and both trackers
 * come from the constructor, and each must be non-null.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Tracking;
using NLog;

namespace App.Common.Sdk.Diagnostics
{
    internal sealed partial class AppErrorReportingService : IContainerScopeService, IDisposable
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly IExceptionPreviewer _exceptionPreviewer;

        private readonly IMetaEventTracker _metaEventTracker;

        private readonly IFlushableEventTracker _eventTracker;

        public AppErrorReportingService(IExceptionPreviewer exceptionPreviewer, IMetaEventTracker metaEventTracker,
            IFlushableEventTracker eventTracker)
        {
            _exceptionPreviewer = Check.NotNull(exceptionPreviewer, nameof(exceptionPreviewer));
            _metaEventTracker = Check.NotNull(metaEventTracker, nameof(metaEventTracker));
            _eventTracker = Check.NotNull(eventTracker, nameof(eventTracker));
        }

        /// <summary>
        /// Sets up the policy before the hooks are attached, the reverse of the order Dispose uses.
        /// </summary>
        public void Initialize()
        {
            ExceptionPolicy.Setup();
            ExceptionManager.AddExceptionHandler(PreviewException);
            ExceptionManager.PreviewException += AppendExceptionInfo;
        }

        public void Dispose()
        {
            ExceptionManager.RemoveExceptionHandler(PreviewException);
            ExceptionManager.PreviewException -= AppendExceptionInfo;
            ExceptionPolicy.Teardown();
        }

        /// <summary>
        /// Reports each handled exception as an app_error event and flushes at once, since an
        /// error may be the last thing the process does.
        /// </summary>
        private void PreviewException(ExceptionInfo exceptionInfo)
        {
            _metaEventTracker.Track(exceptionInfo.CreateAppError());
            // The flush is not awaited. A faulted flush is only logged, so its failure never
            // raises back into the exception handler.
            _eventTracker.FlushAsync().ContinueWith(t => Log.Error(t.Exception, "Flushing the error report failed."), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void AppendExceptionInfo(object? e, PreviewExceptionEventArgs o)
        {
            _exceptionPreviewer?.PreviewException(o);
        }
    }
}
