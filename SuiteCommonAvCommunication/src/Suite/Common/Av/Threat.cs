using System;

namespace Suite.Common.Av
{
    /// <summary>
    /// A threat a scan found: the file where it was found, what was done with it, and what the
    /// scanner reported about it. Where a file holds several malware, each text field joins their
    /// values.
    /// </summary>
    [Serializable]
    public sealed record Threat
    {
        public Threat(string originalLocation, ThreatResolution resolution, string type, string name, string hash, string scannerType, string unpackerType)
        {
            OriginalLocation = originalLocation;
            Resolution = resolution;
            Type = type;
            Name = name;
            Hash = hash;
            ScannerType = scannerType;
            UnpackerType = unpackerType;
        }

        public string OriginalLocation { get; }

        public ThreatResolution Resolution { get; }

        public string Type { get; }

        public string Name { get; }

        public string Hash { get; }

        public string ScannerType { get; }

        public string UnpackerType { get; }
    }
}
