/*
 * Describes one toast for the toast service: the view model to show, whether it is an error, and
 * its tracking placement, all fixed at construction. The same object also serves as the channel
 * for closing the toast, because RequestHide raises HideRequested for whoever has subscribed.
 */
using System;
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts {
    [PublicAPI]
    public sealed class ToastParameters {
        public event EventHandler? HideRequested;

        private readonly IViewModel _content;

        public IViewModel Content => _content;

        private readonly bool _isError;

        public bool IsError => _isError;

        private readonly TrackingKey _placement;

        public TrackingKey Placement => _placement;

        public ToastParameters(IViewModel content, bool isError, TrackingKey placement) {
            Check.NotNull(content, nameof(content));
            Check.NotNull(placement, nameof(placement));
            _content = content;
            _isError = isError;
            _placement = placement;
        }

        /// <summary>
        /// With no subscriber, the call does nothing.
        /// </summary>
        public void RequestHide() {
            HideRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
