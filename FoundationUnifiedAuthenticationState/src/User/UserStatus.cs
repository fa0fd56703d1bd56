/*
 * Positional record that holds whether a user is anonymous and premium, with both flags set only
 * at initialization.
 */
#nullable enable
using System.Runtime.CompilerServices;

namespace Foundation.UnifiedAuthentication.State.User
{
    public record UserStatus(bool IsAnonymous, bool IsPremium)
    {
        public bool IsAnonymous { get; init; } = IsAnonymous;
        public bool IsPremium { get; init; } = IsPremium;
    }
}
