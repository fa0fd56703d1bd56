/*
 * Catalog of file system locations: common and local application data, write-root common data, and
 * the installation path.
 */
namespace Foundation.Sdk
{
    public interface IPathCatalog
    {
        string ApplicationCommonDataPath { get; }
        string ApplicationLocalDataPath { get; }
        string WriteRootCommonDataPath { get; }
        string ApplicationInstallationPath { get; }
    }
}
