using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Common;

using NLog;

namespace Suite.Common.DeepLinkIPC
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class DeepLinkHandler
    {
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised on the listener's background thread, not on the thread that called Register.
        /// </summary>
        public static event ValueEventHandler<string> UriArrived;

        public static bool HasUriHandlerAttached => UriArrived != null;

        /// <summary>
        /// Cleared by Unregister; the loop checks it only between connections, so a pending wait
        /// ends through the pipe being closed instead.
        /// </summary>
        private static bool s_runListenerLoop = false;

        private static NamedPipeServerStream s_pipeServer = null;

        /// <summary>
        /// Registers the singleton observer for incoming deep links and configures
        /// the handler to begin listening for and processing link arrivals.
        /// </summary>
        /// <returns>True if the handler was successfully registered and is running; otherwise, false.</returns>
        /// <remarks>
        /// This method initializes the listener loop and returns true if registration succeeds.
        /// </remarks>
        public static bool Register()
        {
            // only register one single time
            if (s_pipeServer != null)
            {
                // A second call while a server exists does nothing and reports false; after
                // Unregister the field is null again and registration can run once more.
                return false;
            }

            try
            {
                s_pipeServer = CreatePipeServer();
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, "SingletonDeepLinkOberver could not be registerd.");

                return false;
            }

            // launch listener loop
            s_runListenerLoop = true;
            // The loop runs on a thread-pool task and is not awaited; its failures are only
            // logged.
            Task.Run(static Task () => RunListenerLoop());

            return true;
        }

        /// <summary>
        /// Runs the listener loop that continuously waits for incoming deep link connections and processes received messages.
        /// </summary>
        /// <returns>Task</returns>
        private static async Task RunListenerLoop()
        {
            try
            {
                // Serves one client per pass: wait, read a single line, raise the event, then
                // replace the pipe.
                while (s_runListenerLoop && s_pipeServer != null)
                {
                    s_logger.Info("Waiting for conection");
                    // If Unregister closes the pipe during this wait, the resulting exception ends
                    // the loop through the catch below.
                    await s_pipeServer.WaitForConnectionAsync().ConfigureAwait(false);

                    s_logger.Info("Message received. About to open streamReader");
                    using (var streamReader = new StreamReader(s_pipeServer, Encoding.UTF8))
                    {
                        // Only the first line is read; anything the client sends after the first
                        // newline is discarded. At end of stream the result is null and
                        // HandleDeepLink rejects it; that, like a failing subscriber, is logged
                        // and the pipe is still recreated for the next link.
                        var message = await streamReader.ReadLineAsync();

                        s_logger.Info("Read line: " + message);
                        try
                        {
                            HandleDeepLink(message);
                        }
                        catch (Exception ex)
                        {
                            s_logger.Error(ex, "Handling a deep link failed.");
                        }

                        // Recreate the pipe server for the next connection
                        Disconnect();
                        // The old instance is disposed before the new one is created, because
                        // maxNumberOfServerInstances is 1 and a second instance with the same name
                        // would fail.
                        s_pipeServer = CreatePipeServer();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a pipe recreation error, stops listening for good until
                // Unregister and Register are called again.
                s_logger.Error(ex, "Opening a handler failed.");
            }
        }

        /// <summary>
        /// Creates a new server pipe for IPC.
        /// </summary>
        private static NamedPipeServerStream CreatePipeServer()
        {
            var pipeSecurity = new PipeSecurity();

            // Only the application group identity gets read/write access to the pipe.
            pipeSecurity.AddAccessRule(
                new PipeAccessRule(
                    Constants.SuiteRestServer.AppGroupIdentifier,
                    PipeAccessRights.ReadWrite,
                    AccessControlType.Allow));

            // Zero buffer sizes let the system choose defaults.
            return new NamedPipeServerStream(
                Constants.SuiteRestServer.PipeName,
                PipeDirection.InOut,
                maxNumberOfServerInstances: 1,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous,
                0,
                0,
                pipeSecurity);
        }

        /// <summary>
        /// Disconnects and closes the named pipe server.
        /// </summary>
        private static void Disconnect()
        {
            // Each call is null-conditional, so this is a no-op when no server exists. A server
            // still waiting for its client has no connection to end, and Disconnect would throw.
            if (s_pipeServer?.IsConnected == true)
            {
                s_pipeServer.Disconnect();
            }
            s_pipeServer?.Close();
            s_pipeServer?.Dispose();
        }

        /// <summary>
        /// Unregisters the current deep link handler, stopping message processing and releasing associated resources.
        /// </summary>
        /// <remarks>
        /// Call this method to stop listening for deep link messages and release the named pipe server.
        /// If an error occurs during unregistration, the exception is logged but not rethrown.
        /// </remarks>
        public static void Unregister()
        {
            try
            {
                s_logger.Info($"Unregistering deep link handler for connected processes.");
                s_runListenerLoop = false;
                Disconnect();
                // Clearing the field lets the loop condition fail and allows a later Register.
                s_pipeServer = null;
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, $"Could not unregister deep link handler due to inner exception.");
            }
        }

        /// <summary>
        /// Handles a deep link by sending it over the named pipe to the listening handler.
        /// </summary>
        public static async Task HandleLinkWithClient(string link)
        {
            Check.NotNull(link, nameof(link));

            try
            {
                // The listening pipe is on this machine.
                using (var pipeClient = new NamedPipeClientStream(
                    ".",
                    Constants.SuiteRestServer.PipeName,
                    PipeDirection.InOut,
                    PipeOptions.Asynchronous))
                {
                    // Waits at most 2500 ms for the server; a timeout is logged and the link is
                    // dropped.
                    await pipeClient.ConnectAsync(2500);

                    using (var streamWriter = new StreamWriter(pipeClient, Encoding.UTF8))
                    {
                        await streamWriter.WriteLineAsync(link);
                        // The line must be flushed before the writer and pipe are disposed, or the
                        // listener's ReadLineAsync may see no complete line.
                        streamWriter.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, $"Could not publish deep link to subhandlers.");
            }
        }

        /// <summary>
        /// Handles an incoming deep link by raising the UriArrived event with the provided URI.
        /// </summary>
        /// <param name="link">A non-null string containing the deep link URI to be handled. Must not be null.</param>
        public static void HandleDeepLink(string link)
        {
            Check.NotNull(link, nameof(link));

            s_logger.Info("Handling deep link: " + link);
            // The sender argument is null because the event is static.
            UriArrived?.Invoke(null, new ValueEventArgs<string>(link));
        }
    }
}
