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
    Launch
};
