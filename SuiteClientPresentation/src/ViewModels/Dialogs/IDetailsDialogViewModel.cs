/*
 * Backs a details dialog with message text, a learn-more command with its target Uri, and a
 * SuitePartner value.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Account;
using System;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface IDetailsDialogViewModel : IViewModel
    {
        string Message { get; }

        IPresentationCommand LearnMoreCommand { get; }

        SuitePartner Partner { get; }

        Uri LearnMoreUrl { get; }
    }
}
