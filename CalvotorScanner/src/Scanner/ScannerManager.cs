/*
 * Creates scanners and keeps the live ones in a concurrent map keyed by a fresh Guid, so they can
 * be looked up by id. Each scanner subscribes to the shared event source when it is created and
 * re-raises its ThreatDetected events as its own. Disposing a scanner unsubscribes it and removes
 * it from the map through a callback the manager supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Calvotor.Abstractions.Scanner;
using Foundation.Common;

namespace Calvotor.Scanner.Scanner
{
    internal class ScannerManager : IScannerCatalog, IScannerFactory
    {
        private readonly ConcurrentDictionary<Guid, IScanner> _scanners = new ConcurrentDictionary<Guid, IScanner>();
        public IScanner CreateScan(ScannerType type, IScannerEventsSource eventsSource)
        {
            Scanner scanner;

            // If the Guid is already in the map, a new scanner with a new Guid is built and the
            // add is retried, which keeps ids unique.
            do
            {
                scanner = new Scanner(Guid.NewGuid(), type, eventsSource, RemoveScanner);
            } while (!_scanners.TryAdd(scanner.Id, scanner));

            return scanner;

            // This local function captures the manager's map. Each scanner gets it so that its
            // Dispose can take itself out of the catalog.
            void RemoveScanner(Scanner s) => _scanners.TryRemove(s.Id, out var _);
        }

        public bool TryGetScanner(Guid id, out IScanner scanner) => _scanners.TryGetValue(id, out scanner);

        private class Scanner : IScanner, IScannerEvents, IDisposable
        {
            private readonly IScannerEvents _eventsSource;
            private readonly Action<Scanner> _removeScanner;

            public event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

            public Guid Id { get; }
            public ScannerType Type { get; }

            public Scanner(Guid id, ScannerType type, IScannerEventsSource eventsSource, Action<Scanner> removeScanner)
            {
                Id = id;
                Type = type;
                _eventsSource = eventsSource;
                _removeScanner = removeScanner;
                _eventsSource.ThreatDetected += OnThreatDetected;
            }

            public void Dispose()
            {
                // Unsubscribing first means no further threats are forwarded once the scanner
                // starts leaving the catalog.
                _eventsSource.ThreatDetected -= OnThreatDetected;
                _removeScanner(this);
            }

            /// <summary>
            /// Re-raises the shared source's event with this scanner as the sender.
            /// </summary>
            private void OnThreatDetected(object sender, ThreatDetectedEventArgs args) => ThreatDetected.SafeInvoke(this, args);
        }
    }
}
