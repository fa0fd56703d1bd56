/*
 * Carries an application update failure through the RPC callback channel as a data-contract
 * record, holding the kind of invocation that started the update and the failure detail. ToString,
 * PrintMembers, GetHashCode and Equals each defer to the Callback base first and then add the two
 * members. This keeps text, hashing and equality in step with the base's own state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Rpc;
using Foundation.Update;

namespace Suite.Common.Communication.Callbacks
{
    [DataContract]
    [CallbackNoInvalidate]
    public sealed record ApplicationUpdateFailedCallback : Callback
    {
        [DataMember]
        public UpdateInvocationType InvocationType { get; init; }

        [DataMember]
        public UpdateFail Error { get; init; }

        /// <summary>
        /// Produces text of the form "ApplicationUpdateFailedCallback { &lt;members&gt; }". The
        /// space before the closing brace is added only when PrintMembers reports that it wrote
        /// something, and here it always does.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("ApplicationUpdateFailedCallback { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // Base members come first, and the separator is appended only if the base wrote any,
            // so no leading comma appears when it wrote none.
            if (base.PrintMembers(builder))
                builder.Append(", ");

            builder.Append("InvocationType = ");
            builder.Append(InvocationType.ToString());
            builder.Append(", ");
            builder.Append("Error = ");
            builder.Append(Error.ToString());

            return true;
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * -1521134295 + EqualityComparer<UpdateInvocationType>.Default.GetHashCode(InvocationType)) * -1521134295 + EqualityComparer<UpdateFail>.Default.GetHashCode(Error);
        }

        public bool Equals(ApplicationUpdateFailedCallback? other)
        {
            return (object) this == other || (base.Equals((Callback?) other) && EqualityComparer<UpdateInvocationType>.Default.Equals(InvocationType, other.InvocationType) && EqualityComparer<UpdateFail>.Default.Equals(Error, other.Error));
        }

        /// <summary>
        /// This is the copy path used by with expressions. Both members are copied so the clone
        /// matches this instance before any init overrides apply.
        /// </summary>
        private ApplicationUpdateFailedCallback(ApplicationUpdateFailedCallback original)
            : base(original)
        {
            InvocationType = original.InvocationType;
            Error = original.Error;
        }

        public ApplicationUpdateFailedCallback()
        {
        }
    }
}
