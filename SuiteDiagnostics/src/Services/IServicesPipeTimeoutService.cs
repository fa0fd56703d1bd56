/*
 * Exposes a settable integer pipe timeout paired with a change event.
 */
using System;

namespace Suite.Diagnostics.Services
{
    internal interface IServicesPipeTimeoutService
    {
        event EventHandler ServicesPipeTimeoutChanged;

        int ServicesPipeTimeout { get; set; }
    }
}
