/*
 * A dialog view model that wraps a content view model and exposes submit and cancel commands built
 * from the given parameters. Submit validates content that supports validation, runs the optional
 * default action, then closes with true. Cancel runs the optional cancel action and closes with
 * false. For validation-aware content, a subscription on its IsValid value re-raises submit's
 * can-execute check so the default button follows the content's validity.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Validation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
  internal sealed class CriticalDialogViewModel : DialogViewModel, ICriticalDialogViewModel
  {
    private readonly IViewModel content;
    private readonly AsyncCommand defaultCommand;
    private readonly IAsyncPresentationCommand cancelCommand;
    private readonly CustomDialogButtonParameters defaultCommandParameters;
    private readonly CustomDialogButtonParameters cancelCommandParameters;
    private readonly string title;
    private readonly Foundation.Sdk.Presentation.ViewModels.Tracking.TrackingKey placement;
    private readonly bool showCancel;

    public CriticalDialogViewModel(CustomDialogParameters parameters)
    {
      Check.NotNull(parameters, nameof(parameters));

      this.content = parameters.Content;
      // CanSubmit is the can-execute check, so submit is disabled while validation-aware content
      // reports invalid.
      this.defaultCommand = new AsyncCommand(this.SubmitAsync, this.CanSubmit);
      this.cancelCommand = new AsyncCommand(this.CancelAsync, null);
      this.defaultCommandParameters = parameters.DefaultCommandParameters;
      this.cancelCommandParameters = parameters.CancelCommandParameters;
      this.title = parameters.Title;
      this.placement = parameters.Placement;
      this.showCancel = parameters.ShowCancel;
    }

    [Child]
    public IViewModel Content => this.content;

    public IAsyncPresentationCommand DefaultCommand => this.defaultCommand;

    public IAsyncPresentationCommand CancelCommand => this.cancelCommand;

    public CustomDialogButtonParameters DefaultCommandParameters => this.defaultCommandParameters;

    public CustomDialogButtonParameters CancelCommandParameters => this.cancelCommandParameters;

    public string Title => this.title;

    public Foundation.Sdk.Presentation.ViewModels.Tracking.TrackingKey Placement => this.placement;

    public bool ShowCancel => this.showCancel;

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
      // Content without IValidationAware yields no subscription at all.
      if (this.Content is IValidationAware validationAware)
        yield return validationAware.Bind(v => v.IsValid, this.defaultCommand.NotifyCanExecuteChanged);
    }

    private async Task SubmitAsync()
    {
      if (this.Content is IValidationAware validationAware)
      {
        // Validating first makes IsValid reflect the current input; if it is invalid, the method
        // returns without running the action or closing.
        validationAware.Validate();
        if (!validationAware.IsValid)
          return;
      }

      // Execute is optional. When set, it is awaited before Close, so the dialog stays open until
      // it finishes, and an exception from it skips Close.
      if (this.DefaultCommandParameters.Execute != null)
        await this.DefaultCommandParameters.Execute().ConfigureAwait(false);

      this.Close(true);
    }

    private async Task CancelAsync()
    {
      if (this.CancelCommandParameters.Execute != null)
        await this.CancelCommandParameters.Execute().ConfigureAwait(false);

      this.Close(false);
    }

    /// <summary>
    /// Content that is not validation-aware always allows submit.
    /// </summary>
    private bool CanSubmit() => !(this.Content is IValidationAware validationAware) || validationAware.IsValid;
  }
}
