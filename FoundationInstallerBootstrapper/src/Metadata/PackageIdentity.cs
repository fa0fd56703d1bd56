/*
 * Wraps a package id string; record equality compares Value ordinally, so ids that differ only in
 * case are separate keys.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Metadata;

public sealed record PackageIdentity
{
    public PackageIdentity(string id)
    {
        Check.NotNull(id, nameof(id));

        Value = id;
    }

    public string Value { get; }

    public override string ToString()
    {
        return Value;
    }
}
