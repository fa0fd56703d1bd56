using System.IO.Abstractions;

namespace Foundation.Diagnostics;

/// <summary>
/// Defines an entry in which a <see cref="IFileGatherer"/> instance will gather.
/// </summary>
/// <param name="File">
/// The file that will be gathered.
/// </param>
/// <param name="Scope">
/// <para>
/// The scope where gathered files will be archived.
/// </para>
/// <para>
/// When <see langword="null"/>, the gathered file(s) will be moved into the root of the archive.
/// </para>
/// <para>
/// When <see cref="string.Empty"/>, the gathered file(s) will be moved into any
/// top-level folder they are found in the archive.
/// </para>
/// </param>
public sealed record FileGathererEntry(IFileInfo File,
              string Scope);
