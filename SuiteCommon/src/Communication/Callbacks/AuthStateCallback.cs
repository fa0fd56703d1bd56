/*
 * Reports a change of authentication state together with its reason through the RPC callback
 * channel as a data-contract record. It has no parameterless constructor, so code supplies both
 * values together. Text, hashing and equality each start from the Callback base and then add
 * AuthState and Reason, in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Account;

namespace Suite.Common.Communication.Callbacks
{
    [CallbackNoInvalidate]
    [DataContract]
    public sealed record AuthStateCallback : Callback
    {
        public AuthStateCallback(AuthState authState, Reason reason)
        {
            AuthState = authState;
            Reason = reason;
        }

        [DataMember]
        public AuthState AuthState { get; init; }

        [DataMember]
        public Reason Reason { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("AuthStateCallback { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // The separator is written only when the base printed something, which keeps a stray
            // leading comma out of the output.
            if (base.PrintMembers(builder))
                builder.Append(", ");
            builder.Append("AuthState = ");
            builder.Append(AuthState);
            builder.Append(", ");
            builder.Append("Reason = ");
            builder.Append(Reason);
            return true;
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * -1521134295 + EqualityComparer<AuthState>.Default.GetHashCode(AuthState)) * -1521134295 + EqualityComparer<Reason>.Default.GetHashCode(Reason);
        }

        public bool Equals(AuthStateCallback? other)
        {
            // Reference identity short-circuits first. Otherwise the base state must match before
            // AuthState and Reason are compared.
            return (object) this == other || (base.Equals((Callback?) other) && EqualityComparer<AuthState>.Default.Equals(AuthState, other.AuthState) && EqualityComparer<Reason>.Default.Equals(Reason, other.Reason));
        }

        /// <summary>
        /// This is the copy path for with expressions. Both members are copied so the clone starts
        /// identical before any init overrides.
        /// </summary>
        private AuthStateCallback(AuthStateCallback original)
            : base(original)
        {
            AuthState = original.AuthState;
            Reason = original.Reason;
        }
    }
}
