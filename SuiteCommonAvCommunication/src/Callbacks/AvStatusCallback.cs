/*
 * Sealed callback record that reports an engine state together with an on-demand scan state. Both
 * are serialized data members that can only be set at construction or through initializers.
 */
using System.Runtime.Serialization;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Callbacks;

[DataContract]
public sealed record AvStatusCallback : Callback
{
    readonly EngineState engineState;
    readonly AvOnDemandScanState scanState;

    [DataMember]
    public EngineState EngineState { get => this.engineState; init => this.engineState = value; }
    
    [DataMember]
    public AvOnDemandScanState ScanState { get => this.scanState; init => this.scanState = value; }
}
