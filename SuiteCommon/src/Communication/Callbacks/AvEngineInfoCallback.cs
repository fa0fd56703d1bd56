/*
 * Reports an engine's update status as a data-contract record sent through the RPC callback
 * channel: whether it is up to date, when it was updated, and a list of detail items. Details is
 * typed as an interface, so equality and copying work on the list reference rather than on its
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Rpc;

namespace Suite.Common.Communication.Callbacks
{
    [DataContract]
    [KnownType(typeof(EngineInfoDetailsItem[]))]
    public sealed record AvEngineInfoCallback : Callback
    {
        [DataMember]
        public bool IsUpToDate { get; init; }

        [DataMember]
        public DateTimeOffset? UpdatedAt { get; init; }

        [DataMember]
        public IReadOnlyList<EngineInfoDetailsItem> Details { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("AvEngineInfoCallback { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
                builder.Append(", ");

            builder.Append("IsUpToDate = ");
            builder.Append(IsUpToDate.ToString());
            builder.Append(", ");
            builder.Append("UpdatedAt = ");
            // A null UpdatedAt prints as nothing, because Nullable ToString returns an empty
            // string when no value is present.
            builder.Append(UpdatedAt.ToString());
            builder.Append(", ");
            builder.Append("Details = ");
            // Appends the list object's own ToString, which for a List<T> or an array is the type
            // name, not the items.
            builder.Append(Details);

            return true;
        }

        public override int GetHashCode()
        {
            return ((base.GetHashCode() * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(IsUpToDate)) * -1521134295 + EqualityComparer<DateTimeOffset?>.Default.GetHashCode(UpdatedAt)) * -1521134295 + EqualityComparer<IReadOnlyList<EngineInfoDetailsItem>>.Default.GetHashCode(Details);
        }

        public bool Equals(AvEngineInfoCallback? other)
        {
            // Details is compared with its own Equals. List<T> and arrays do not override it, so
            // two callbacks holding equal items in different list instances compare unequal.
            return (object) this == other || (base.Equals((Callback?) other) && EqualityComparer<bool>.Default.Equals(IsUpToDate, other.IsUpToDate) && EqualityComparer<DateTimeOffset?>.Default.Equals(UpdatedAt, other.UpdatedAt) && EqualityComparer<IReadOnlyList<EngineInfoDetailsItem>>.Default.Equals(Details, other.Details));
        }

        private AvEngineInfoCallback(AvEngineInfoCallback original)
            : base(original)
        {
            IsUpToDate = original.IsUpToDate;
            UpdatedAt = original.UpdatedAt;
            // Only the reference is copied, so a with-copy shares the same Details list as the
            // original.
            Details = original.Details;
        }

        public AvEngineInfoCallback()
        {
            // Starts with an empty list, so Details is non-null unless an initializer sets it
            // otherwise.
            Details = new List<EngineInfoDetailsItem>(0);
        }
    }
}
