/*
 * Restores a phase-1 session through an IEliteBackend and reads stored phase-1 values from the
 * local machine registry. TryRestorePhase1Session yields an EliteStatus, which GetStatusTokens
 * wraps as three AuraAuthToken values inside SessionTokens. A failed restore or a null status
 * raises AuthApiException. GetPhase1Token does not use the backend.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Foundation.Auth;
using Foundation.Common.Data.Persistence.Registry;

namespace Foundation.AuraPlatform.Auth.Elite;

/// <summary>
/// Phase-1 session restoration and stored token lookup.
/// </summary>
public class Phase1Session : IPhase1Session
{
    private readonly IEliteBackend _eliteBackend;

    public Phase1Session(IEliteBackend eliteBackend)
    {
        _eliteBackend = eliteBackend;
    }

    // -------------------------------------------------------------------------
    // IPhase1Session
    // -------------------------------------------------------------------------

    public async Task<EliteStatus> TryRestorePhase1Session(string refreshToken)
    {
        bool sessionValid;
        EliteStatus? status;

        (sessionValid, status) = await Task.Run(() => _eliteBackend.ElitePhase1Migration(refreshToken)).ConfigureAwait(false);

        if (!sessionValid)
        {
            string? errorDescription = _eliteBackend.LastErrorDescription();
            throw new AuthApiException(string.IsNullOrEmpty(errorDescription) ? "Phase 1 session migration failed." : errorDescription);
        }

        return status!;
    }

    public SessionTokens GetStatusTokens(EliteStatus status)
    {
        if (status is not null)
            return new SessionTokens(
                new AuraAuthToken(status.Tokens.EliteToken),
                new AuraAuthToken(status.Tokens.JWT),
                new AuraAuthToken(status.Tokens.JWTRefresh));

        throw new AuthApiException("Aura EliteStatus was null.");
    }

    public async Task<string?> GetPhase1Token(string key)
    {
        // Opened read-only under HKLM\Software\Salt Phase1; OpenSubKey returns null when that key
        // is missing, which gives a null result.
        using var baseKey = Registry.LocalMachine.OpenSubKey(Path.Combine("Software", @"Salt Phase1"));

        if (baseKey is null) return null;

        using IRegistryKey regKey = new Foundation.Common.Data.Persistence.Registry.RegistryKey(baseKey);
        var privKey  = await Task.Run(() => regKey.GetValue(key, null, RegistryValueOptions.None)).ConfigureAwait(false);

        // Whatever value comes back is turned to text with ToString, and a null value stays null.
        return privKey?.ToString();
    }
}
