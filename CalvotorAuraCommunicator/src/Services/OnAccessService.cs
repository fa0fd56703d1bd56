/*
 * Routes log messages from a native driver-communication library into the managed logger, and
 * declares that library's Initialize and Uninitialize entry points. The constructor rejects null
 * dependencies, then binds the log handler to a stored delegate for native code to call. The
 * handler maps the native log level onto a Microsoft.Extensions.Logging level before writing the
 * message. Dispose calls Uninitialize.
 */
using System;
using System.Runtime.InteropServices;
using Calvotor.Aura.Communicator.Communication;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Services
{
    internal partial class OnAccessService : IOnAccessService, IDisposable
    {
        private readonly ILogger _logger;

        private readonly ICommunicationService _communicationService;

        private readonly IDriverCommunicationDllLoader _driverCommunicationDllLoader;

        private readonly object _syncRoot;
        /// <summary>
        /// Keeping the delegate in a field keeps it reachable for as long as native code may call
        /// it, since a delegate passed to native code with no managed reference can be garbage
        /// collected.
        /// </summary>
        private readonly NativeLogCallback _logCallback;
        private IDisposable? _driverLibrary;

        /// <summary>
        /// Values follow declaration order, Trace = 0 through Fatal = 5, and arrive from native
        /// code as plain integers.
        /// </summary>
        public enum LogLevel
        {
            Trace,
            Debug,
            Info,
            Warning,
            Error,
            Fatal
        }

        public OnAccessService(ILogger<OnAccessService> logger, ICommunicationService communicationService, IDriverCommunicationDllLoader driverCommunicationDllLoader)
        {
            _syncRoot = new object();
            Check.NotNull(logger, "logger is null.");
            Check.NotNull(communicationService, "communicationService is null.");
            Check.NotNull(driverCommunicationDllLoader, "driverCommunicationDllLoader is null.");
            _logger = logger;
            _communicationService = communicationService;
            _driverCommunicationDllLoader = driverCommunicationDllLoader;
            // Binding the method group once here creates the single delegate instance that native
            // code receives.
            _logCallback = OnNativeLog;
        }

        public void Dispose()
        {
            Uninitialize();
        }

        /// <summary>
        /// A level with no case, such as a native value of 7, reaches the default branch, which
        /// throws. The catch logs that as an error and still writes the message at Information, so
        /// no native message is dropped.
        /// </summary>
        private void OnNativeLog(LogLevel level, string message)
        {
            Microsoft.Extensions.Logging.LogLevel x;
            try
            {
                switch (level)
                {
                    case LogLevel.Trace:
                        x = Microsoft.Extensions.Logging.LogLevel.Trace;
                        break;
                    case LogLevel.Debug:
                        x = Microsoft.Extensions.Logging.LogLevel.Debug;
                        break;
                    case LogLevel.Info:
                        x = Microsoft.Extensions.Logging.LogLevel.Information;
                        break;
                    case LogLevel.Warning:
                        x = Microsoft.Extensions.Logging.LogLevel.Warning;
                        break;
                    case LogLevel.Error:
                        x = Microsoft.Extensions.Logging.LogLevel.Error;
                        break;
                    case LogLevel.Fatal:
                        x = Microsoft.Extensions.Logging.LogLevel.Critical;
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            catch (NotImplementedException)
            {
                _logger.LogError("Missing log level for {level} in LogCallback.", new object[]
                {
                    level
                });
                x = Microsoft.Extensions.Logging.LogLevel.Information;
            }
            _logger.Log(x, message, Array.Empty<object>());
        }

        /// <summary>
        /// LPWStr marshals the message as a null-terminated UTF-16 string, matching CharSet.Unicode
        /// on Initialize.
        /// </summary>
        private delegate void NativeLogCallback(LogLevel level, [MarshalAs(UnmanagedType.LPWStr)] string message);

        private static class DriverNativeMethods
        {
            /// <summary>
            /// StdCall must match the native export, and SetLastError lets
            /// Marshal.GetLastWin32Error be read after a call; the int return is the native status.
            /// </summary>
            [DllImportAttribute("Calvotor.Sdk.OnAccess.DriverCommunication.dll", EntryPoint = "Initialize", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall)]
            public static extern int Initialize(int options, ScanCallbackHandler scanCallback, OnAccessService.NativeLogCallback logCallback);

            [DllImportAttribute("Calvotor.Sdk.OnAccess.DriverCommunication.dll", EntryPoint = "Uninitialize", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall)]
            public static extern int Uninitialize();
        }
    }
}
