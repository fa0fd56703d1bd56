/*
 * Wraps another path catalog. Local-data and installation paths pass through to it on every read,
 * while the common-data path is captured once and a WriteRoot subfolder under it serves as the
 * write-root path.
 */
using System.IO;
using Foundation.Annotations;
using Foundation.Sdk;

namespace Suite.Service
{
    internal sealed class ServicePathCatalogDecorator : IPathCatalog
    {
        private readonly IPathCatalog m_pathCatalog;
        private readonly string m_applicationCommonDataPath;
        private readonly string m_writeRootCommonDataPath;

        public ServicePathCatalogDecorator(IPathCatalog pathCatalog)
        {
            m_pathCatalog = Check.NotNull(pathCatalog, nameof(pathCatalog));

            m_applicationCommonDataPath = pathCatalog.ApplicationCommonDataPath;
            // Must run after the line above, since the property reads the field set there. For
            // example, a common-data path of D:\Common gives D:\Common\WriteRoot.
            m_writeRootCommonDataPath = Path.Combine(ApplicationCommonDataPath, "WriteRoot");
        }

        public string ApplicationCommonDataPath => m_applicationCommonDataPath;
        public string ApplicationLocalDataPath => m_pathCatalog.ApplicationLocalDataPath;
        public string WriteRootCommonDataPath => m_writeRootCommonDataPath;
        public string ApplicationInstallationPath => m_pathCatalog.ApplicationInstallationPath;
    }
}
