using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The request for the AV Log off after a scan settings
/// </summary>
[DataContract]
public sealed class AvSettingsQuery : Query
{
}
