/*
 * Sends a SuiteEnvironment value through the RPC callback channel as a data-contract record built
 * from a single Environment argument. Its text, hash and equality add that one member after the
 * base Callback's own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Rpc;

namespace Suite.Common.Communication.Callbacks
{
    [DataContract]
    public sealed record SuiteEnvironmentCallback : Callback
    {
        public SuiteEnvironmentCallback(SuiteEnvironment environment)
        {
            Environment = environment;
        }

        [DataMember]
        public SuiteEnvironment Environment { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("SuiteEnvironmentCallback { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
                builder.Append(", ");
            builder.Append("Environment = ");
            builder.Append(Environment);
            return true;
        }

        public override int GetHashCode()
        {
            // With one member, the base hash is multiplied once by the constant and Environment's
            // hash is added. Equal Environment values with equal base state therefore give equal
            // hashes.
            return (base.GetHashCode() * -1521134295) + EqualityComparer<SuiteEnvironment>.Default.GetHashCode(Environment);
        }

        public bool Equals(SuiteEnvironmentCallback? other)
        {
            // Checks reference identity first, then base state, then Environment.
            return (object) this == other || (base.Equals((Callback?) other) && EqualityComparer<SuiteEnvironment>.Default.Equals(Environment, other.Environment));
        }

        private SuiteEnvironmentCallback(SuiteEnvironmentCallback original)
            : base(original)
        {
            Environment = original.Environment;
        }
    }
}
