using System;
using System.Runtime.Serialization;

namespace Foundation.Auth
{
    /// <summary>
    /// The token held when nobody is signed in. Every instance equals <see cref="Invalid"/>, so the
    /// sentinel survives serialization.
    /// </summary>
    [Serializable]
    public sealed class AuthToken : IAuthToken, ISerializable
    {
        /// <summary>
        /// The token of a signed-out session.
        /// </summary>
        public static readonly AuthToken Invalid = new AuthToken();

        private AuthToken()
        {
        }

        private AuthToken(SerializationInfo info, StreamingContext context)
        {
        }

        public bool Equals(IAuthToken? other) => other is AuthToken;

        public override bool Equals(object? obj) => obj is AuthToken;

        public override int GetHashCode() => typeof(AuthToken).GetHashCode();

        public override string ToString() => string.Empty;

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
