using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     A query to fetch AV scan history
/// </summary>
[DataContract]
public sealed class ScanHistoryQuery : Query
{
}
