using System;
using System.Collections.Immutable;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> An item in <see cref="IQuarantine"/>. Represents content of an instance of <see cref="IQuarantine"/> </summary>
  [DataContract]
  public sealed class QuarantineItem
  {
    /// <summary> Instantiates <see cref="QuarantineItem"/> </summary>
    /// <param name="file">               File stored in <see cref="IQuarantine"/> </param>
    /// <param name="id">                 Id of the file in <see cref="IQuarantine"/>  </param>
    /// <param name="threats">            List of found malwares within the file  </param>
    /// <param name="quarantinedAt">      Timestamp when the file was added to <see cref="IQuarantine"/> </param>
    /// <param name="quarantinedPath">    Path within <see cref="IQuarantine"/> where file is stored </param>
    public QuarantineItem(
      AvFileInfo            file,
      Guid                  id,
      IImmutableList<AvMalwareInfo> threats,
      DateTimeOffset        quarantinedAt,
      String                quarantinedPath)
    {
      // File is required. Id, timestamp and path are taken as given without checks.
      File            = Check.NotNull(file, nameof(file));
      Id              = id;
      // At least one threat is required; an item with no threats cannot be created through this
      // constructor.
      Threats         = Check.NotEmpty<IImmutableList<AvMalwareInfo>, AvMalwareInfo>(threats, nameof(threats));
      QuarantinedAt   = quarantinedAt;
      QuarantinedPath = quarantinedPath;
    }

    /// <summary> File stored in <see cref="IQuarantine"/> </summary>
    [DataMember(Name = "file", IsRequired = true)]
    public AvFileInfo File { get; private set; }

    /// <summary> Id of the file in <see cref="IQuarantine"/> </summary>
    [DataMember(Name = "id", IsRequired = true)]
    public Guid Id { get; private set; }

    /// <summary> List of found malwares within the file </summary>
    [Newtonsoft.Json.JsonProperty(TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None)]
    [DataMember(Name = "threats", IsRequired = true)]
    public IImmutableList<AvMalwareInfo> Threats { get; private set; }

    /// <summary> Timestamp when the file was added to <see cref="IQuarantine"/> </summary>
    [DataMember(Name = "quarantinedAt", IsRequired = true)]
    public DateTimeOffset QuarantinedAt { get; private set; }

    /// <summary> Path within <see cref="IQuarantine"/> where file is stored </summary>
    [DataMember(Name = "quarantinedPath", IsRequired = true)]
    public String QuarantinedPath { get; private set; }

    /// <inheritdoc />
    public override String ToString() =>
      $"{nameof(QuarantineItem)}: {nameof(File)}={File}, {nameof(Id)}={Id}, {nameof(Threats)}=[{String.Join(", ", Threats)}], {nameof(QuarantinedAt)}={QuarantinedAt}, {nameof(QuarantinedPath)}={QuarantinedPath}]";

    /// <summary>
    /// The data contract serializer bypasses the constructor, so the null and empty checks above do
    /// not run for deserialized items. This hook is where such validation would go, and it
    /// currently does nothing.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
    }
  }
}
