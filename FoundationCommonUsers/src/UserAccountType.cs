/*
 * Names account kinds with distinct single-bit values; the default zero matches no member.
 */
namespace Foundation.Common.Users;

public enum UserAccountType
{
    TemporaryDuplicateAccount = 0x0100,
    NormalAccount = 0x0200,
    InterdomainTrustAccount = 0x0800,
    WorkstationTrustAccount = 0x1000,
    ServerTrustAccount = 0x2000
}
