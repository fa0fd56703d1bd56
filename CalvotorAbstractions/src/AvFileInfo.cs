using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Calvotor.Abstractions;

/// <summary>
/// A file a scanner looked at: its path and what kind of file it was to the scanner.
/// </summary>
[DataContract]
public sealed class AvFileInfo
{
    public AvFileInfo(string name, AvFileType type)
    {
        Name = Check.NotNull(name, nameof(name));
        Type = type;
    }

    /// <summary>
    /// The file's full path.
    /// </summary>
    [DataMember(Name = "name", IsRequired = true)]
    public string Name { get; private set; }

    [DataMember(Name = "type")]
    public AvFileType Type { get; private set; }

    public override string ToString() => $"{nameof(AvFileInfo)}: {nameof(Name)}={Name}, {nameof(Type)}={Type}";
}
