namespace Foundation.Common.Users;

/// <summary>
/// The kind of account a security identifier names (the WMI <c>SIDType</c> values).
/// </summary>
public enum UserAccountSidType
{
    SidTypeUser = 1,
    SidTypeGroup = 2,
    SidTypeDomain = 3,
    SidTypeAlias = 4,
    SidTypeWellKnownGroup = 5,
    SidTypeDeletedAccount = 6,
    SidTypeInvalid = 7,
    SidTypeUnknown = 8,
    SidTypeComputer = 9
}
