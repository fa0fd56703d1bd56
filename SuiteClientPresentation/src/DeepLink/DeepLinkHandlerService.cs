/*
 * Receives deep-link URIs from the static DeepLinkHandler.UriArrived event, moves each onto the UI
 * thread, and dispatches it by path prefix under the malectron scheme. Initialize subscribes to
 * the event, and Dispose unsubscribes at most once. A connect link carries a base64 UTF-8 email,
 * which is checked against the signed-in premium account before it is handed on. Install and
 * activate links pass their decoded codes to callbacks that consumers assign. A connectExtension
 * link sends credentials to the web extension.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using NLog;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.WebExtension;
using Suite.Common.DeepLinkIPC;

namespace Suite.Client.Presentation.DeepLink
{
    /// <summary>
    /// Lives in a container scope; between Initialize and Dispose it reacts to every URI raised by
    /// DeepLinkHandler.
    /// </summary>
    public sealed class DeepLinkHandlerService : IDeepLinkHandlerService, IContainerScopeService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IAuthStateService _authStateService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IAuthControlService _authControlService;
        private readonly IEliteStatusService _eliteStatusService;
        /// <summary>
        /// Used only to run HandleDeepLink on the UI thread instead of the thread that raised
        /// UriArrived.
        /// </summary>
        private readonly IUIThreadScheduler _mainThreadScheduler;
        private readonly IWebExtensionConnectionService _webExtensionConnectionService;

        public DeepLinkHandlerService(
            IAuthStateService authStateService,
            IMessageDialogService messageDialogService,
            IAuthControlService authControlService,
            IEliteStatusService eliteStatusService,
            IUIThreadScheduler mainThreadScheduler,
            IWebExtensionConnectionService webExtensionConnectionService)
        {
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(authControlService, nameof(authControlService));
            Check.NotNull(eliteStatusService, nameof(eliteStatusService));
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            Check.NotNull(webExtensionConnectionService, nameof(webExtensionConnectionService));

            _authStateService = authStateService;
            _messageDialogService = messageDialogService;
            _authControlService = authControlService;
            _eliteStatusService = eliteStatusService;
            _mainThreadScheduler = mainThreadScheduler;
            _webExtensionConnectionService = webExtensionConnectionService;
        }

        /// <summary>
        /// Consumers assign these callbacks; when one is null at dispatch time, the matching link
        /// is silently dropped, except that email activation waits for a while for its handler.
        /// </summary>
        public Action<string>? OnLoginCodeActivation { get; set; }
        public Action<string>? OnEmailActivation { get; set; }
        public Action<string>? OnLicenseActivation { get; set; }
        public Action<string>? OnSharedLicenseActivation { get; set; }

        /// <summary>
        /// Handler for DeepLinkHandler.UriArrived; e.Value is the raw URI string.
        /// </summary>
        private void OnArrived(object sender, ValueEventArgs<string> e)
        {
            try
            {
                // Only exceptions thrown synchronously by Invoke are caught here; failures while
                // handling the link are logged inside HandleDeepLink itself.
                _mainThreadScheduler.Invoke(() => HandleDeepLink(e.Value));
            }
            catch (Exception exc)
            {
                Logger.Error("DeepLinkUriArrived OnArrived ERROR, uri: ");
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Callers cannot await this method, so parsing, decoding and callback failures are logged
        /// in the catch below rather than returned.
        /// </summary>
        public async void HandleDeepLink(string deepLink)
        {
            // This check runs before the try, so a null link throws to the caller instead of being
            // logged.
            Check.NotNull(deepLink, nameof(deepLink));

            try
            {
                // Every link of the program's scheme is dispatched below: connect, install,
                // activate and connectExtension.
                if (deepLink.StartsWith("malectron:///"))
                {
                    var protocol = "malectron:///connect/";
                    if (deepLink.StartsWith(protocol))
                    {
                        var bytes = Convert.FromBase64String(deepLink.Replace(protocol, string.Empty));
                        var emailWithSignature = Encoding.UTF8.GetString(bytes);
                        await VerifyEmail(emailWithSignature);
                    }
                    else
                    {
                        var installProtocol = "malectron:///install/";
                        if (deepLink.StartsWith(installProtocol))
                        {
                            var bytes = Convert.FromBase64String(deepLink.Replace(installProtocol, string.Empty));
                            var code = Encoding.UTF8.GetString(bytes);
                            OnLoginCodeActivation?.Invoke(code);
                        }
                        else
                        {
                            var activateProtocol = "malectron:///activate/";
                            if (deepLink.StartsWith(activateProtocol))
                            {
                                var bytes = Convert.FromBase64String(deepLink.Replace(activateProtocol, string.Empty));
                                var code = Encoding.UTF8.GetString(bytes);
                                // Only an exact match with this fixed string selects the
                                // shared-license callback; every other decoded code goes to
                                // OnLicenseActivation.
                                if (code == "SHARED_LICENSE_CODE_PLACEHOLDER") //shared license
                                {
                                    OnSharedLicenseActivation?.Invoke(code);
                                }
                                else
                                {
                                    OnLicenseActivation?.Invoke(code);
                                }
                            }
                            else
                            {
                                var extensionProtocol = "malectron:///connectExtension/";
                                // Scheme links whose path matches none of the four prefixes fall
                                // through and are ignored.
                                if (deepLink.StartsWith(extensionProtocol))
                                {
                                    await _webExtensionConnectionService.SendCredentials();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("DeepLinkUriArrived OnArrived ERROR, uri: ");
                Logger.Error(e);
            }
        }

        /// <summary>
        /// For a premium subscription the email is compared, ignoring case, with the elite-status
        /// login. If they match, only an informational dialog is shown and no activation happens.
        /// If they differ, a confirm or cancel dialog is shown, and only a confirmation leads to
        /// sign-out and activation. Non-premium users go straight to activation.
        /// </summary>
        private async Task VerifyEmail(string email)
        {
            if (_authStateService.AuthState.Subscription.IsPremium)
            {
                var eliteStatus = await _eliteStatusService.GetEliteStatus();
                if (string.Equals(eliteStatus.Login, email, StringComparison.OrdinalIgnoreCase))
                {
                    _messageDialogService.ShowDialog(
                        Resources.DeepLinkSignedDialog_Title,
                        string.Format(CultureInfo.CurrentCulture, Resources.DeepLinkSignedDialog_SubTitle, email),
                        TrackingKeys.DEEP_LINK_CHANGE_ACCOUNT_WARNING_MODAL_DISPLAYED,
                        new CustomDialogButtonParameters(Resources.DeepLinkSignedDialog_Confirm, TrackingKeys.DEEP_LINK_CHANGE_ACCOUNT_CONFIRMATION_DISPLAYED));
                }
                else
                {
                    // ShowDialog returning true is treated as the confirm button; cancelling
                    // leaves the current account signed in and drops the email.
                    if (_messageDialogService.ShowDialog(
                        Resources.DeepLinkSignOutDialog_Title,
                        string.Format(CultureInfo.CurrentCulture, Resources.DeepLinkSigOutDialog_SubTitle, email),
                        TrackingKeys.DEEP_LINK_CHANGE_ACCOUNT_WARNING_MODAL_DISPLAYED,
                        new CustomDialogButtonParameters(Resources.DeepLinkSignOutDialog_Confirm, TrackingKeys.DEEP_LINK_CHANGE_ACCOUNT_CONFIRMATION_DISPLAYED),
                        new CustomDialogButtonParameters(Resources.DeepLinkSignOutDialog_Cancel, TrackingKeys.DEEP_LINK_CHANGE_ACCOUNT_CANCEL)))
                    {
                        // Sign-out is awaited before activation so that the email handler runs
                        // only after the previous account is gone.
                        await _authControlService.SignOutAsync().ConfigureAwait(false);
                        await WaitOnlineAuthentication(email);
                    }
                }
            }
            else
            {
                await WaitOnlineAuthentication(email);
            }
        }

        private async Task WaitOnlineAuthentication(string email)
        {
            // Polls once per second for up to 8 tries, so if no handler has been assigned after
            // about 8 seconds the email is discarded. If the handler is already set, no delay
            // occurs.
            var retries = 8;
            while (retries > 0 && OnEmailActivation == null)
            {
                await Task.Delay(1000);
                retries--;
            }
            OnEmailActivation?.Invoke(email);
        }

        /// <summary>
        /// _disposedValue makes this take effect only once; passing false marks the instance closed
        /// without removing the event subscription.
        /// </summary>
        private void OnClosed(bool isUnregisterParams)
        {
            if (!_disposedValue)
            {
                if (isUnregisterParams)
                {
                    // Because UriArrived is static, this removal is what stops the event from
                    // keeping this instance reachable and invoking it.
                    DeepLinkHandler.UriArrived -= OnArrived;
                }
                _disposedValue = true;
            }
        }

        #region IDisposable Support
        private bool _disposedValue = false;

        /// <summary>
        /// Runs OnClosed with unsubscription, so after Dispose no further deep links reach this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            OnClosed(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Must be called before any links are received; each call adds one subscription to the
        /// static event.
        /// </summary>
        public void Initialize()
        {
            DeepLinkHandler.UriArrived += OnArrived;
        }
    }
}
