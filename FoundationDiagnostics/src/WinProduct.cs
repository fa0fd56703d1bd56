using Foundation.Common.Instrumentation;

using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

namespace Foundation.Diagnostics;

/// <summary>
/// Each property maps to the WMI Win32_Product property of the same name and is also a data
/// contract member, so renaming one changes both the query mapping and the serialized shape.
/// </summary>
[WmiClass(Name = "Win32_Product")]
[DataContract]
internal sealed record WinProduct
{
    /// <summary>
    ///     Gets the database assignment type of the installed product.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public int AssignmentType { get; init; }

    /// <summary>
    ///     Gets the caption associated with the product.
    /// </summary>
    [WmiProperty]
    [DataMember]
    public string? Caption { get; init; }

    /// <summary>
    ///     Gets the description of the product. Description, like Caption, is
    ///     a one-line text string.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public string? Description { get; init; }

    /// <summary>
    ///     Gets the location of the product on disk. This can be the empty string.
    ///     If valid country codes are returned, the presence of an InstallLocation
    ///     registry entry might indicate an installation of Windows Installer.
    /// </summary>
    [WmiProperty]
    [DataMember]
    public string? InstallLocation { get; init; }

    /// <summary>
    ///     Gets the state of installation of the application or product.
    /// </summary>
    [WmiProperty]
    [DataMember]
    public int InstallState { get; init; }

    /// <summary>
    ///     Gets the language of the product.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public string? Language { get; init; }

    /// <summary>
    ///     Gets the name of the product.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public string? Name { get; init; }

    /// <summary>
    ///     Gets  the manufacturer or distributer of the installed product.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public string? Vendor { get; init; }

    /// <summary>
    ///     Gets the product version.
    /// </summary>
    [DataMember]
    [WmiProperty]
    public string? Version { get; init; }

    /// <summary>
    ///     Returns a string that represents the current <see cref="object" />.
    /// </summary>
    /// <returns>
    ///     A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
        // Hand-written in place of the compiler-generated record ToString, producing the same
        // "WinProduct { ... }" layout.
        StringBuilder builder = new();
        _ = builder.Append("WinProduct { ");
        // PrintMembers always returns true, so a space always precedes the closing brace.
        if (PrintMembers(builder))
        {
            _ = builder.Append(' ');
        }

        _ = builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Kept from the record pattern so that deep nested printing throws
        // InsufficientExecutionStackException instead of overflowing the stack.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        // Members are printed in declaration order; null strings append nothing, so a missing
        // Caption prints as "Caption = ".
        _ = builder.Append("AssignmentType = ");
        _ = builder.Append(value: AssignmentType);
        _ = builder.Append(", Caption = ");
        _ = builder.Append(value: Caption);
        _ = builder.Append(", Description = ");
        _ = builder.Append(value: Description);
        _ = builder.Append(", InstallLocation = ");
        _ = builder.Append(value: InstallLocation);
        _ = builder.Append(", InstallState = ");
        _ = builder.Append(value: InstallState);
        _ = builder.Append(", Language = ");
        _ = builder.Append(value: Language);
        _ = builder.Append(", Name = ");
        _ = builder.Append(value: Name);
        _ = builder.Append(", Vendor = ");
        _ = builder.Append(value: Vendor);
        _ = builder.Append(", Version = ");
        _ = builder.Append(value: Version);
        return true;
    }
}
