/*
 * Carries one dependent user's ids, email and name as an IDependentUser; the constructor stores
 * values unchecked, and the init-only setters allow changes only during object initialization.
 */
using Foundation.Auth;

namespace Foundation.AuraPlatform.Auth;

internal sealed class DependentUser : IDependentUser
{
    public DependentUser(string userId, string parentUserId, string email, string firstName, string lastName)
    {
        this.UserId = userId;
        this.ParentUserId = parentUserId;
        this.Email = email;
        this.FirstName = firstName;
        this.LastName = lastName;
    }

    public string UserId { get; init; }
    public string ParentUserId { get; init; }
    public string Email { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
}
