/*
 * Signatures card state: outdated and updating flags, status text, a nullable update date, and an
 * asynchronous update command.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface ISignaturesCardViewModel : IViewModel
    {
        bool IsOutdated { get; }

        bool IsUpdating { get; }

        string StatusText { get; }

        DateTimeOffset? UpdateDate { get; }

        IAsyncPresentationCommand UpdateCommand { get; }
    }
}
