using Foundation.Rpc.Server.Internal;

namespace Foundation.Rpc.Server
{
    public static class CallerIdentityRoleExtensions
    {
        private static readonly ICallerIdentityRoleService RoleService = new CallerIdentityRoleService();

        /// <summary>
        /// Whether the caller runs as an administrator. A caller the transport gives no identity
        /// is never one on Windows; off Windows it counts as the user the service runs as.
        /// </summary>
        public static bool IsAdmin(this ICallerIdentity callerIdentity)
        {
            return RoleService.IsAdmin(callerIdentity);
        }
    }
}
