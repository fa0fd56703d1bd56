/*
 * Event payload that pairs a scanned FileScanItem with its FileScanResult; both values are set
 * once in the constructor and exposed only through read-only properties.
 */
using System;
using System.IO.Abstractions;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class FileScanResultEventArgs : EventArgs
    {
        private readonly FileScanItem _file;
        private readonly FileScanResult _scanResult;

        public FileScanResultEventArgs(FileScanItem file, FileScanResult scanResult)
        {
            _file = file;
            _scanResult = scanResult;
        }

        public FileScanItem File => _file;

        public FileScanResult ScanResult => _scanResult;
    }
}
