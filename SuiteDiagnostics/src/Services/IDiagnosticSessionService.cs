/*
 * Exposes a session-active flag, paired start and end calls, and an event for changes to that
 * flag.
 */
using System;
using System.Threading.Tasks;

namespace Suite.Diagnostics.Services
{
    public interface IDiagnosticSessionService
    {
        event EventHandler IsSessionActiveChanged;

        bool IsSessionActive { get; }

        Task StartSessionAsync();
        Task EndSessionAsync();
    }
}
