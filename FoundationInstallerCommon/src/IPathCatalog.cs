namespace Foundation.Installer.Common
{
    public interface IPathCatalog
    {
        /// <summary>
        /// The product's folder under the machine-wide application data folder.
        /// </summary>
        string ApplicationCommonDataPath { get; }
    }
}
