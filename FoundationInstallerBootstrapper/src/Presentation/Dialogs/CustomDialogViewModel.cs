/*
 * View model behind a custom dialog: it exposes the content, title, placement and both button
 * descriptions from CustomDialogParameters, and it provides the two commands. When the content
 * takes part in validation, the default command is disabled while the content is invalid and is
 * re-evaluated whenever IsValid changes. Only valid or non-validating content closes the dialog
 * with true, while cancel closes it with false.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Validation;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    internal sealed class CustomDialogViewModel : DialogViewModel, ICustomDialogViewModel
    {
        private readonly DelegateCommand _defaultCommand;

        public CustomDialogViewModel(CustomDialogParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            Content = parameters.Content;
            // Kept as a DelegateCommand field so that NotifyCanExecuteChanged can be called on it
            // from the validation subscription.
            _defaultCommand = new DelegateCommand(DefaultCommandExecuted, CanExecuteDefaultCommand);
            CancelCommand = new DelegateCommand(() => Close(false));
            DefaultCommandParameters = parameters.DefaultCommandParameters;
            CancelCommandParameters = parameters.CancelCommandParameters;
            Title = parameters.Title;
            Placement = parameters.Placement;
            ShowCancel = parameters.ShowCancel;
        }

        [Child]
        public IViewModel Content { get; }

        public IPresentationCommand DefaultCommand => _defaultCommand;
        public IPresentationCommand CancelCommand { get; }
        public CustomDialogButtonParameters DefaultCommandParameters { get; }
        public CustomDialogButtonParameters CancelCommandParameters { get; }
        public string Title { get; }
        public TrackingKey Placement { get; }
        public bool ShowCancel { get; }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            if (Content is IValidationAware validationAware)
            {
                // Each change of IsValid re-queries CanExecuteDefaultCommand; without this binding
                // the button's enabled state would go stale.
                yield return validationAware.Bind(aware => aware.IsValid, _defaultCommand.NotifyCanExecuteChanged);
            }
        }

        private void DefaultCommandExecuted()
        {
            if (Content is IValidationAware validationAware)
            {
                // Validation runs again on click even though CanExecute already checked IsValid,
                // so the close decision rests on a fresh result; an invalid result leaves the
                // dialog open.
                validationAware.Validate();
                if (!validationAware.IsValid)
                {
                    return;
                }
            }
            Close(true);
        }

        private bool CanExecuteDefaultCommand()
        {
            // True for content that is not IValidationAware, or that is and reports IsValid true.
            return Content is not IValidationAware { IsValid: false };
        }
    }
}
