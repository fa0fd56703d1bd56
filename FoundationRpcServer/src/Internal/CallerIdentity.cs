namespace Foundation.Rpc.Server.Internal
{
    using System;
    using System.Security.Principal;
    using System.ServiceModel;
    using Foundation.Annotations;

    internal sealed class CallerIdentity : ICallerIdentity, IEquatable<ICallerIdentity>
    {
        /// <summary>
        /// Null when the binding carries no security (net.tcp without security, used off
        /// Windows): off Windows the caller then has the id of the user the service runs as and
        /// counts as that user (the endpoint listens on the loopback address only).
        /// </summary>
        private readonly ServiceSecurityContext? _securityContext;

        /// <summary>
        /// Id and IsAdmin are computed once on first use and cached.
        /// </summary>
        private string? _id;
        private bool? _isAdmin;

        /// <summary>
        /// Constructs a new <see cref="CallerIdentity"/>
        /// </summary>
        public CallerIdentity([CanBeNull] ServiceSecurityContext? securityContext)
        {
            _securityContext = securityContext;
        }

        /// <summary>
        /// Gets the Caller Id associated with the channel
        /// </summary>
        public string Id => _id 
                                ?? (_id = _securityContext?.WindowsIdentity.User?.Value 
                                        ?? (Environment.OSVersion.Platform != PlatformID.Win32NT
                                            ? WindowsIdentity.GetCurrent().Name
                                            : string.Empty));
        
        /// <summary>
        /// Gets a value indicating if the user is an administrator
        /// </summary>
        public bool IsAdmin => _isAdmin ?? 
                (bool)(_isAdmin = _securityContext != null
                                      ? new WindowsPrincipal(_securityContext.WindowsIdentity)
                                          .IsInRole(WindowsBuiltInRole.Administrator)
                                      : Environment.OSVersion.Platform != PlatformID.Win32NT
                                        && new WindowsPrincipal(WindowsIdentity.GetCurrent())
                                          .IsInRole(WindowsBuiltInRole.Administrator));
        
        /* These methods are important for the Caller Identity in dictionaries and other collections */

        public override int GetHashCode() => Id.GetHashCode();

        public override bool Equals(object? obj)
        {
            return obj is ICallerIdentity identity && 
                   Equals(identity);
        }

        public bool Equals(ICallerIdentity? other)
        {
            return other != null &&
                   string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }
    }
}
