using System;
using System.ComponentModel;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Services
{
    internal partial class OnAccessService
    {
        /// <summary>
        /// Kept so the handler given to the driver library stays reachable until Uninitialize.
        /// </summary>
        private ScanCallbackHandler? _scanCallbackHandler;

        /// <summary>
        /// Loads the driver library and connects to the driver with threadsCount notification
        /// threads; a second call without Uninitialize throws.
        /// </summary>
        /// <exception cref="Win32Exception">The driver library cannot be loaded or refuses the connection.</exception>
        public void Initialize(int threadsCount, ScanCallbackHandler scanCallbackHandler)
        {
            lock (_syncRoot)
            {
                if (_driverLibrary != null)
                {
                    throw new InvalidOperationException("The OnAccess driver is already initialized.");
                }

                _driverLibrary = _driverCommunicationDllLoader.Load();
                try
                {
                    _scanCallbackHandler = scanCallbackHandler;
                    var result = DriverNativeMethods.Initialize(threadsCount, _scanCallbackHandler, _logCallback);
                    if (result != 0)
                    {
                        _logger.LogError("Driver initialization failed: {Result}", result);
                        throw new Win32Exception(result);
                    }
                }
                catch
                {
                    _scanCallbackHandler = null;
                    _driverLibrary.Dispose();
                    _driverLibrary = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Disconnects from the driver and unloads its library; does nothing when not initialized.
        /// </summary>
        public void Uninitialize()
        {
            lock (_syncRoot)
            {
                if (_driverLibrary == null)
                {
                    return;
                }

                try
                {
                    var result = DriverNativeMethods.Uninitialize();
                    if (result != 0)
                    {
                        _logger.LogError("Driver uninitialization failed: {Result}", result);
                        throw new Win32Exception(result);
                    }
                }
                finally
                {
                    _driverLibrary.Dispose();
                    _driverLibrary = null;
                    _scanCallbackHandler = null;
                }
            }
        }
    }
}
