/*
 * Serializable record of one threat item: its name, path, scan timestamp and the ScanType that
 * produced it, all fixed at construction. Record equality compares all four values, including the
 * timestamp's offset.
 */
using System;

namespace Suite.Common.Av.Communication
{
    [Serializable]
    public sealed record ThreatItemInfo
    {
        public string Name { get; }
        public string Path { get; }
        public DateTimeOffset ScannerDate { get; }
        public ScanType ScannerType { get; }

        public ThreatItemInfo(string name, string path, DateTimeOffset scannerDate, ScanType scannerType)
        {
            this.Name = name;
            this.Path = path;
            this.ScannerDate = scannerDate;
            this.ScannerType = scannerType;
        }
    }
}
