/*
 * Serializable command that asks for an on-demand scan of a given type to start right away,
 * limited to a collection of paths and tagged with a reason. It matches the scheduled form but has
 * no schedule rule.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Common;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class StartScanCommand : Command
{
    readonly OnDemandScanType scanType;
    readonly ICollection<String> scanPaths;
    readonly Reason reason;
    
    /// <summary>
    /// No argument is checked, and the path collection is stored by reference.
    /// </summary>
    public StartScanCommand(OnDemandScanType scanType, ICollection<String> scanPaths, Reason reason)
    {
        this.ScanType = scanType;
        this.ScanPaths = scanPaths;
        this.Reason = reason;
    }
    
    [DataMember]
    public OnDemandScanType ScanType { get => this.scanType; init => this.scanType = value; }
    
    [DataMember]
    public ICollection<String> ScanPaths { get => this.scanPaths; init => this.scanPaths = value; }
    
    [DataMember]
    public Reason Reason { get => this.reason; init => this.reason = value; }
}
