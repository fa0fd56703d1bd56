/*
 * Shows a dialog described by CustomDialogParameters. Each Show method asks a factory for a new
 * dialog view model, passing the parameters as an explicit dependency, then gives that view model
 * to the dialog service and returns the service's boolean result. The ordinary and critical paths
 * differ only in which factory builds the view model. The parameters' IsCriticalAction flag is not
 * read here, so the caller chooses the method.
 */
using System.Threading;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;

namespace Suite.Client.Presentation.ViewModels.Dialogs;

/// <summary>
/// Презентер диалогов
/// </summary>
internal sealed class CustomDialogPresenter : ICustomDialogPresenter
{
    private readonly IDialogService _dialogService;
    private readonly IFactory<ICustomDialogViewModel> _customDialogFactory;
    private readonly IFactory<ICriticalDialogViewModel> _criticalDialogFactory;

    /// <summary>
    /// Конструктор класса <see cref="CustomDialogPresenter"/>.
    /// </summary>
    /// <param name="dialogService">Сервис диалогов.</param>
    /// <param name="customDialogFactory">Фабрика создания модели представления диалога.</param>
    /// <param name="criticalDialogFactory">Фабрика создания модели представления диалога критического действия.</param>
    public CustomDialogPresenter(
        IDialogService dialogService,
        IFactory<ICustomDialogViewModel> customDialogFactory,
        IFactory<ICriticalDialogViewModel> criticalDialogFactory
    )
    {
        Check.NotNull(dialogService, nameof(dialogService));
        Check.NotNull(customDialogFactory, nameof(customDialogFactory));
        Check.NotNull(criticalDialogFactory, nameof(criticalDialogFactory));

        _dialogService = dialogService;
        _customDialogFactory = customDialogFactory;
        _criticalDialogFactory = criticalDialogFactory;
    }

    /// <inheritdoc/>
    public bool ShowDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default)
    {
        // A new view model is created on every call, and the parameters are not checked here
        // before they reach the factory.
        var dialog = _customDialogFactory.Create(ExplicitDependency.From(parameters));
        return _dialogService.ShowDialog(dialog, cancellationToken);
    }

    /// <inheritdoc/>
    public bool ShowCriticalDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default)
    {
        // Only the factory differs from ShowDialog, so the critical behaviour comes from the view
        // model type, not from IsCriticalAction.
        var dialog = _criticalDialogFactory.Create(ExplicitDependency.From(parameters));
        return _dialogService.ShowDialog(dialog, cancellationToken);
    }
}
