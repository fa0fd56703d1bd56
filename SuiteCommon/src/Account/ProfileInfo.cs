/*
 * Holds serializable profile data in a record whose string properties default to empty. Its
 * ToString prints under the label "Profile" instead of the type name, listing all four members.
 */
using System;
using System.Runtime.Serialization;

namespace Suite.Common.Account;

[DataContract]
public sealed record ProfileInfo()
{
    /// <summary>
    /// A single shared instance. The properties are init-only, so callers derive changed copies
    /// with `with` instead of mutating it.
    /// </summary>
    public static readonly ProfileInfo Empty = new();

    [DataMember]
    public string FirstName { get; init; } = string.Empty;

    [DataMember]
    public string LastName { get; init; } = string.Empty;

    [DataMember]
    public string State { get; init; } = string.Empty;

    [DataMember]
    public DateTimeOffset CreatedAt { get; init; }

    /// <summary>
    /// Produces text such as "Profile { FirstName = A, LastName = B, State = C, CreatedAt = ... }".
    /// PrintMembers always returns true, so the space before the closing brace is always added.
    /// </summary>
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append("Profile");
        builder.Append(" { ");
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing when the stack is
        // nearly exhausted.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append($"{nameof(FirstName)} = ");
        builder.Append((object)FirstName);
        builder.Append(", ");
        builder.Append($"{nameof(LastName)} = ");
        builder.Append((object)LastName);
        builder.Append(", ");
        builder.Append($"{nameof(State)} = ");
        builder.Append((object)State);
        builder.Append(", ");
        builder.Append($"{nameof(CreatedAt)} = ");
        // The parameterless ToString formats with the current culture, so this text varies by
        // machine locale.
        builder.Append(CreatedAt.ToString());
        return true;
    }
}
