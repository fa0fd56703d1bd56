/*
 * Issues each threat id as a new random Guid.
 */
using System;

namespace Calvotor.Scanner.Scanner
{
    internal class ThreatIdGenerator : IThreatIdGenerator
    {
        public Guid GenerateId() => Guid.NewGuid();
    }
}
