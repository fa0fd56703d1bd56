using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The request for the list of attached USB devices
/// </summary>
[DataContract]
public sealed class AttachedUSBQuery : Query
{
}
