/*
 * Announces whether one feature, identified by its FeatureKey, is enabled, as a data-contract
 * record carried through the RPC callback channel. Text, hash and equality all build on the
 * Callback base first and then on FeatureKey and IsFeatureEnabled. Two callbacks are therefore
 * equal only when base state, key and flag all match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Rpc;
using Foundation.Sdk.Features;

namespace Suite.Common.Communication.Callbacks
{
    [CallbackNoInvalidate]
    [DataContract]
    public sealed record FeatureCallback : Callback
    {
        [DataMember]
        public FeatureKey FeatureKey { get; init; }

        [DataMember]
        public bool IsFeatureEnabled { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Yields "FeatureCallback { ... }" with the member list written by PrintMembers. The
            // space before the brace depends on PrintMembers returning true, which it always does
            // here.
            builder.Append("FeatureCallback { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
                builder.Append(", ");

            builder.Append("FeatureKey = ");
            builder.Append(FeatureKey.ToString());
            builder.Append(", ");
            builder.Append("IsFeatureEnabled = ");
            builder.Append(IsFeatureEnabled.ToString());

            return true;
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * -1521134295 + EqualityComparer<FeatureKey>.Default.GetHashCode(FeatureKey)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(IsFeatureEnabled);
        }

        public bool Equals(FeatureCallback? other)
        {
            return (object) this == other || (base.Equals((Callback?) other) && EqualityComparer<FeatureKey>.Default.Equals(FeatureKey, other.FeatureKey) && EqualityComparer<bool>.Default.Equals(IsFeatureEnabled, other.IsFeatureEnabled));
        }

        /// <summary>
        /// Called by with expressions to copy both members. For example, original with {
        /// IsFeatureEnabled = false } first keeps the key and flag, then overrides the flag.
        /// </summary>
        private FeatureCallback(FeatureCallback original)
            : base(original)
        {
            FeatureKey = original.FeatureKey;
            IsFeatureEnabled = original.IsFeatureEnabled;
        }

        public FeatureCallback()
        {
        }
    }
}
