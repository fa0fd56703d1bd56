using System.Net;
using System.Text;
using JetBrains.Annotations;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

/// <summary>
/// Immutable server definition delivered by node discovery.
/// </summary>
[PublicAPI]
public record ProvidedServer([CanBeNull] string Name, string Address, IPAddress? IPv4, IPAddress? IPv6)
{
    /// <summary>
    /// Name of the Server.
    /// </summary>
    [CanBeNull]
    public string Name { get; } = Name;

    /// <summary>
    /// DNS address of the Server.
    /// </summary>
    public string Address { get; } = Address;

    /// <summary>
    /// IPv4 address of the Server
    /// </summary>
    [CanBeNull]
    public IPAddress? IPv4 { get; } = IPv4;

    /// <summary>
    /// IPv6 address of the Server
    /// </summary>
    [CanBeNull]
    public IPAddress? IPv6 { get; } = IPv6;

    /// <summary>
    /// Returns a serialization-friendly representation of the ProvidedServer.
    /// </summary>
    public object ForSerialization() => new
    {
        Name,
        Address,
        IPv4 = IPv4?.ToString(),
        IPv6 = IPv6?.ToString()
    };

    /// <summary>
    /// Hand-written override that keeps the record's usual format, e.g. "ProvidedServer { Name = a,
    /// Address = b, IPv4 = , IPv6 = }"; a null IP prints as empty.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append($"{GetType().Name} {{");
        builder.Append(' ');
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }
    
    /// <summary>
    /// Derived records override this and append their members after these four, so the leading ", "
    /// must stay on every later entry.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException rather than overflowing the stack if
        // formatting recurses through nested records.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append($"{nameof(Name)} = {Name}");
        builder.Append($", {nameof(Address)} = {Address}");
        builder.Append($", {nameof(IPv4)} = {IPv4}");
        builder.Append($", {nameof(IPv6)} = {IPv6}");
        return true;
    }
}
