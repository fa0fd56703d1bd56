/*
 * Holds the outcome of one scan as an immutable record: the scan type, the paths scanned, start
 * and end times, the result, counts and any found threats. The constructor gives the array, the
 * threat collection and the action metadata non-null empty defaults, so an object initializer may
 * leave them out.
 */
namespace Suite.Service.Av;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Suite.Common.Av;

[Serializable]
[KnownType(typeof(string[]))]
[KnownType(typeof(List<Threat>))]
public sealed record ScanInfo
{
    public ScanInfo()
    {
        this.ScanPaths = Array.Empty<string>();
        this.Threats = new Collection<Threat>();
        this.ActionMetadata = ScanActionMetadata.Empty;
    }
    public ScanType ScanType
    {
        get;
        init;
    }

    public string[] ScanPaths
    {
        get;
        init;
    }

    public DateTimeOffset StartTime
    {
        get;
        init;
    }

    public DateTimeOffset EndTime
    {
        get;
        init;
    }

    public ScanResult Result
    {
        get;
        init;
    }

    public long FilesScannedCount
    {
        get;
        init;
    }

    public long ThreatsFound
    {
        get;
        init;
    }

    public TimeSpan ElapsedTime
    {
        get;
        init;
    }

    /// <summary>
    /// Has no init accessor, so it is always the collection made in the constructor, and threats
    /// are added to it rather than assigned.
    /// </summary>
    public Collection<Threat> Threats
    {
        get;
    }

    public ScanActionMetadata ActionMetadata
    {
        get;
        init;
    }
}
