/*
 * Holds a ransomware detection type, optional file info and the detected malwares, and IsMalware
 * is true whenever that list is non-empty. The constructor copies a non-empty collection into an
 * array, so later changes to the caller's collection do not show through. An empty one is replaced
 * by a shared static empty array. ToString produces a record-style text such as
 * "RansomwareScanResult { ScanResult = X, FileInfo = Y, Malwares = a; b }".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvotor.Abstractions;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class RansomwareScanResult
    {
        private static readonly AvMalwareInfo[] _emptyMalwares = Array.Empty<AvMalwareInfo>();
        
        private readonly RansomwareDetectionType _scanResult;
        private readonly AvFileInfo? _fileInfo;
        private readonly IReadOnlyCollection<AvMalwareInfo> _malwares;
        
        public RansomwareScanResult(RansomwareDetectionType scanResult, AvFileInfo fileInfo, IReadOnlyCollection<AvMalwareInfo> malwares)
        {
            _scanResult = scanResult;
            _fileInfo = fileInfo;
            // A null malwares argument throws here, because Count is read before anything else.
            _malwares =  malwares.Count == 0 ? _emptyMalwares : malwares.ToArray();
        }

        public RansomwareDetectionType ScanResult => _scanResult;
        public AvFileInfo? FileInfo => _fileInfo;
        public IReadOnlyCollection<AvMalwareInfo> Malwares => _malwares;

        public bool IsMalware => Malwares.Count > 0;
        
        public override string ToString()
        {
            var s = new StringBuilder();
            s.Append("RansomwareScanResult");
            s.Append(" { ");
            // PrintMembers always returns true, so a space always comes before the closing brace.
            if (PrintMembers(s))
            {
                s.Append(' ');
            }
            s.Append('}');
            return s.ToString();
        }

        private bool PrintMembers(StringBuilder s)
        {
            s.Append($"{nameof(ScanResult)} = {ScanResult}");
            s.Append($", {nameof(FileInfo)} = {FileInfo}");
            // An empty list prints nothing after "Malwares = ".
            s.Append($", {nameof(Malwares)} = " + string.Join("; ", Malwares));
            return true;
        }
    }
}
