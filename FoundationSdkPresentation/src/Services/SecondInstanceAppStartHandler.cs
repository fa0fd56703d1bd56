/*
 * Brings the main window to the front when another instance of the application starts with no
 * command-line arguments. Initialize subscribes to the single-instance notifier and Dispose
 * unsubscribes, so the handler reacts only between those two calls. The show-and-activate call is
 * routed through the UI thread scheduler rather than made directly from the event.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Foundation.Sdk.SingleInstance;

namespace Foundation.Sdk.Presentation.Services
{
    internal class SecondInstanceAppStartHandler : IContainerScopeService, IDisposable
    {
        private readonly IMainWindowControls mWindowControls;
        private readonly IUIThreadScheduler mDispatcherScheduler;
        private readonly INotifySecondInstance mNotifySecondInstance;

        public SecondInstanceAppStartHandler(
            IMainWindowControls windowControls, IUIThreadScheduler dispatcherScheduler, INotifySecondInstance notifySecondInstance)
        {
            Check.NotNull(windowControls, nameof(windowControls));
            Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
            Check.NotNull(notifySecondInstance, nameof(notifySecondInstance));

            mWindowControls = windowControls;
            mDispatcherScheduler = dispatcherScheduler;
            mNotifySecondInstance = notifySecondInstance;
        }

        public void Dispose()
        {
            // Detaching here keeps the notifier from holding this instance and calling into it
            // after disposal.
            mNotifySecondInstance.SecondInstanceStart -= HandleSecondAppInstanceStart;
        }

        public void Initialize()
        {
            mNotifySecondInstance.SecondInstanceStart += HandleSecondAppInstanceStart;
        }

        private void HandleSecondAppInstanceStart(object sender, ValueEventArgs<RawCommandLine> e)
        {
            // only a start without arguments brings the main window forward
            if (e.Value.Arguments.Any())
                return;

            try
            {
                // Any InvalidOperationException from the scheduled call is swallowed, so the event
                // raiser never sees it and the window simply stays as it was.
                mDispatcherScheduler.Invoke(mWindowControls.ShowAndActivate);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
