/*
 * Merges the ThreatDetected events of any number of scanners into a single ThreatDetected event.
 * AddScanner attaches one shared handler to a scanner, and RemoveScanner detaches it. The handler
 * re-raises each event it receives, so listeners subscribe once here instead of to every scanner.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Calvotor.Abstractions.Scanner;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;

namespace Calvotor.Scanner.Scanner
{
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    internal class ScannerAggregator : IScannerEvents, IScannerAggregatorControl
    {
        public event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

        public void AddScanner(IScanner scanner)
        {
            scanner.ThreatDetected += ScannerAggregator_ThreatDetected;
        }

        public void RemoveScanner(IScanner scanner)
        {
            scanner.ThreatDetected -= ScannerAggregator_ThreatDetected;
        }

        private void ScannerAggregator_ThreatDetected(object sender, ThreatDetectedEventArgs e)
        {
            // The sender is passed on unchanged, so listeners still see which scanner raised the
            // event and not this aggregator.
            ThreatDetected.SafeInvoke(sender, e);
        }
    }
}
