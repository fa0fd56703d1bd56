/*
 * Query carrying one flag, false by default; the constructor sets it, and outside the class it can
 * only be read.
 */
using System.Runtime.Serialization;
using Foundation.Common;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class ThreatsHistoryQuery : Query
{
    [DataMember]
    public bool IsDelete { get; private set; }

    public ThreatsHistoryQuery(bool isDelete = false)
    {
        IsDelete = isDelete;
    }
}
