/*
 * Serializable response holding the TotalCleanerStatus given to its only constructor; the public
 * setter lets holders replace it afterwards.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

using Suite.Common.Account;

namespace Suite.Common.Communication.Queries;
[DataContract]
public class TotalCleanerStatusResponse : Response
{
    public TotalCleanerStatusResponse(TotalCleanerStatus status)
    {
        Status = status;
    }

    [DataMember]
    public TotalCleanerStatus Status { get; set; }
}
