using System.Diagnostics.CodeAnalysis;

namespace Foundation.Common.Data.Persistence.Registry;

/// <summary>
///     Interface for factories capable of constructing registry data containers
/// </summary>
public interface IRegistryDataContainerFactory
{
	/// <summary>
	///     Attempts to open an existing data container, or create a new one, associated with given registry root
	/// </summary>
	/// <param name="key">Registry root</param>
	/// <param name="readOnly">Whether the container should be read-only</param>
	/// <param name="dataContainer">Constructed instance of <see cref="IRegistryDataContainer" /></param>
	/// <returns>True if the instance construction was successful, otherwise false</returns>
	bool TryOpen( string key, bool readOnly, [ NotNullWhen( true ) ] out IRegistryDataContainer? dataContainer );
}
