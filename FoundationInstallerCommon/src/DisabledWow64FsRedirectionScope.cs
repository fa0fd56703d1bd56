/*
 * Provides a disposable scope that disables WOW64 file system redirection on open and re-enables
 * it on dispose, but only for a 32-bit process on a 64-bit OS. Each step is logged. The state
 * returned by the disable call is kept in a field and handed back to the revert call. Redirected
 * records whether disabling succeeded, so Dispose reverts only what was actually changed. Failures
 * and exceptions are logged rather than thrown, so callers must check Redirected.
 */
using Foundation.Annotations;
using Foundation.Installer.Common.Interop;
using Foundation.Installer.Common.Logging;
using System;
using System.Runtime.InteropServices;

namespace Foundation.Installer.Common
{
    /// <summary>
    /// In WOW64 mode turns off file system redirection for user-mode applications.
    /// After using automatically restores file system redirection. 
    /// Non WOW64 mode wrapper. 
    /// </summary>
    public sealed class DisabledWow64FsRedirectionScope : IDisposable
    {
        /// <summary>
        /// True only when a 32-bit process runs on a 64-bit OS, the one case where WOW64
        /// redirection applies.
        /// </summary>
        public static bool ShouldRedirect { get; } =
            Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;

        private readonly ILogger _logger;
        private readonly IntPtr _wow64FsRedirectionState;

        private DisabledWow64FsRedirectionScope(ILogger logger)
        {
            Check.NotNull(logger, nameof(logger));

            _logger = logger;
            if (ShouldRedirect)
            {
                _logger.Log("Trying to disable WOW64 redirection...");
                try
                {
                    // On a false return or an exception, Redirected stays false, so Dispose does
                    // nothing.
                    this.Redirected = UnsafeNativeMethods.Wow64DisableWow64FsRedirection(ref _wow64FsRedirectionState);
                    _logger.Log(Redirected ? "WOW64 redirection disabled" : "Failed to disable WOW64 redirection. Error code: " + Marshal.GetLastWin32Error());
                }
                catch (Exception ex)
                {
                    _logger.Log("Exception occurred on attempt to disable WOW64 redirection: " + ex.Message);
                }
            }
            else
            {
                _logger.Log("Disabling WOW64 redirection skipped.");
            }
        }

        public bool Redirected { get; }

        /// <summary>
        /// Open and Dispose should run on the same thread, because the Win32 redirection state
        /// belongs to the calling thread.
        /// </summary>
        public static DisabledWow64FsRedirectionScope Open(ILogger logger) => new DisabledWow64FsRedirectionScope(logger);

        public void Dispose()
        {
            if (Redirected)
            {
                _logger.Log("Trying to restore WOW64 redirection...");
                try
                {
                    // The revert receives the exact state value saved by the disable call.
                    var restored = UnsafeNativeMethods.Wow64RevertWow64FsRedirection(_wow64FsRedirectionState);
                    _logger.Log(restored ? "WOW64 redirection restored." : string.Format("Failed to restore WOW64 redirection. Error code: {0}", Marshal.GetLastWin32Error()));
                }
                catch (Exception ex)
                {
                    _logger.Log("Exception occurred on attempt to restore WOW64 redirection: {0}", ex.Message);
                }
            }
        }
    }
}
