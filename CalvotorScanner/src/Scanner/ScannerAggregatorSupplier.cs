/*
 * Decorates a scanner factory so that each scanner it creates is registered with the aggregator
 * for as long as it lives. CreateScan builds the scanner through the inner factory, wraps it, and
 * adds the wrapper to the aggregator. Disposing the wrapper removes it from the aggregator before
 * it disposes the inner scanner. The wrapper forwards event subscriptions, Id and Type to the
 * inner scanner, so the aggregator's handler is actually attached to the inner scanner's event.
 */
using System;
using Calvotor.Abstractions.Scanner;
using Foundation.Annotations;

namespace Calvotor.Scanner.Scanner
{
    internal class ScannerAggregatorSupplier : IScannerFactory
    {
        private readonly IScannerFactory _decoratee;

        private readonly IScannerAggregatorControl _scannerAggregator;

        public ScannerAggregatorSupplier(IScannerFactory decoratee, IScannerAggregatorControl scannerAggregator)
        {
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(scannerAggregator, nameof(scannerAggregator));

            _decoratee = decoratee;
            _scannerAggregator = scannerAggregator;
        }

        public IScanner CreateScan(ScannerType type, IScannerEventsSource eventsSource)
        {
            var existingScan = _decoratee.CreateScan(type, eventsSource);
            // The wrapper, not the inner scanner, is registered and returned, so the caller's
            // Dispose goes through the unregistration hook.
            var scan = new ScannerAggregatorWrapper(existingScan, OnScanDisposing);
            _scannerAggregator.AddScanner(scan);
            return scan;
        }

        private void OnScanDisposing(ScannerAggregatorWrapper obj)
        {
            // Removal reaches the same inner event that AddScanner subscribed to, because the
            // wrapper's add and remove accessors both forward to the inner scanner.
            _scannerAggregator.RemoveScanner(obj);
        }

        private class ScannerAggregatorWrapper : IScanner
        {
            private readonly IScanner _decoratee;

            private readonly Action<ScannerAggregatorWrapper> _onDisposing;

            public ScannerAggregatorWrapper(IScanner decoratee, Action<ScannerAggregatorWrapper> onDisposing)
            {
                _decoratee = decoratee;
                _onDisposing = onDisposing;
            }

            public event EventHandler<ThreatDetectedEventArgs> ThreatDetected
            {
                add => _decoratee.ThreatDetected += value;
                remove => _decoratee.ThreatDetected -= value;
            }

            public Guid Id => _decoratee.Id;

            public ScannerType Type => _decoratee.Type;

            public void Dispose()
            {
                // Unregistering comes first, so the aggregator's handler is detached while the
                // inner scanner still exists.
                _onDisposing(this);
                _decoratee.Dispose();
            }
        }
    }
}
