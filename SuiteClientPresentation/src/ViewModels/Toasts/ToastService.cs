/*
 * Shows toast notifications in the toast region through a task queue. Show only enqueues the work.
 * The queued ShowAsync creates and navigates to the toast on the UI thread. It then waits until
 * the toast asks to hide or its display time ends, clears the region, and waits for the fade
 * before the operation completes. Disposal releases the queue through its ownership token.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Sdk.Composition;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    [SuppressMessage("Sonar", "S3881:\"IDisposable\" should be implemented correctly", Justification = "Dispose/DisposeAsync can enqueue operations to the task queue, queue should be disposed.")]
    [SuppressMessage("Critical Code Smell", "S2930:\"IDisposables\" should be disposed", Justification = "Disposing a member of a disposable class should be done in Dispose implementation.")]
    internal sealed class ToastService : ExclusiveRegionPresenter, IToastService, IAsyncDisposable
    {
        /// <summary>
        /// Longest time a toast stays up when nothing requests an earlier hide.
        /// </summary>
        private static readonly TimeSpan ShowDelay = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Time allowed for the cleared toast to fade out before the queued operation finishes.
        /// </summary>
        private static readonly TimeSpan FadeDuration = TimeSpan.FromSeconds(0.5);

        private readonly IFactory<IToastViewModel> toastViewModelFactory;
        private readonly IUIThreadScheduler uiThreadScheduler;
        private readonly ITaskQueue taskQueue;
        /// <summary>
        /// Ownership token returned when the queue is created, and the handle this service disposes
        /// the queue through.
        /// </summary>
        private readonly ITaskQueueOwnershipToken taskQueueOwnership;

        /// <summary>
        /// Toasts go to the toast region one at a time, in the order they are shown.
        /// </summary>
        public ToastService(IRegionLeasing regionLeasing, IRegionRegistrationEvents regionRegistrationEvents,
            IFactory<IToastViewModel> toastViewModelFactory, IUIThreadScheduler uiThreadScheduler)
            : base(regionLeasing, regionRegistrationEvents, PresentationRegions.Toast)
        {
            Check.NotNull(toastViewModelFactory, nameof(toastViewModelFactory));
            Check.NotNull(uiThreadScheduler, nameof(uiThreadScheduler));

            this.toastViewModelFactory = toastViewModelFactory;
            this.uiThreadScheduler = uiThreadScheduler;
            taskQueue = TaskQueueFactory.CreateWithLogging("Toasts", out taskQueueOwnership);
        }

        public void Show(ToastParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            // Returns at once, and the toast appears only when the queue runs this operation,
            // which receives the queue's cancellation token.
            taskQueue.WithOperationName(nameof(Task.Delay)).Enqueue(cancellationToken => ShowAsync(parameters, cancellationToken));
        }

        private async Task ShowAsync(ToastParameters parameters, CancellationToken cancellationToken)
        {
            // Stays null until the factory runs, so the cancel handler can tell whether the
            // content was handed to a toast view model.
            IToastViewModel? presentedToast = null;

            try
            {
                // Creation and navigation run on the UI thread, and the result reports whether the
                // toast actually reached the region.
                var shouldWait = await uiThreadScheduler.InvokeAsync(
                        () =>
                        {
                            presentedToast = toastViewModelFactory.Create(ExplicitDependency.From(parameters));

                            try
                            {
                                Navigator.Navigate(presentedToast);
                            }
                            catch (InvalidOperationException)
                            {
                                // Navigation failed, so the new toast is cleaned up here and the
                                // hide-and-fade wait is skipped.
                                presentedToast.Cleanup();
                                return false;
                            }

                            return true;
                        },
                        cancellationToken)
                    .ConfigureAwait(false);

                if (shouldWait)
                {
                    // Ends at the first of two events: a HideRequested raised on the parameters,
                    // or ShowDelay of 4 s elapsing.
                    await TaskServices.WhenAnyCancelRest(
                        new Func<CancellationToken, Task>[]
                        {
                            token => TaskServices.WaitForEventAsync(
                                handler => parameters.HideRequested += handler,
                                handler => parameters.HideRequested -= handler, 
                                token),
                            token => Task.Delay(ShowDelay, token)
                        },
                        cancellationToken).ConfigureAwait(false);

                    // Clearing also runs on the UI thread, and an InvalidOperationException gives
                    // false instead of escaping.
                    var cleared = await uiThreadScheduler
                        .InvokeAsync(
                            () =>
                            {
                                try
                                {
                                    Navigator.Clear();
                                    return true;
                                }
                                catch (InvalidOperationException)
                                {
                                    return false;
                                }
                            },
                            cancellationToken)
                        .ConfigureAwait(false);
                    
                    if (cleared)
                    {
                        // Holds the operation open for the 0.5 s fade, so the queue does not move
                        // on while the toast is still fading.
                        await Task.Delay(FadeDuration, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // If cancellation came before the factory created a view model, nothing else owns
                // the content, so it is cleaned up here. Once a toast exists, the content is left
                // to it.
                if (presentedToast == null)
                {
                    parameters.Content.Cleanup();
                }
            }
        }

        public async ValueTask DisposeAsync()
        {
            // The queue ownership is disposed asynchronously first, and then the synchronous
            // disposal path and the base class run.
            await taskQueueOwnership.DisposeAsync().ConfigureAwait(false);

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The synchronous path disposes the queue ownership as well before base disposal.
                taskQueueOwnership.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
