using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The request for the state of the on access and the security enhancement driver.
/// </summary>
[DataContract]
public sealed class AvDriversStatesQuery : Query
{
}
