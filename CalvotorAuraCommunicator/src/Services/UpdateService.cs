/*
 * Reads the engine's last update time and runs a live update download, turning the engine's
 * callback-based protocol into an awaitable result. DownloadUpdateAsync starts the update with a
 * status callback, then awaits a TaskCompletionSource that the callback completes. The callback
 * remembers the last SuccessError code it saw and, when code 21 arrives, maps that remembered code
 * to the final status. Cancellation asks the engine to stop the update and cancels the task only
 * if stopping succeeds.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using Microsoft.Extensions.Logging;
using static Foundation.Annotations.Check;

namespace Calvotor.Aura.Communicator.Services
{
    internal class UpdateService : IUpdateService
    {
        private readonly ILogger _logger;
        private readonly ICommunicationService _communicationService;

        public UpdateService(ILogger<UpdateService> logger, ICommunicationService communicationService)
        {
            NotNull(logger, nameof(logger));
            NotNull(communicationService, nameof(communicationService));

            _logger = logger;
            _communicationService = communicationService;
        }

        public DateTimeOffset GetLastUpdateDate()
        {
            var info = new LiveUpdateInfo();
            // The communication service fills info through the ref argument before its date string
            // is parsed.
            _communicationService.GetLastLiveUpdateDate(ref info);
            try
            {
                // A trailing space is appended to the engine's date string before exact parsing;
                // for example "03/15/2024 02:05:09 PM" becomes "03/15/2024 02:05:09 PM ", which the
                // parse allows. Parse errors are logged and rethrown.
                return DateTimeOffset.ParseExact(info.LastLiveUpdateDate + " ",
                    "MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.AllowTrailingWhite);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                _logger.LogError(e, "Failed to parse. Value {0}", info.LastLiveUpdateDate);
                throw;
            }
        }

        public async Task<UpdateDownloadStatus> DownloadUpdateAsync(CancellationToken token)
        {
            _logger.LogTrace(nameof(DownloadUpdateAsync));

            var option = new LiveUpdateOption {Internet = 1};

            int? lastSuccessError = null;
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the
            // thread that invokes StatusCallback when it calls TrySetResult.
            var taskSource = new TaskCompletionSource<UpdateDownloadStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Held in a local so the GC.KeepAlive below keeps the delegate reachable for as long
            // as the native side may still call it.
            NativeMethods.LiveUpdateStatusDelegate callback = StatusCallback;

            var result = _communicationService.StartLiveUpdate(callback, option);
            // Any result other than 1 is treated as failure and returns Error without registering
            // for cancellation or awaiting.
            if (result != 1)
            {
                _logger.LogError("StartLiveUpdate failed. Error code: {0}", result);
                return UpdateDownloadStatus.Error;
            }

            // If the token is already cancelled, Register runs CancelUpdate immediately; disposing
            // the registration stops a later cancellation from calling StopLiveUpdate after the
            // task has finished.
            using (token.Register(CancelUpdate))
            {
                // When CancelUpdate cancels the task, this await throws TaskCanceledException
                // instead of returning a status.
                var statusResult = await taskSource.Task.ConfigureAwait(false);
                _logger.LogInformation("{0}: Exiting.", statusResult);
                GC.KeepAlive(callback); // Make sure the callback doesn't get garbage collected...
                return statusResult;
            }

            void CancelUpdate()
            {
                _logger.LogTrace(nameof(CancelUpdate));

                // If stopping fails the task is left pending, so the await continues until the
                // callback delivers code 21.
                if (!_communicationService.StopLiveUpdate())
                {
                    _logger.LogError(nameof(_communicationService.StopLiveUpdate) + " failed");
                    return;
                }

                taskSource.TrySetCanceled(token);
            }

            void StatusCallback(LiveUpdateStatusData status)
            {
                _logger.LogTrace("StatusCallback: {Data}", status);

                var message = status.GetMessage();
                var updateType = status.UpdateStatus;

                // Example: callbacks with SuccessError 0 then 21 (UpdateStatus PatchUpdate) yield
                // PatchUpdate; 1 then 21 yields Error; 21 as the very first callback yields Error
                // with a log. The update type is read from the code-21 callback itself, not from
                // the earlier one, and callbacks after completion change nothing because the
                // TrySet calls then return false.
                if (status.SuccessError == 21)
                {
                    switch (lastSuccessError)
                    {
                        case 0:
                            taskSource.TrySetResult(GetDownloadType(updateType));
                            break;
                        case 1:
                            taskSource.TrySetResult(UpdateDownloadStatus.Error);
                            break;
                        case null:
                            _logger.LogError("Update Error: No success message received. Code: {0}", status.SuccessError);
                            taskSource.TrySetResult(UpdateDownloadStatus.Error);
                            break;
                        default:
                            _logger.LogError("Update Error: Invalid success message. Code: {0}", lastSuccessError);
                            taskSource.TrySetResult(UpdateDownloadStatus.Error);
                            break;
                    }
                }
                else
                    lastSuccessError = status.SuccessError;
            }

            // Only the three listed messages map to a download kind; any other value yields None
            // even after a successful sequence.
            UpdateDownloadStatus GetDownloadType(UpdateMessages e)
            {
                switch (e)
                {
                    case UpdateMessages.DbUpdate:
                        return UpdateDownloadStatus.DbUpdate;
                    case UpdateMessages.PatchUpdate:
                        return UpdateDownloadStatus.PatchUpdate;
                    case UpdateMessages.DbPatchUpdate:
                        return UpdateDownloadStatus.DbPatchUpdate;
                    default:
                        return UpdateDownloadStatus.None;
                }
            }
        }
    }
}
