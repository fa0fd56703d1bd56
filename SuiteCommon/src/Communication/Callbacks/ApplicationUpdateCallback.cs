/*
 * Carries an update's state plus optional details and progress as a serializable callback, and
 * overrides record printing so the text starts with the runtime type's full name, then lists the
 * base record's members followed by these three fields inside braces.
 */
using System.Runtime.Serialization;
using System.Text;

using Foundation.Common;
using Foundation.Rpc;
using Foundation.Update;

namespace Suite.Common.Communication.Callbacks;

[DataContract]
public sealed record ApplicationUpdateCallback : Callback
{
    [DataMember]
    public UpdateState State { get; init; }
        
    [DataMember]
    public UpdateDetails? Details { get; init; }

    [DataMember]
    public Percentage? Progress { get; init; }

    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.Append(this.GetType().FullName);
        builder.Append(" { ");

        // PrintMembers here always returns true, so a space always separates the last field from
        // the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');

        return builder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        // The comma is written only when the base record printed something, so no leading
        // separator appears otherwise.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append(nameof(State));
        builder.Append(" = ");
        builder.Append(State.ToString());
        builder.Append(", ");
        builder.Append(nameof(Details));
        builder.Append(" = ");
        // Details goes through Append(object), which writes nothing when it is null.
        builder.Append(Details);
        builder.Append(", ");
        builder.Append(nameof(Progress));
        builder.Append(" = ");
        builder.Append(Progress.ToString());
        return true;
    }
}
