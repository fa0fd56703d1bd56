namespace Foundation.Rpc.Server.Internal
{
    using Foundation.Annotations;

    internal sealed class CallerIdentityRoleService : ICallerIdentityRoleService
    {
        /// <summary>
        /// Gets a value indicating if the Caller Identity has admin priviligies. 
        /// It will throw an exception if the identity is not of <see cref="CallerIdentity"/>
        /// </summary>
        public bool IsAdmin(ICallerIdentity identity)
        {
            Check.NotNull(identity, nameof(identity));

            // Only CallerIdentity carries the Windows account needed to check the Administrators
            // role.
            if (identity is CallerIdentity callerIdentity)
            {
                return callerIdentity.IsAdmin;
            }

            throw new System.NotSupportedException($"The Caller Identity doesn't support specified type. The supported type is, {typeof(CallerIdentity)}. The actual type is, {identity.GetType()}");
        }
    }
}
