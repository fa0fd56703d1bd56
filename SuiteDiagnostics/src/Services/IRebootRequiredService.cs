/*
 * Exposes a settable reboot-required flag paired with a change event.
 */
using System;

namespace Suite.Diagnostics.Services
{
    internal interface IRebootRequiredService
    {
        event EventHandler RebootRequiredChanged;

        bool RebootRequired { get; set; }
    }
}
