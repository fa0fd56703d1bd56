/*
 * Carries one family member's user id, role and name as an IFamilyMember; values are stored
 * unchecked and are settable only during initialization.
 */
using Foundation.Auth;

namespace Foundation.AuraPlatform.Auth;

internal sealed class FamilyMember : IFamilyMember
{
    public FamilyMember(string userId, string role, string firstName, string lastName)
    {
        this.UserId = userId;
        this.Role = role;
        this.FirstName = firstName;
        this.LastName = lastName;
    }

    public string UserId { get; init; }
    public string Role { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
}
