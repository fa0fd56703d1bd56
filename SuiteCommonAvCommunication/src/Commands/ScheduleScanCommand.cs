/*
 * Serializable command that asks for an on-demand scan of a given type to run under a schedule
 * rule, limited to a collection of paths and tagged with a reason. Callers set every value through
 * the constructor, and the init accessors keep the command fixed after that.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Scheduling;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class ScheduleScanCommand : Command
{
    readonly OnDemandScanType scanType;
    readonly ICollection<String> scanPaths;
    readonly ScheduleRule rule;
    readonly Reason reason;
    
    /// <summary>
    /// Nothing is checked here, so a null rule, path collection or reason is stored as given. The
    /// argument order (type, rule, paths, reason) differs from the property order.
    /// </summary>
    public ScheduleScanCommand(OnDemandScanType scanType, ScheduleRule rule, ICollection<String> scanPaths, Reason reason)
    {
        this.ScanType = scanType;
        this.Rule = rule;
        this.ScanPaths = scanPaths;
        this.Reason = reason;
    }
    
    [DataMember]
    public OnDemandScanType ScanType { get => this.scanType; init => this.scanType = value; }
    
    [DataMember]
    public ICollection<String> ScanPaths { get => this.scanPaths; init => this.scanPaths = value; }
    
    [DataMember]
    public ScheduleRule Rule { get => this.rule; init => this.rule = value; }
    
    [DataMember]
    public Reason Reason { get => this.reason; init => this.reason = value; }
}
