/*
 * Raises DebugInfoRequested to subscribers when RequestDebugInfo is called; with no subscribers,
 * nothing happens.
 */
using System;
using Foundation.Common;

namespace Suite.Client.Debugging;

internal sealed class DebugInfoService : IDebugInfoService
{
    public event EventHandler? DebugInfoRequested;

    public void RequestDebugInfo()
    {
        DebugInfoRequested?.SafeInvoke(this, EventArgs.Empty);
    }
}
