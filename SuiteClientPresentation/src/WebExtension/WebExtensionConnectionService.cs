/*
 * Runs a one-time local handshake with a browser extension. It opens an HTTP listener on a
 * loopback port and, if the user is signed in, asks them to confirm. It then waits for one
 * WebSocket connection, expects an empty JSON object as a ping, and replies with either the elite
 * token and device hash or the same empty object. A one-minute budget covers both the confirmation
 * dialog and the wait, and the dialog's time is subtracted from what the listener gets. A flag
 * makes repeat calls return at once until the running call clears it, and timeouts and handshake
 * errors are shown as toasts.
 */
using Foundation.Annotations;
using Foundation.Common.Threading;
using Newtonsoft.Json;
using NLog;
using Suite.Client.Account;
using Suite.Common.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using System;
using System.Globalization;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Suite.Client.Presentation.WebExtension
{
    internal sealed class WebExtensionConnectionService : IWebExtensionConnectionService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IEliteStatusService _eliteStatusService;
        private readonly IEliteDeviceHashService _eliteDeviceHashService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IMessageToastService _messageToastService;
        private readonly IAuthStateService _authStateService;
        /// <summary>
        /// Set to one minute in the constructor and shared by the confirmation dialog and the wait
        /// for the extension.
        /// </summary>
        private readonly TimeSpan _listenerTimeout;
        
        /// <summary>
        /// Used to ensure there is only ever maximum of 1 socket open
        /// </summary>
        private bool _socketOpen;

        public WebExtensionConnectionService(
            IEliteStatusService eliteStatusService,
            IEliteDeviceHashService eliteDeviceHashService,
            IMessageDialogService messageDialogService,
            IMessageToastService messageToastService,
            IAuthStateService authStateService)
        {
            _listenerTimeout = TimeSpan.FromMinutes(1);
            Check.NotNull(eliteStatusService, nameof(eliteStatusService));
            Check.NotNull(eliteDeviceHashService, nameof(eliteDeviceHashService));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(authStateService, nameof(authStateService));
            
            _eliteStatusService = eliteStatusService;
            _eliteDeviceHashService = eliteDeviceHashService;
            _messageDialogService = messageDialogService;
            _messageToastService = messageToastService;
            _authStateService = authStateService;
        }

        /// <summary>
        /// Returns immediately while the flag is set. Timeouts and handshake errors are caught and
        /// reported here, but an exception from adding the prefix or starting the listener
        /// propagates after the outer finally block.
        /// </summary>
        public async Task SendCredentials()
        {
            HttpListener listener;
            if (!_socketOpen)
            {
                _socketOpen = true;
                listener = new HttpListener();
            }
            else
            {
                return;
            }

            try
            {
                // The extension must connect to this fixed loopback address and port, and
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add("http://127.0.0.1:41373/");
                listener.Start();

                try
                {
                    // Records the start time so the time spent in the dialog can be taken from the
                    // listener's share of the budget.
                    var addListenerTimeSpan = DateTime.Now;
                    // This token cancels once the one-minute timeout passes and is given to both
                    // the dialog and the handshake.
                    using (var timeoutTokenSource = new CancellationTokenSource(_listenerTimeout))
                    {
                        var authorized = false;
                        // Only signed-in users are asked. Otherwise authorized stays false, and
                        // the extension gets the empty ping back instead of credentials.
                        if (_authStateService.AuthState.IsAuthorized())
                        {
                            authorized = _messageDialogService.ShowDialog(
                                Resources.DeepLinkWebExtension_Title, 
                                string.Format(CultureInfo.CurrentCulture, Resources.DeepLinkWebExtension_SubTitle),
                                "WebExtensionConfirmationConfirm", new CustomDialogButtonParameters(
                                    Resources.DeepLinkSignOutDialog_Confirm,
                                    "DeepLinkSignOutDialogConfirm"
                                ),
                                new CustomDialogButtonParameters(
                                    Resources.DeepLinkSignOutDialog_Cancel,
                                    "DeepLinkSignOutDialogCancel"
                                ), timeoutTokenSource.Token);
                            // If the dialog was ended by the timeout, the wait for the extension
                            // is skipped and the outer handler shows the could-not-connect toast.
                            timeoutTokenSource.Token.ThrowIfCancellationRequested();
                            if (!authorized)
                            {
                                _messageToastService.Show(
                                    Resources.WebExtensionConnection_ToastNotConfirmed, true,
                                    "WebExtensionConnectionToastNotConfirmed", false);
                            }
                        }

                        // For example, if the dialog stayed open for 40 seconds, the listener is
                        // left 20 of the 60 seconds.
                        var timeLeftForHttpListener =
                            _listenerTimeout - (DateTime.Now - addListenerTimeSpan);
                        // The handshake task and a delay for the remaining time are passed
                        // together with the timeout token. The delay sets a deadline counted from
                        // when the dialog closed, not from when the listener started.
                        await TaskServices.WhenAnyCancelRest(new Func<CancellationToken, Task>[]
                        {
                            token => Task.Run(async () =>
                            {
                                try
                                {
                                    token.ThrowIfCancellationRequested();
                                    // GetContextAsync takes no token, so this wait ends only when
                                    // a request arrives or the listener is stopped in the finally
                                    // block.
                                    var context = await listener.GetContextAsync().ConfigureAwait(false);

                                    // A request that is not a WebSocket upgrade gets no reply
                                    // here, and the task ends without an error.
                                    if (context.Request.IsWebSocketRequest)
                                    {
                                        var webSocketContext =
                                            await context.AcceptWebSocketAsync(subProtocol: null).ConfigureAwait(false);
                                        var webSocket = webSocketContext.WebSocket;
                                        token.ThrowIfCancellationRequested();

                                        if (webSocket.State == WebSocketState.Open)
                                        {
                                            // Only one ReceiveAsync is made, so a message longer
                                            // than 1024 bytes is read in part and then fails the
                                            // content check.
                                            var responseFromExtensionBuffer = new byte[1024];
                                            var receiveResultFromExtension = await webSocket
                                                .ReceiveAsync(new ArraySegment<byte>(responseFromExtensionBuffer),
                                                    token).ConfigureAwait(false);
                                            // Serializing an empty anonymous object gives "{}". It
                                            // is both the expected ping and the reply sent when
                                            // the user did not confirm.
                                            var jsonPingMessage = JsonConvert.SerializeObject(new { });
                                            // Message of correct type received from extension.
                                            if (receiveResultFromExtension.MessageType ==
                                                WebSocketMessageType.Text)
                                            {
                                                // Only the bytes actually received are decoded, and
                                                // the match is exact, so "{ }" or trailing
                                                // whitespace is rejected.
                                                if (Encoding.UTF8.GetString(responseFromExtensionBuffer, 0,
                                                        receiveResultFromExtension.Count) != jsonPingMessage)
                                                {
                                                    throw new InvalidOperationException(
                                                        "Received wrong contents from extension");
                                                }
                                            }
                                            else
                                            {
                                                throw new InvalidOperationException(
                                                    "Received wrong type of message from extension");
                                            }

                                            string credentialJsonString;
                                            // The credentials are fetched and sent only when a
                                            // signed-in user confirmed the dialog.
                                            if (authorized)
                                            {
                                                var eliteStatusInfo =
                                                    await _eliteStatusService.GetEliteStatus().ConfigureAwait(false);

                                                var deviceHash =
                                                    await _eliteDeviceHashService.GetDeviceHash().ConfigureAwait(false);

                                                // Checks the token again after the two service calls
                                                // so that nothing is sent once the timeout has
                                                // passed.
                                                token.ThrowIfCancellationRequested();

                                                // ReSharper disable once StringLiteralTypo
                                                credentialJsonString = JsonConvert.SerializeObject(new
                                                {
                                                    eliteToken = eliteStatusInfo.EliteToken,
                                                    deviceHash = deviceHash
                                                });
                                            }
                                            else
                                            {
                                                credentialJsonString = jsonPingMessage;
                                            }

                                            var textToSendToExtension = Encoding.UTF8.GetBytes(credentialJsonString);
                                            var sendResultToExtension = new ArraySegment<byte>(textToSendToExtension);

                                            // endOfMessage is true, so the whole payload goes out
                                            // as one complete text message.
                                            await webSocket.SendAsync(sendResultToExtension,
                                                    WebSocketMessageType.Text, true, token)
                                                .ConfigureAwait(false);
                                        }

                                        token.ThrowIfCancellationRequested();
                                        // CancellationToken.None keeps the closing handshake from
                                        // being cut short by the timeout token.
                                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure,
                                            "Closing websocket", CancellationToken.None).ConfigureAwait(false);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // Cancellations are passed on unchanged so the outer handler
                                    // treats them as a timeout, not as an unknown error.
                                    throw;
                                }
                                catch (Exception e)
                                {
                                    // Any other failure, such as a wrong ping, shows the
                                    // unknown-error toast and is rethrown as
                                    // InvalidOperationException with the same message, which the
                                    // outer handler logs.
                                    _messageToastService.Show(Resources.WebExtensionConnection_ToastUnknownError, true,
                                        "WebExtensionConnectionUnknownError", false);
                                    throw new InvalidOperationException(e.Message);
                                }
                            }, token),
                            token =>
                            {
                                return Task.Delay(timeLeftForHttpListener, token);
                            }
                        }, timeoutTokenSource.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Reached both when the dialog times out and when the handshake is cancelled
                    // by the timeout token.
                    Logger.Error("Timeout when reading from shell");
                    _messageToastService.Show(Resources.WebExtensionConnection_ToastCouldNotConnect,
                        true, "WebExtensionConnectionCouldNotConnect", false);
                }
                catch (InvalidOperationException e)
                {
                    Logger.Error(e);
                }
                finally
                {
                    // Stopping the listener ends a GetContextAsync that is still waiting, and
                    // clearing the flag lets the next call start a new handshake.
                    listener?.Abort();
                    _socketOpen = false;
                }
            }
            finally
            {
                // This also runs when adding the prefix or starting the listener throws, so the
                // port is released and the flag cleared before the exception leaves the method.
                listener?.Close();
                _socketOpen = false;
            }
        }
    }
}
