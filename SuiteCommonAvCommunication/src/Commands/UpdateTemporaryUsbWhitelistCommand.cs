using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

/// <summary>
/// Replaces the temporary USB whitelist with the given devices.
/// </summary>
[DataContract]
public sealed class UpdateTemporaryUsbWhitelistCommand : Command
{
    /// <summary>
    /// DataContract deserialization sets this without running the constructor, so the null check
    /// below applies only to commands built in code.
    /// </summary>
    [DataMember]
    public ObservableCollection<USBElements> TemporaryList { get; init; }

    /// <summary>
    /// Null is rejected here, while an empty collection passes the check.
    /// </summary>
    public UpdateTemporaryUsbWhitelistCommand(ObservableCollection<USBElements> temporaryList)
    {
        TemporaryList = Check.NotNull(temporaryList, nameof(temporaryList));
    }
}
