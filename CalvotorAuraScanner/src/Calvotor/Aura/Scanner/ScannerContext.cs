/*
 * Read-only pairing of a scanner's identifier with the handler to call when it detects a threat,
 * fixed at construction.
 */
using System;
using Calvotor.Abstractions;

namespace Calvotor.Aura.Scanner;

internal class ScannerContext
{
    public ScannerContext(Guid scannerId, ThreatDetectedHandler threatDetectedHandler)
    {
        ScannerId = scannerId;
        ThreatDetectedHandler = threatDetectedHandler;
    }

    public Guid ScannerId { get; }

    public ThreatDetectedHandler ThreatDetectedHandler { get; }
}
