/*
 * Serializable activation status: a flag and an activation key, set in the constructor and only
 * privately settable afterward.
 */
using System.Runtime.Serialization;

namespace Suite.Common.Account;

[DataContract]
public class TotalCleanerStatus
{
    public TotalCleanerStatus(bool isActivated, string activationKey)
    {
        ActivationKey = string.Empty;
        IsActivated = isActivated;
        ActivationKey = activationKey;
    }

    [DataMember]
    public bool IsActivated { get; private set; }

    [DataMember]
    public string ActivationKey { get; private set; }
}
