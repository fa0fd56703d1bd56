/*
 * Serializable query with one enrollment flag: the parameterless constructor sets it to false, the
 * other takes it from the caller, and the private setter blocks outside changes afterwards.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Account;

namespace Suite.Common.Communication.Queries;

[DataContract]
public class TotalCleanerStatusQuery : Query
{
    public TotalCleanerStatusQuery()
    {
        IsEnrolled = false;
    }

    public TotalCleanerStatusQuery(bool isEnroll)
    {
        IsEnrolled = isEnroll;
    }

    [DataMember]
    public bool IsEnrolled { get; private set; }
}
