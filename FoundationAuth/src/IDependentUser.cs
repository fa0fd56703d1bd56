/*
 * Read-only details of a dependent user, including the parent's user id.
 */
namespace Foundation.Auth
{
    public interface IDependentUser
    {
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        string UserId { get; }
        string ParentUserId { get; }
    }
}
