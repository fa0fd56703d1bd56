/*
 * Provides separate user and system data containers for persistence.
 */
using Foundation.Common.Data.Persistence;

namespace Foundation.Sdk
{
    public interface IDataContainerCatalog
    {
        IDataContainer UserDataContainer { get; }
        IDataContainer SystemDataContainer { get; }
    }
}
