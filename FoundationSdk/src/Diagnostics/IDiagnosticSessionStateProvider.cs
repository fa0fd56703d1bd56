/*
 * Exposes whether a diagnostic session is enabled and an event for when that changes.
 */
using System;

namespace Foundation.Sdk.Diagnostics
{
    public interface IDiagnosticSessionStateProvider
    {
        event EventHandler IsDiagnisticSessionEnabledChanged;
        bool IsDiagnisticSessionEnabled { get; }
    }
}
