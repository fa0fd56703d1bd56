using System.Collections.Generic;

namespace Foundation.Common.Data.Persistence.Registry;

/// <summary>
///     Interface denoting a data container on top of registry functionality
/// </summary>
public interface IRegistryDataContainer : IDataContainer, IDataContainerReader
{
	/// <summary>
	///     Deletes the specified subcontainer from this container
	/// </summary>
	/// <param name="container">Name of the subcontainer to delete</param>
	void Delete( string container );

	/// <summary>
	///     Enumerates subcontainer names
	/// </summary>
	/// <returns>Sequence of subcontainer names</returns>
	IEnumerable<string> EnumerateContainers( );

	/// <summary>
	///     Enumerates value names for this container
	/// </summary>
	IEnumerable<string> EnumerateValues( );
}
