/*
 * Presents dialog view models in a dedicated region and makes ShowDialog block until the dialog
 * ends, by running a nested UI frame. Each call pushes its dialog onto a stack shared under a
 * lock, navigates to it, and waits until the view model reports Closed, the dialog region is
 * unregistered, or the caller's token is cancelled; any of the three ends the frame. When the top
 * dialog ends, the navigator is cleared and the next dialog still on the stack is navigated to
 * again so it becomes visible. During disposal the navigator is not cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
    internal sealed class DialogService : ExclusiveRegionPresenter, IDialogService
    {
        #region Fields

        private readonly IUIThreadScheduler mUIThreadScheduler;
        private readonly IRegionRegistrationEvents mRegionRegistrationEvents;
        private readonly List<DialogInfo> mDialogStack;

        /// <summary>
        /// Set once disposal begins; ShowDialogInternal then skips Navigator.Clear.
        /// </summary>
        private bool mDisposing;

        #endregion

        public DialogService(IRegionLeasing regionLeasing, IRegionRegistrationEvents regionRegistrationEvents, IUIThreadScheduler uiThreadScheduler, DialogServiceParameters parameters)
            : base(regionLeasing, regionRegistrationEvents, Check.NotNull(parameters, nameof(parameters)).DialogRegion)
        {
            mUIThreadScheduler = Check.NotNull(uiThreadScheduler, nameof(uiThreadScheduler));
            mRegionRegistrationEvents = regionRegistrationEvents;
            mDialogStack = new List<DialogInfo>();
        }

        #region IDialogService Members

        public bool ShowDialog<T>(T viewModel, CancellationToken cancellationToken = default(CancellationToken)) where T : class, IDialogViewModel
        {
            // The frame is disposed on every exit, including when navigation fails before the
            // frame is pushed.
            using (var frame = mUIThreadScheduler.CreateFrame())
            {
                var dialogInfo = new DialogInfo(viewModel, frame, cancellationToken);
                lock (mDialogStack)
                {
                    mDialogStack.Add(dialogInfo);
                }
                try
                {
                    return ShowDialogInternal(dialogInfo);
                }
                finally
                {
                    // Cleanup runs whatever the outcome, before the stack is updated.
                    viewModel.Cleanup();
                    lock (mDialogStack)
                    {
                        // The top entry is read before removal, so it tells whether the dialog
                        // that just ended was the visible one; for a stack A, B, when B ends, B
                        // was the top, so it is removed and A is navigated to again.
                        var topDialog = mDialogStack.Last();
                        mDialogStack.Remove(dialogInfo);

                        // if active dialog was closed, show next active dialog in stack
                        if (topDialog == dialogInfo)
                        {
                            ShowActiveDialog();
                        }
                    }
                }
            }
        }

        #endregion
        #region ExclusiveRegionPresenter Overrides

        protected override void Dispose(bool disposing)
        {
            mDisposing = true;
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void ShowActiveDialog()
        {
            lock (mDialogStack)
            {
                // start previous dialog view model to bring window into foreground
                var topViewModel = mDialogStack.LastOrDefault();
                // An empty stack means no dialog is waiting, so nothing is shown.
                if (null == topViewModel)
                    return;

                try
                {
                    // show view for top-most dialog view model, next in stack
                    Navigator.Navigate(topViewModel.ViewModel);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private bool ShowDialogInternal(DialogInfo dialogInfo)
        {
            // Stays false unless the Closed event sets it, so failed navigation, cancellation and
            // region removal all report false.
            bool result = false;
            IDialogViewModel dialogViewModel;

            // navigate to dialog's view model
            try
            {
                // Closed is subscribed on the view model that Navigate returns.
                dialogViewModel = Navigator.Navigate(dialogInfo.ViewModel);
            }
            catch (InvalidOperationException)
            {
                return result;
            }

            // Cancelling the caller's token disposes the frame, which ends the nested loop in Push
            // with the result left false; the registration is removed in the outer finally.
            var registration = dialogInfo.CancellationToken.Register(dialogInfo.Frame.Dispose);
            try
            {
                // wait for dialog's view model to be closed or canceled
                void DialogViewModel_Closed(object sender, ValueEventArgs<bool> e)
                {
                    result = e.Value;
                    // this will release our wait
                    dialogInfo.Frame.Dispose();
                }

                void RegionRegistrationEvents_RegionUnregistered(object sender, ValueEventArgs<Region> e)
                {
                    if (e.Value == Region)
                    {
                        // Closing as cancelled lets the Closed handler end the wait when the
                        // dialog region is removed; for a DialogViewModel, Close raises Closed.
                        dialogViewModel.Close(false);
                    }
                }

                dialogViewModel.Closed += DialogViewModel_Closed;
                mRegionRegistrationEvents.RegionUnregistered += RegionRegistrationEvents_RegionUnregistered;
                try
                {
                    // Blocks here, processing UI messages, until one of the three paths disposes
                    // the frame.
                    dialogInfo.Frame.Push();
                }
                finally
                {
                    dialogViewModel.Closed -= DialogViewModel_Closed;
                    mRegionRegistrationEvents.RegionUnregistered -= RegionRegistrationEvents_RegionUnregistered;

                    // restore/show top-level window, if service is not shutting down
                    if (!mDisposing)
                    {
                        try
                        {
                            // Clearing removes the finished dialog's view; ShowDialog then
                            // navigates to any dialog left on the stack.
                            Navigator.Clear();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                }

                return result;
            }
            finally
            {
                registration.Dispose();
            }
        }

        #endregion
        #region Nested Types

        /// <summary>
        /// Pairs a dialog's view model with the frame that waits for it and the token that may
        /// cancel it, one per stack entry.
        /// </summary>
        private sealed class DialogInfo
        {
            private readonly IDialogViewModel mViewModel;
            private readonly IUIThreadSchedulerFrame mFrame;
            private readonly CancellationToken mCancellationToken;

            public DialogInfo(IDialogViewModel viewModel, IUIThreadSchedulerFrame frame, CancellationToken cancellationToken)
            {
                mViewModel = viewModel;
                mFrame = frame;
                mCancellationToken = cancellationToken;
            }

            public IDialogViewModel ViewModel { get { return mViewModel; } }
            public IUIThreadSchedulerFrame Frame { get { return mFrame; } }
            public CancellationToken CancellationToken { get { return mCancellationToken; } }
        }

        #endregion
    }
}
