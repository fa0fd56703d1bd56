/*
 * Read-only name, user id and role of a family member.
 */
namespace Foundation.Auth
{
    public interface IFamilyMember
    {
        string FirstName { get; }
        string LastName { get; }
        string UserId { get; }
        string Role { get; }
    }
}
