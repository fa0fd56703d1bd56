/*
 * Shows the current application update to the UI and offers a command that opens the update
 * dialog. Each read-only property forwards to, or is derived from, the injected
 * IApplicationUpdate, and the subscriptions pair those properties with its State and Details. On
 * initialize the view model hides itself and then registers with the update registrar as an
 * IUpdateControl. Cleanup unregisters it, so the two calls bracket its lifetime.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Update;
using Suite.Client.Presentation.Update;
using Suite.Client.Update;
using Foundation.Bcl;
using Foundation.Common.Data;
using Foundation.Diagnostics;
using Foundation.Update;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class UpdateViewModel : ViewModel, IUpdateViewModel, IUpdateControl
    {
        private readonly IApplicationUpdate _applicationUpdate;

        private readonly IUIThreadScheduler _mainThreadScheduler;

        private readonly DelegateCommand _installCommand;

        private readonly IUpdateRegistrar _updateRegistrar;

        private readonly IApplicationUpdateDialogService _applicationUpdateDialogService;

        private bool _isVisible;

        public UpdateViewModel(
            IApplicationUpdate applicationUpdate,
            [NotNull] IUIThreadScheduler mainThreadScheduler,
            [NotNull] IUpdateRegistrar updateRegistrar,
            [NotNull] IApplicationUpdateDialogService applicationUpdateDialogService
        )
        {
            _applicationUpdate = Check.NotNull(applicationUpdate, nameof(applicationUpdate));
            _mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            _updateRegistrar = Check.NotNull(updateRegistrar, nameof(updateRegistrar));
            _applicationUpdateDialogService = Check.NotNull(applicationUpdateDialogService, nameof(applicationUpdateDialogService));

            // The command opens the dialog only while State is Available or Postponed; in any
            // other state, such as Downloading, it cannot execute.
            _installCommand = new DelegateCommand(() => _applicationUpdateDialogService.ShowDialog(), () => State == UpdateState.Available || State == UpdateState.Postponed);
        }

        public UpdateState State => _applicationUpdate.State;

        public UpdateDetails Details => _applicationUpdate.Details;

        /// <summary>
        /// True only for Downloading and Installing; an Available or Postponed update is not
        /// counted as in progress.
        /// </summary>
        public bool IsInProgress => State == UpdateState.Downloading || State == UpdateState.Installing;

        /// <summary>
        /// Any state except None counts as an existing update, Postponed included.
        /// </summary>
        public bool IsUpdateExists => State != UpdateState.None;

        public IPresentationCommand InstallCommand => _installCommand;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value, null, Hash.S("cBV19C84D3EC1BFED8F9387958E6DAFE2"));
        }

        protected override void OnInitialize()
        {
            // IsVisible is reset before registering, so the control is hidden at the moment it is
            // handed to the registrar.
            ResetToDefaults();

            _updateRegistrar.Register(this);
        }

        protected override void OnCleanup()
        {
            _updateRegistrar.Unregister(this);
        }

        /// <summary>
        /// State, IsInProgress and IsUpdateExists all derive from _applicationUpdate.State, so each
        /// is paired with it; Details is paired with its own source.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => _applicationUpdate.State, () => State);
            yield return Bind(() => _applicationUpdate.State, () => IsInProgress);
            yield return Bind(() => _applicationUpdate.State, () => IsUpdateExists);
            // The install command's can-execute result depends on State, so on a state change its
            // re-evaluation is passed to the main-thread scheduler instead of being raised
            // directly.
            yield return Bind(() => _applicationUpdate.State, () =>
            {
                _mainThreadScheduler.Invoke(_installCommand.NotifyCanExecuteChanged);
            });
            yield return Bind(() => _applicationUpdate.Details, () => Details);
        }

        private void ResetToDefaults()
        {
            IsVisible = false;
        }
    }
}
