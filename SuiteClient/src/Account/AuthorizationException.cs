/*
 * Exception for authorization failures, with the usual three public constructors plus the
 * protected constructor that lets the [Serializable] type be rebuilt from SerializationInfo.
 */
namespace Suite.Client.Account
{
    [System.Serializable]
    public class AuthorizationException : System.Exception
    {
        public AuthorizationException() { }
        public AuthorizationException(string message) : base(message) { }
        public AuthorizationException(string message, System.Exception innerException) : base(message, innerException) { }
        protected AuthorizationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
