/*
 * Backs a repair screen with a back command and one command for each of three repair fixes. Each
 * fix command can run only while its fix reports CanFix. Subscriptions watch each CanFix and
 * re-raise that command's CanExecuteChanged through the UI thread scheduler. Running a fix command
 * first shows a confirmation dialog with a newly created view model. The fix is applied only when
 * the dialog returns true, and the machine reboots if the fix asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Foundation.Annotations;
using Foundation.Common.Power;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Suite.Diagnostics.Presentation.ViewModels.Dialogs;
using Suite.Diagnostics.Services.Repair;

namespace Suite.Diagnostics.Presentation.ViewModels;

internal sealed class RepairViewModel : ViewModel, IRepairViewModel
{
    private readonly IServicesPipeTimeoutFix _servicesPipeTimeoutFix;
    private readonly IRebootRequiredFix _rebootRequiredFix;
    private readonly IOnlineSecurityFix _onlineSecurityFix;

    private readonly IUIThreadScheduler _mainThreadScheduler;
    private readonly IDialogService _dialogService;
    private readonly IFactory<IRepairConfirmDialogViewModel> _confirmDialogFactory;

    private readonly RelayCommand _fixServicesPipeTimeoutCommand;
    private readonly RelayCommand _fixRebootRequiredCommand;
    private readonly RelayCommand _fixOnlineSecurityCommand;
    private readonly RelayCommand _backCommand;

    public RepairViewModel(
        INavigationService navigationService,
        IServicesPipeTimeoutFix servicesPipeTimeoutFix,
        IRebootRequiredFix rebootRequiredFix,
        IOnlineSecurityFix onlineSecurityFix,
        IUIThreadScheduler mainThreadScheduler,
        IDialogService dialogService,
        IFactory<IRepairConfirmDialogViewModel> confirmDialogFactory)
    {
        // The guards run before any field is set, so a missing dependency fails construction
        // instead of surfacing later inside a command.
        Check.NotNull(navigationService, nameof(navigationService));
        Check.NotNull(servicesPipeTimeoutFix, nameof(servicesPipeTimeoutFix));
        Check.NotNull(rebootRequiredFix, nameof(rebootRequiredFix));
        Check.NotNull(onlineSecurityFix, nameof(onlineSecurityFix));
        Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
        Check.NotNull(dialogService, nameof(dialogService));
        Check.NotNull(confirmDialogFactory, nameof(confirmDialogFactory));

        _servicesPipeTimeoutFix = servicesPipeTimeoutFix;
        _rebootRequiredFix = rebootRequiredFix;
        _onlineSecurityFix = onlineSecurityFix;

        _mainThreadScheduler = mainThreadScheduler;
        _dialogService = dialogService;
        _confirmDialogFactory = confirmDialogFactory;

        // The navigation service is captured only by this lambda and is not kept in a field.
        _backCommand = new RelayCommand(_ => navigationService.NavigateBack());
        _fixServicesPipeTimeoutCommand = CreateCommand(_servicesPipeTimeoutFix);
        _fixRebootRequiredCommand = CreateCommand(_rebootRequiredFix);
        _fixOnlineSecurityCommand = CreateCommand(_onlineSecurityFix);

    }

    public System.Windows.Input.ICommand BackCommand => _backCommand;

    public System.Windows.Input.ICommand FixServicesPipeTimeoutCommand => _fixServicesPipeTimeoutCommand;

    public System.Windows.Input.ICommand FixRebootRequiredCommand => _fixRebootRequiredCommand;

    public System.Windows.Input.ICommand FixOnlineSecurityCommand => _fixOnlineSecurityCommand;

    /// <summary>
    /// The predicate reads CanFix afresh on every query. FixCore matches the synchronous overload,
    /// so IsBusy stays true for the whole FixCore call, including the time the dialog is open.
    /// </summary>
    private RelayCommand CreateCommand(IRepairFix fix)
        => new(_ => FixCore(fix), () => fix.CanFix);

    private void FixCore(IRepairFix fix)
    {
        // A new dialog view model is made for each attempt, so no state carries over from an
        // earlier confirmation.
        var dialog = _confirmDialogFactory.Create();
        if (_dialogService.ShowDialog(dialog))
        {
            // The fix reports through the out value whether a reboot is needed. For example, when
            // it reports true, Reboot(true) is called right after the fix returns.
            fix.Fix(out var rebootRequired);
            if (rebootRequired)
                ShutdownHelper.Reboot(true);
        }
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // Each binding pairs one fix's CanFix with its own command. The command's UpdateCanExecute
        // is invoked through the UI thread scheduler.
        yield return Bind(() => _servicesPipeTimeoutFix.CanFix, () => _mainThreadScheduler.Invoke(() => _fixServicesPipeTimeoutCommand.UpdateCanExecute()));
        yield return Bind(() => _rebootRequiredFix.CanFix, () => _mainThreadScheduler.Invoke(() => _fixRebootRequiredCommand.UpdateCanExecute()));
        yield return Bind(() => _onlineSecurityFix.CanFix, () => _mainThreadScheduler.Invoke(() => _fixOnlineSecurityCommand.UpdateCanExecute()));
    }
}
