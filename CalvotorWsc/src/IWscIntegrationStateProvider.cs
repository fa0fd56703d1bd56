/*
 * Exposes whether integration is active, with an event for changes.
 */
using System;

namespace Calvotor.Wsc;

public interface IWscIntegrationStateProvider
{
    event EventHandler? IsIntegratedChanged;

    bool IsIntegrated { get; }
}
