/*
 * Init-only record carrying a toast's text, error flag and icon flag; Message defaults to empty.
 */
using System;
using Foundation.Annotations;

namespace Suite.Client.Presentation.ViewModels.Toasts {
    [UsedImplicitly]
    public record MessageToastParameters {
        public bool IsError { get; init; }

        public string Message { get; init; } = String.Empty;

        public bool ShowIcon { get; init; }
    }
}
