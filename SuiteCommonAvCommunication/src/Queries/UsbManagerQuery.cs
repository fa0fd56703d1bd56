/*
 * Empty data contract query; the type alone carries the request.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class UsbManagerQuery : Query
{
}
