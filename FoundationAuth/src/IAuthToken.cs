using System;

namespace Foundation.Auth
{
    /// <summary>
    /// A token issued by the sign-in service. Its string form is the token as sent to the services.
    /// </summary>
    public interface IAuthToken : IEquatable<IAuthToken>
    {
    }
}
