using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The request for the machine protection state
/// </summary>
[DataContract]
public sealed class MachineProtectionStateQuery : Query
{
}
