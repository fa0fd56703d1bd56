namespace Foundation.Common.Data.Persistence.Registry;

/// <summary>
///     This interface provides an stubbable way for modelling services that can handle registry abstractions
/// </summary>
public interface IRegistryKeyFactory
{
	/// <summary>
	///     Acquires a generic <see cref="IRegistryKey" /> object to a key
	/// </summary>
	/// <param name="key">The key to open</param>
	IRegistryKey? OpenKey( string key, bool readOnly );
}
