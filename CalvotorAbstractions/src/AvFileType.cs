using System;

namespace Calvotor.Abstractions;

/// <summary>
/// Flags enum, so values combine bitwise; each member needs its own bit and None must stay zero for
/// empty checks.
/// </summary>
[Flags]
public enum AvFileType
{
    None = 0,
    Archive = 1,
    InArchive = 2,
    Regular = 4,
    /// <summary>
    /// A file the real-time (on-access) scanner met.
    /// </summary>
    RealTime = 8
}
