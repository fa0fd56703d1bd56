/*
 * Fetches the machine's public IP information through two interchangeable services built on
 * IPInformationServiceBase, each supplying RequestIPInformationAsync. One service only watches
 * connectivity events: after a change it performs a single DNS lookup, and every request ends in
 * IPInformationException. The other runs curl.exe against an endpoint built from the base class's
 * BaseIpInfoEndpoint and CreateRelativeRequestUri, and parses the JSON curl prints. Its failures,
 * other than cancellation and disposal, reach callers as IPInformationException with the
 * underlying error as inner exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Process;
using Foundation.Common.Serialization;
using Foundation.Composition;
using NLog;

namespace Foundation.Networking.Web
{
    [Serializable]
    public class IPInformationException : Exception
    {
        public IPInformationException() { }
        public IPInformationException(string message) : base(message) { }
        public IPInformationException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal sealed class IPInformationMagicService : IPInformationServiceBase, IInitializable
    {
        private readonly INetworkEvents networkEvents;

        /// <summary>
        /// Set by the connectivity handler and cleared by the next request, so several changes
        /// between requests produce one DNS lookup.
        /// </summary>
        private bool connectivityHasChanged;

        public IPInformationMagicService(INetworkEvents networkEvents)
        {
            networkEvents.NotNull(nameof(networkEvents));
            this.networkEvents = networkEvents;
        }

        /// <summary>
        /// Subscription happens only here, so the flag stays false until Initialize runs; both
        /// Dispose and DisposeAsync unsubscribe before disposing the base.
        /// </summary>
        public void Initialize()
        {
            networkEvents.ConnectivityChanged += HandleConnectivityChanged;
        }

        public override void Dispose()
        {
            networkEvents.ConnectivityChanged -= HandleConnectivityChanged;
            base.Dispose();
        }

        public override ValueTask DisposeAsync()
        {
            networkEvents.ConnectivityChanged -= HandleConnectivityChanged;
            return base.DisposeAsync();
        }

        private void HandleConnectivityChanged(object sender, EventArgs e)
        {
            connectivityHasChanged = true;
        }

        /// <summary>
        /// The method has no return path: every call ends by throwing IPInformationException, after
        /// a DNS lookup only when connectivity changed since the previous call.
        /// </summary>
        protected override async Task<IPInformation> RequestIPInformationAsync(CancellationToken cancellationToken)
        {
            if (connectivityHasChanged)
            {
                // Cleared before the lookup, so a failing lookup is not retried on the next
                // request; its exception is swallowed by the empty catch.
                connectivityHasChanged = false;

                try
                {
                    await Dns.GetHostEntryAsync("icanhazip.com").ConfigureAwait(false);
                }
                catch { }
            }

            throw new IPInformationException();
        }
    }

    internal sealed class IPInformationPSService : IPInformationServiceBase
    {
        private static readonly ILogger Logger;
        private static readonly TimeSpan timeout;
        private readonly IProcessManager processManager;

        static IPInformationPSService()
        {
            Logger = LogManager.GetCurrentClassLogger();
            timeout = TimeSpan.FromSeconds(30);
        }

        public IPInformationPSService(IProcessManager processManager)
        {
            processManager.NotNull(nameof(processManager));
            this.processManager = processManager;
        }

        protected override async Task<IPInformation> RequestIPInformationAsync(CancellationToken cancellationToken)
        {
            return await StartProcessAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// curl's exit code stands in for a status here: exit code 7 gives "Unexpected status code
        /// '7'.", later wrapped in IPInformationException.
        /// </summary>
        private static void CheckHttpStatusCode(int exitCode)
        {
            if (exitCode != 0)
            {
                throw new HttpRequestException(string.Format("Unexpected status code '{0}'.", exitCode));
            }
        }

        private async Task<IPInformation> StartProcessAsync(CancellationToken token)
        {
            try
            {
                Uri relativeRequestUri = CreateRelativeRequestUri();
                var requestUri = new Uri(BaseIpInfoEndpoint, relativeRequestUri);
                // Quoting keeps the URI a single command-line argument; --silent hides curl's
                // progress output and -4 limits it to IPv4.
                string uriString = string.Format("\"{0}\"", requestUri);
                var processStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "curl.exe",
                    Arguments = "--silent " + uriString + " -4",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                using (IProcess process = processManager.Start(processStartInfo))
                {
                    if (process == null)
                    {
                        Logger.Error("Could not start 'curl' process to request IP information.");
                        throw new InvalidOperationException("Process not started.");
                    }

                    // Cancelling kills curl, which makes the blocking WaitForExit below return
                    // early; disposing the registration at block end stops later cancellations
                    // from reaching the disposed process. Kill errors are logged, not thrown back
                    // to the caller of Cancel.
                    using (token.Register(() =>
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Could not kill 'curl' process.");
                        }
                    }))
                    {
                        // Blocks the calling thread for up to 30000 ms; a timeout becomes
                        // TimeoutException and is then wrapped.
                        if (!process.WaitForExit((int) timeout.TotalMilliseconds))
                        {
                            throw new TimeoutException();
                        }

                        // After a kill the process has exited, so this turns cancellation into
                        // OperationCanceledException, which the catch filter lets through
                        // unwrapped.
                        token.ThrowIfCancellationRequested();

                        // Any standard error text counts as failure, even when curl exited with
                        // code 0.
                        string error = await process.StandardError.ReadToEndAsync().ConfigureAwait(false);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Logger.Error(System.Globalization.CultureInfo.InvariantCulture, "Failed to start 'curl' process, '{0}'.", error);
                            throw new HttpRequestException(error);
                        }

                        CheckHttpStatusCode(process.ExitCode);
                        string json = await process.StandardOutput.ReadToEndAsync().ConfigureAwait(false);
                        // Output that deserializes to null yields DefaultIPInformation instead.
                        return ObjectFormatter.FromJson<IPInformation>(json) ?? DefaultIPInformation;
                    }
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException || ex is ObjectDisposedException))
            {
                // Timeout, HTTP, start and parse failures all arrive here wrapped; cancellation
                // and disposal exceptions keep their own type.
                throw new IPInformationException("Could not retrieve IP information", ex);
            }
        }
    }
}
