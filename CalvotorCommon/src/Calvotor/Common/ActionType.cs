using System.Runtime.Serialization;

namespace Calvotor.Common;

/// <summary>
/// Defines action types
/// </summary>
[DataContract]
public enum ActionType
{
    /// <summary>
    /// Members are serialized by name, so renaming one breaks peers using this contract.
    /// </summary>
    [EnumMember]
    Enable,
    [EnumMember]
    Disable,
    [EnumMember]
    Update,
    [EnumMember]
    Renew,
    [EnumMember]
    Launch,
    [EnumMember]
    StartGuiAutoStart,
    [EnumMember]
    ReportFalseDetection,

    // The same actions under the names the service's handler uses.
    OpenGui = Launch,
    OpenAccount = Renew
};
