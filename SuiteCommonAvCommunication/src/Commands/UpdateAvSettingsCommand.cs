/*
 * Serializable command that carries four flags for what happens after a scan. They are: shut down
 * after a manual scan, shut down after a scheduled scan, log off, and clean found threats. Each
 * flag is its own data member, set once in the constructor.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class UpdateAvSettingsCommand : Command
{
    readonly Boolean shutdownAfterScan;
    readonly Boolean shutdownAfterScheduleScan;
    readonly Boolean logoffAfterScan;
    readonly Boolean cleanThreatsAfterScan;

    /// <summary>
    /// All four parameters are Booleans, so arguments given in the wrong order still compile. For
    /// example, (false, true, false, true) enables only the scheduled-scan shutdown and threat
    /// cleaning.
    /// </summary>
    public UpdateAvSettingsCommand(Boolean shutdownAfterScan, Boolean shutDownAfterScheduleScan, Boolean logOffAfterScan, Boolean cleanThreatsAfterScan)
    {
        this.ShutdownAfterScan = shutdownAfterScan;
        this.ShutdownAfterScheduleScan = shutDownAfterScheduleScan;
        this.LogOffAfterScan = logOffAfterScan;
        this.CleanThreatsAfterScan = cleanThreatsAfterScan;
    }
    
    [DataMember]
    public Boolean ShutdownAfterScan { get => this.shutdownAfterScan; init => this.shutdownAfterScan = value; }
    
    [DataMember]
    public Boolean ShutdownAfterScheduleScan { get => this.shutdownAfterScheduleScan; init => this.shutdownAfterScheduleScan = value; }
    
    /// <summary>
    /// The property is spelled LogOff while its field is spelled logoff, so a rename has to follow
    /// the field name.
    /// </summary>
    [DataMember]
    public Boolean LogOffAfterScan { get => this.logoffAfterScan; init => this.logoffAfterScan = value; }
    
    [DataMember]
    public Boolean CleanThreatsAfterScan { get => this.cleanThreatsAfterScan; init => this.cleanThreatsAfterScan = value; }
}
