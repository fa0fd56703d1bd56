using Foundation.Rpc.Server.Internal;

namespace Foundation.Rpc.Server
{
    public static class CallerIdentityRoleExtensions
    {
        private static readonly ICallerIdentityRoleService RoleService = new CallerIdentityRoleService();

        /// <summary>
        /// Whether the caller runs as an administrator; an anonymous caller never does.
        /// </summary>
        public static bool IsAdmin(this ICallerIdentity callerIdentity)
        {
            return RoleService.IsAdmin(callerIdentity);
        }
    }
}
