/*
 * Launches LapVPN.exe as a hidden process whose command line carries the device hash and the
 * current refresh token. The hash is fetched from the device-hash service off the calling thread,
 * and both values are filled into a resource format string before the process manager starts the
 * process. Both output streams are then drained, and any text on standard error is logged and
 * turned into an exception.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Process;
using NLog;
using Suite.Client.Account;
using Suite.Client.Properties;

#nullable enable

namespace Suite.Client.Launchers;

internal sealed class UltraVpnLauncherService : IUltraVpnLauncherService
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly IProcessManager _processManager;
    private readonly IEliteDeviceHashService _eliteDeviceHashService;
    private readonly IAuthStateService _authStateService;

    public UltraVpnLauncherService(
        IProcessManager processManager,
        IAuthStateService authStateService,
        IEliteDeviceHashService eliteDeviceHashService)
    {
        Check.NotNull(processManager);
        Check.NotNull(authStateService);
        Check.NotNull(eliteDeviceHashService);

        _processManager = processManager;
        _authStateService = authStateService;
        _eliteDeviceHashService = eliteDeviceHashService;
    }

    public async Task StartUltraVpnAsync()
    {
            // Despite the variable name, this is the refresh token; with no token, that part of
            // the argument is empty.
            var accessToken = _authStateService.AuthState.RefreshToken?.ToString() ?? string.Empty;
            var deviceHash = await Task.Run(GetDeviceHash).ConfigureAwait(false);
            var commandLineArguments = $"{deviceHash} {accessToken}";
            var arguments = string.Format(Resources.UltraVPNCommandLineArguments, commandLineArguments);
            var startInfo = new ProcessStartInfo("LapVPN.exe", arguments)
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            
            using var process = _processManager.Start(startInfo);

            // A failed start is only logged, so the caller sees no exception.
            if (process is null)
            {
                Logger.Error("Could not start UltraVPN process");
                return;
            }

            // Standard output is read asynchronously while standard error is read synchronously,
            // so neither redirected pipe can fill and stall the child; the output text is
            // discarded.
            var stdOutput = process.StandardOutput.ReadToEndAsync();
            var stdError = process.StandardError.ReadToEnd();
            await stdOutput.ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(stdError))
            {
                Logger.Error(stdError);
                throw new InvalidOperationException("Failed to start the UltraVPN");
            }
    }

    private Task<string> GetDeviceHash()
    {
        return _eliteDeviceHashService.GetDeviceHash();
    }
}
