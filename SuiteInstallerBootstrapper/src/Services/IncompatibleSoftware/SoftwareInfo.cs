/*
 * Record pairing a detected product's matched GUID with its display name.
 */
using System;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal sealed record SoftwareInfo(Guid Guid, string Name);
}
