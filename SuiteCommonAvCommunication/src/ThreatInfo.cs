/*
 * Serializable record describing a detected threat by name, type, message and location. All four
 * strings are fixed at construction without null checks, and record equality compares all four.
 */
using System;

namespace Suite.Common.Av.Communication
{
    [Serializable]
    public sealed record ThreatInfo
    {
        public string Name { get; }
        public string Type { get; }
        public string Message { get; }
        public string Location { get; }

        public ThreatInfo(string name, string type, string message, string location)
        {
            this.Name = name;
            this.Type = type;
            this.Message = message;
            this.Location = location;
        }
    }
}
